/*
 * Tests the world map on the loaded island scene through player input helpers. Exploration reveal
 * is read back from the alpha of the map mesh's vertex colours. Opening, zooming and following are
 * checked through the map image's size and anchored position, using the 0.004 world-to-map scale.
 * Markers are placed by a simulated left click, then toggled, followed and removed through pointer
 * events. The reveal and markers must come back unchanged after a save is written and reread, and
 * every test ends by checking that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.StartJobs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>The island's world map: reveal, open/pan/zoom and markers (J3-J5).</summary>
    public class MapTests : IslandTest
    {
        /// <summary>
        /// The map manager's child mesh holds the reveal in its vertex colour alpha.
        /// </summary>
        private static Mesh MapMesh => CheddarMapManager.Instance.GetComponentInChildren<MeshFilter>().sharedMesh;

        private static RectTransform Image => CheddarMapUIManager.Instance.MapRawImage;

        /// <summary>The reveal of the map vertex nearest the world point (the map takes 0.004 a metre; its local y is north).</summary>
        private static float Alpha(Vector3 world)
        {
            Vector3[] v = MapMesh.vertices;
            Vector2 p = new Vector2(world.x, world.z) * 0.004f;
            return MapMesh.colors[Enumerable.Range(0, v.Length).OrderBy(i => (new Vector2(v[i].x, v[i].y) - p).sqrMagnitude).First()].a;
        }

        /// <summary>A scroll of the wheel, one notch up (1) or down (-1).</summary>
        private static void Scroll(float notch)
        {
            // The notch is followed by 0, which releases the wheel, so each call counts as one
            // notch.
            Program.Action("Scroll").Raise(notch);
            Program.Action("Scroll").Raise(0f);
        }

        /// <summary>A left click on the map at the screen point that far from the centre, which places a marker there.</summary>
        private static RectTransform Mark(Vector2 fromCentre)
        {
            // Warps the cursor to the screen centre plus the offset, sends the placing component a
            // left click, and returns the marker placed last.
            Mouse.current.WarpCursorPosition(new Vector2(Screen.width / 2f, Screen.height / 2f) + fromCentre);
            Image.GetComponent<CheddarMapMakerPlacing>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            return CheddarMapManager.Instance._currentMapData.PlacedMapMarkers.Last();
        }

        [Fact]
        public void ExploringRevealsTheMapAndEachLevelKeepsItsReveal()
        {
            Island();
            Program.Run(0.5f);
            // The far corner point starts with alpha 0. After the player has been there for 0.5 s
            // it is fully revealed, while the start stays revealed.
            Vector3 start = Player.Instance.transform.position, away = new Vector3(-75f, 0.1f, -75f);
            Assert.True(Alpha(start) > 0f);
            Assert.Equal(0f, Alpha(away));

            Player.Instance.motor.SetPosition(away);
            Program.Run(0.5f);
            Assert.True(Alpha(start) > 0f && Alpha(away) > 0.99f);

            // Loading scene 4 shows no reveal at the start point. Returning to scene 3 brings back
            // both reveals.
            SceneManager.LoadScene(4);
            Engine.Run(0.1f);
            Assert.Equal(0f, Alpha(start));
            SceneManager.LoadScene(3);
            Engine.Run(0.1f);
            Assert.True(Alpha(start) > 0f && Alpha(away) > 0.99f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void OpenCentresOnThePlayerScrollZoomsAndTheMapFollowsTheWalk()
        {
            Island();
            Program.Run(0.2f);
            Assert.False(CheddarMapUIManager.MapOpen);

            Program.Press("Map");
            Assert.True(CheddarMapUIManager.MapOpen);
            Vector2 centred = Image.anchoredPosition;
            // Opening centres on the player at x times 0.004 times 1024, which is half of the 2048
            // default width. A player at x 100 gives 409.6.
            Assert.Equal(Player.Instance.transform.position.x * 0.004f * 1024f, centred.x, 1);

            Scroll(1f);
            float size = Image.sizeDelta.x;
            Assert.True(size > 2048f);
            // Zooming keeps the same point centred by scaling the position by the new width over
            // 2048.
            Assert.Equal(centred.x * size / 2048f, Image.anchoredPosition.x, 1);
            // Ten more notches hit the 4096 cap.
            for (int i = 0; i < 10; i++)
            {
                Scroll(1f);
            }
            Assert.Equal(4096f, Image.sizeDelta.x);

            Program.Walk(1f);
            // After walking, the image stays on the player within 2 units, now scaled by 2048,
            // which is half of 4096.
            Assert.InRange(Image.anchoredPosition.x - Player.Instance.transform.position.x * 0.004f * 2048f, -2f, 2f);
            Program.Press("Map");
            Assert.False(CheddarMapUIManager.MapOpen);
            Assert.Equal("", errors);
        }

        [Fact]
        public void MarkersArePlacedCycledFollowedAndRemovedByHolding()
        {
            Island();
            Program.Press("Map");
            Program.Run(0.1f);

            RectTransform placed = Mark(new Vector2(100, 50));
            Assert.Same(placed, Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers));
            Assert.Same(Image, placed.parent);
            Vector2 at = placed.anchoredPosition;
            // The marker is a child of the image, placed at the click offset minus the image's own
            // position.
            Assert.True(Vector2.Distance(new Vector2(100, 50) - Image.anchoredPosition, at) < 0.01f);
            CheddarMapMarker m = placed.GetComponent<CheddarMapMarker>();
            PointerEventData right = new PointerEventData(null) { button = PointerEventData.InputButton.Right };

            // A short right-button hold of 0.1 s switches the marker from Pin to Flag.
            m.OnPointerDown(right);
            Engine.Run(0.1f);
            m.OnPointerUp(right);
            Assert.False(placed.Find("Pin").gameObject.activeSelf);
            Assert.True(placed.Find("Flag").gameObject.activeSelf);

            Scroll(1f);
            // After a zoom, the marker's position scales by the new width over 2048.
            Assert.Equal(at.x * Image.sizeDelta.x / 2048f, placed.anchoredPosition.x, 2);
            // Clicking the marker pans the map for 1 s until the image position is the negative of
            // the marker's, which centres it.
            m.Button.onClick.Invoke();
            Engine.Run(1f);
            Assert.True(Vector2.Distance(-placed.anchoredPosition, Image.anchoredPosition) < 0.01f);

            // Holding right for 2.2 s removes the marker from the list and destroys it.
            m.OnPointerDown(right);
            Engine.Run(2.2f);
            m.OnPointerUp(right);
            Engine.Step(0.02f);
            Assert.Empty(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.True(placed == null);
            Assert.Equal("", errors);
        }

        [Fact]
        public void RevealAndMarkersSurviveASaveAndLoad()
        {
            Island();
            Program.Press("Map");
            Program.Run(0.5f);
            RectTransform placed = Mark(new Vector2(100, 50));
            Vector2 at = placed.anchoredPosition;
            // Before the save, the marker is toggled to Flag, the map is zoomed, and the count of
            // revealed vertices is recorded.
            placed.GetComponent<CheddarMapMarkerToggle>().ToggleMarkerType();
            Scroll(1f);
            int revealed = MapMesh.colors.Count(c => c.a > 0f);
            SaveManager.CreateNewSave(0, "Atlas");
            SaveManager.Save(SaveLoadMask.LEVEL_INFO);

            // After the save the player explores further and zooms out; then the file is read back from disk and loaded.
            Vector3 start = Player.Instance.transform.position;
            Player.Instance.motor.SetPosition(new Vector3(-75f, 0.1f, -75f));
            Program.Run(0.5f);
            Scroll(-1f);
            Player.Instance.motor.SetPosition(start);
            // LoadAllFiles is private and static, so reflection rereads the files from disk before
            // the Atlas save is selected and loaded.
            typeof(SaveManager).GetMethod("LoadAllFiles", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            SaveManager.SetActiveSaveFile(SaveManager.saveFiles.FindIndex(f => f.worldName == "Atlas"));
            SaveManager.LoadSaveFile(SaveManager.currentFileIndex, SaveLoadMask.LEVEL_INFO);
            Program.Run(0.5f);

            // The load must undo the later exploration: the revealed count, the single marker, its
            // position as first placed and its Flag type all match the save.
            Assert.Equal(revealed, MapMesh.colors.Count(c => c.a > 0f));
            RectTransform loaded = Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.True(placed == null);
            Assert.True(Vector2.Distance(at, loaded.anchoredPosition) < 0.01f);
            Assert.True(loaded.Find("Flag").gameObject.activeSelf && !loaded.Find("Pin").gameObject.activeSelf);
            loaded.GetComponent<CheddarMapMarkerToggle>().ToggleMarkerType();
            Assert.True(loaded.Find("Pin").gameObject.activeSelf && !loaded.Find("Flag").gameObject.activeSelf);
            Assert.Equal("", errors);
            // The static save list and selection are cleared so later tests start with no active
            // save.
            SaveManager.saveFiles.Clear();
            SaveManager.SetActiveSaveFile(-1);
        }
    }
}
