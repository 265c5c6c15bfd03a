using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The island's map, and what building and editing read: the build menu, the previewer and the edit menus.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The map manager and the map screen, on one object that the manager keeps across scene loads (the markers it
    /// shows and hides per level stay on the screen's map image): the map, a plane of 11×11 vertices over ±0.5 (the
    /// manager maps the player by 0.004, so ±125 m of each level), with the player's reference on it; one map entry for
    /// each gameplay scene; the screen, hidden until the Map action, placed as a Screen Space - Camera canvas stands
    /// before the main camera, one unit a pixel, whose ray PlaceNewMarker reads; its map image takes the clicks that
    /// place markers; the marker prefab with a pin and a flag.
    /// </summary>
    private static void BuildMap()
    {
        CheddarMapManager manager = Add<CheddarMapManager>("Map");
        Transform map = Add<MeshRenderer>("Map Mesh", manager.transform).transform;
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[121];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(i % 11 * 0.1f - 0.5f, 0f, i / 11 * 0.1f - 0.5f);
        }
        mesh.vertices = vertices;
        map.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        Set(manager, "m_map", map);
        Set(manager, "m_mesh", mesh);
        Set(manager, "m_mapRend", map.GetComponent<MeshRenderer>());
        Transform reference = new GameObject("Player Reference").transform;
        reference.SetParent(map, false);
        Set(manager, "m_playerReference", reference);
        List<CheddarMapData> levels = new List<CheddarMapData>();
        for (int level = 3; level < Program.SceneList.Length; level++)
        {
            CheddarMapData data = new CheddarMapData();
            Set(data, "m_mapBuildIndex", level);
            levels.Add(data);
        }
        Set(manager, "m_mapData", levels);

        Camera cam = Camera.main;
        CheddarMapUIManager screen = Ui<CheddarMapUIManager>("Map Screen", manager.transform);
        screen.gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        screen.transform.SetPositionAndRotation(cam.transform.position + cam.transform.forward * 10f, cam.transform.rotation);
        screen.transform.localScale = Vector3.one * (20f * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height);
        RectTransform image = (RectTransform)Ui<Image>("Map Image", screen.transform).transform;
        image.sizeDelta = new Vector2(2048f, 2048f);
        image.gameObject.AddComponent<CheddarMapMakerPlacing>();
        Set(screen, "m_mapRectTransform", image);

        GameObject prefabs = new GameObject("Prefabs");
        prefabs.transform.SetParent(manager.transform, false);
        prefabs.SetActive(false);
        Image marker = Ui<Image>("Marker", prefabs.transform);
        CheddarMapMarkerToggle toggle = marker.gameObject.AddComponent<CheddarMapMarkerToggle>();
        Set(toggle, "m_markerTypes", new List<GameObject> { Ui<Image>("Pin", marker.transform).gameObject, Ui<Image>("Flag", marker.transform).gameObject });
        toggle.MarkerTypes[1].SetActive(false);
        Set(toggle, "m_rectTransform", marker.transform);
        CheddarMapMarker pin = marker.gameObject.AddComponent<CheddarMapMarker>();
        Set(pin, "m_maptoggler", toggle);
        Set(pin, "m_rectTransform", marker.transform);
        Set(pin, "m_button", marker.gameObject.AddComponent<Button>());
        Set(pin, "m_image", marker);
        Set(screen, "m_markerPrefab", marker.transform);
    }
}
