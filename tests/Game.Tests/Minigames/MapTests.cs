using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>The world map: reveal, open/pan/zoom and markers (J3-J5).</summary>
    public class MapTests : MinigameTest
    {
        private Player player;
        private Mesh mesh;
        private Transform mapRoot;

        private static CheddarMapData Level(int buildIndex)
        {
            return With(new CheddarMapData(), "m_mapBuildIndex", buildIndex);
        }

        /// <summary>The persistent map holder in the island scene: a two-vertex mesh, vertices at world x 0 and 1.</summary>
        private CheddarMapManager Map()
        {
            SceneManager.LoadScene(3);
            Engine.Step(0.02f);
            InputActionAsset actions = ScriptableObject.CreateInstance<InputActionAsset>();
            InputActionMap map = actions.AddActionMap("Player");
            map.AddAction("Map", InputActionType.Button);
            map.AddAction("Scroll", InputActionType.PassThrough);
            player = MakePlayer(Vector3.zero, actions, "Player");
            mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right } };
            CheddarMapManager manager = null;
            Engine.Build(() =>
            {
                GameObject root = new GameObject("Map Manager");
                Transform map = new GameObject("Map").transform;
                mapRoot = map;
                map.SetParent(root.transform);
                Transform playerRef = new GameObject("Player Ref").transform;
                playerRef.SetParent(map);
                manager = root.AddComponent<CheddarMapManager>();
                With(manager, "m_mapData", new List<CheddarMapData> { Level(3), Level(4) });
                With(manager, "m_playerReference", playerRef);
                With(manager, "m_map", map);
                With(manager, "m_mesh", mesh);
                With(manager, "m_mapRend", map.gameObject.AddComponent<MeshRenderer>());
            });
            return manager;
        }

        [Fact]
        public void ExploringRevealsTheMapAndEachLevelKeepsItsReveal()
        {
            Map();
            Engine.Run(0.5f);
            Assert.Equal(1f, mesh.colors[0].a);
            Assert.Equal(0f, mesh.colors[1].a);

            player.transform.position = new Vector3(250, 0, 0);
            Engine.Run(0.5f);
            Assert.Equal(1f, mesh.colors[0].a);
            Assert.Equal(1f, mesh.colors[1].a);

            SceneManager.LoadScene(4);
            Engine.Run(0.1f);
            Assert.Equal(0f, mesh.colors[0].a);
            SceneManager.LoadScene(3);
            Engine.Run(0.1f);
            Assert.True(mesh.colors[0].a == 1f && mesh.colors[1].a == 1f, Errors);
        }
    
        /// <summary>The map screen (hidden at start) over a 2048 map image.</summary>
        private static RectTransform MapUi(RectTransform markerPrefab = null)
        {
            RectTransform image = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Map UI", typeof(RectTransform));
                image = new GameObject("Map Image", typeof(RectTransform)).GetComponent<RectTransform>();
                image.SetParent(go.transform);
                image.sizeDelta = new Vector2(2048, 2048);
                CheddarMapUIManager ui = go.AddComponent<CheddarMapUIManager>();
                With(ui, "m_mapRectTransform", image);
                With(ui, "m_markerPrefab", markerPrefab);
            });
            return image;
        }

        [Fact]
        public void OpenCentresOnThePlayerScrollZoomsAndTheMapFollowsTheWalk()
        {
            Map();
            RectTransform image = MapUi();
            InputAction open = Bind(player, "Player/Map", player.OnMap);
            InputAction scroll = Bind(player, "Player/Scroll", player.OnScroll);
            player.transform.position = new Vector3(250, 0, 0);
            Engine.Run(0.1f);
            Assert.False(CheddarMapUIManager.MapOpen);

            Press(open);
            Engine.Run(0.1f);
            Assert.True(CheddarMapUIManager.MapOpen);
            Assert.Equal(new Vector2(1024, 0), image.anchoredPosition);

            scroll.Raise(3f);
            Assert.Equal(2298f, image.sizeDelta.x);
            Assert.Equal(1149f, image.anchoredPosition.x, 1);
            for (int i = 0; i < 10; i++)
            {
                scroll.Raise(1f);
            }
            Assert.Equal(4096f, image.sizeDelta.x);

            player.motor.BaseVelocity = Vector3.right;
            player.transform.position = new Vector3(500, 0, 0);
            Engine.Run(2f);
            Assert.Equal(player.transform.position.x * 0.004f * 2048f, image.anchoredPosition.x, 0);
            Press(open);
            Assert.False(CheddarMapUIManager.MapOpen);
        }

        /// <summary>The marker prefab: a pin and a flag (hidden) with the toggle and the click handler.</summary>
        private static RectTransform MarkerPrefab()
        {
            GameObject prefab = new GameObject("Marker", typeof(RectTransform));
            new GameObject("Pin").transform.SetParent(prefab.transform);
            new GameObject("Flag").transform.SetParent(prefab.transform);
            prefab.transform.Find("Flag").gameObject.SetActive(false);
            Engine.Build(() =>
            {
                CheddarMapMarkerToggle toggle = prefab.AddComponent<CheddarMapMarkerToggle>();
                With(toggle, "m_markerTypes", new List<GameObject> { prefab.transform.Find("Pin").gameObject, prefab.transform.Find("Flag").gameObject });
                With(toggle, "m_rectTransform", prefab.transform);
                CheddarMapMarker marker = prefab.AddComponent<CheddarMapMarker>();
                With(marker, "m_maptoggler", toggle);
                With(marker, "m_rectTransform", prefab.transform);
                With(marker, "m_button", prefab.AddComponent<Button>());
                With(marker, "m_image", prefab.AddComponent<Image>());
            });
            return (RectTransform)prefab.transform;
        }

        [Fact]
        public void MarkersArePlacedCycledFollowedAndRemovedByHolding()
        {
            CheddarMapManager manager = Map();
            RectTransform image = MapUi(MarkerPrefab());
            CheddarMapUIManager.ToggleMap();
            Engine.Run(0.1f);

            Mouse.current.WarpCursorPosition(new Vector2(100, 50));
            image.gameObject.AddComponent<CheddarMapMakerPlacing>().OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            RectTransform placed = Assert.Single(manager._currentMapData.PlacedMapMarkers);
            Assert.Same(image, placed.parent);
            Assert.Equal(new Vector2(100, 50), placed.anchoredPosition);

            // The marker prefab's events, as wired in its asset.
            CheddarMapMarker m = placed.GetComponent<CheddarMapMarker>();
            CheddarMapMarkerToggle t = placed.GetComponent<CheddarMapMarkerToggle>();
            UnityEngine.Events.UnityEvent toggle = new UnityEngine.Events.UnityEvent(), remove = new UnityEngine.Events.UnityEvent();
            toggle.AddListener(t.ToggleMarkerType);
            remove.AddListener(() => t.DestroyMarker(placed));
            With(With(m, "m_onToggleButtonType", toggle), "m_onRemoveButton", remove);
            m.Button.onClick.AddListener(() => m.SelectPlacedMarker(placed));
            PointerEventData right = new PointerEventData(null) { button = PointerEventData.InputButton.Right };

            m.OnPointerDown(right);
            Engine.Run(0.1f);
            m.OnPointerUp(right);
            Assert.False(placed.Find("Pin").gameObject.activeSelf);
            Assert.True(placed.Find("Flag").gameObject.activeSelf);

            CheddarMapUIManager.Instance.ScrollMap(1);
            Assert.Equal(100f * 2298f / 2048f, placed.anchoredPosition.x, 2);
            m.Button.onClick.Invoke();
            Engine.Run(1f);
            Assert.Equal(-placed.anchoredPosition, image.anchoredPosition);

            m.OnPointerDown(right);
            Engine.Run(2.2f);
            m.OnPointerUp(right);
            Engine.Step(0.02f);
            Assert.Empty(manager._currentMapData.PlacedMapMarkers);
            Assert.True(placed == null, Errors);
        }

        [Fact]
        public void RevealAndMarkersSurviveASaveAndLoad()
        {
            CheddarMapManager manager = Map();
            MapUi(MarkerPrefab());
            CheddarMapUIManager.ToggleMap();
            Engine.Run(0.5f);
            Mouse.current.WarpCursorPosition(new Vector2(100, 50));
            CheddarMapUIManager.Instance.PlaceNewMarker();
            RectTransform placed = manager._currentMapData.PlacedMapMarkers[0];
            placed.GetComponent<CheddarMapMarkerToggle>().ToggleMarkerType();
            CheddarMapUIManager.Instance.ScrollMap(1);
            SaveManager.CreateNewSave(0, "Atlas");
            SaveManager.Save(SaveLoadMask.LEVEL_INFO);

            // After the save the player explores further and zooms out; then the file is read back from disk and loaded.
            player.transform.position = new Vector3(250, 0, 0);
            Engine.Run(0.5f);
            CheddarMapUIManager.Instance.ScrollMap(-1);
            player.transform.position = Vector3.zero;
            typeof(SaveManager).GetMethod("LoadAllFiles", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
            SaveManager.SetActiveSaveFile(SaveManager.saveFiles.FindIndex(f => f.worldName == "Atlas"));
            SaveManager.LoadSaveFile(SaveManager.currentFileIndex, SaveLoadMask.LEVEL_INFO);
            Engine.Run(0.5f);

            Assert.Equal((1f, 0f), (mesh.colors[0].a, mesh.colors[1].a));
            RectTransform loaded = Assert.Single(manager._currentMapData.PlacedMapMarkers);
            Assert.True(placed == null, Errors);
            Assert.Equal(new Vector2(100, 50), loaded.anchoredPosition);
            Assert.True(loaded.Find("Flag").gameObject.activeSelf && !loaded.Find("Pin").gameObject.activeSelf);
            loaded.GetComponent<CheddarMapMarkerToggle>().ToggleMarkerType();
            Assert.True(loaded.Find("Pin").gameObject.activeSelf && !loaded.Find("Flag").gameObject.activeSelf);
            SaveManager.saveFiles.Clear();
            SaveManager.SetActiveSaveFile(-1);
        }
    }
}
