using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's map: the Map action opens it, walking reveals it, a click marks it, the save keeps both.</summary>
    public class MapTests : IslandTest
    {
        private static Mesh MapMesh => CheddarMapManager.Instance.GetComponentInChildren<MeshFilter>().sharedMesh;

        [Fact]
        public void TheMapKeyOpensTheMapThatRevealsWhereThePlayerWentAndKeepsItsMarkersInTheSave()
        {
            Play();
            Program.Run(1f);
            int revealed = MapMesh.colors.Count(c => c.a > 0f);
            Assert.InRange(revealed, 1, 20);

            Program.Press("Map");
            Assert.True(CheddarMapUIManager.MapOpen);
            RectTransform image = CheddarMapUIManager.Instance.MapRawImage;
            Mouse.current.WarpCursorPosition(new Vector2(Screen.width / 2f + 100f, Screen.height / 2f + 50f));
            image.GetComponent<CheddarMapMakerPlacing>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            RectTransform marker = Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.True(Vector2.Distance(new Vector2(100f, 50f) - image.anchoredPosition, marker.anchoredPosition) < 0.01f);
            Vector2 placed = marker.anchoredPosition;
            Program.Press("Map");
            Assert.False(CheddarMapUIManager.MapOpen);

            Program.Play(Program.ToMenu(), "Alpha");
            Program.Run(0.5f);
            Assert.Equal(revealed, MapMesh.colors.Count(c => c.a > 0f));
            RectTransform loaded = Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.Equal(placed, loaded.anchoredPosition);
            Assert.Same(CheddarMapUIManager.Instance.MapRawImage, loaded.parent);
            Assert.Equal("", errors);
        }
    }
}
