using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The island's map, and what building and editing read: the build menu, the previewer and the edit menus.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The map manager and the map screen, on one object that the manager keeps across scene loads (the markers it
    /// shows and hides per level stay on the screen's map image): the map, a plane of 11×11 vertices over ±0.5 in its local
    /// XY (the manager maps the player by 0.004, so ±125 m of each level), turned to lie flat (its local y to the north),
    /// with the player's reference beside it, whose local XZ the manager sets and reads back in the map's XY; one map entry for
    /// each gameplay scene; the screen, hidden until the Map action, placed as a Screen Space - Camera canvas stands
    /// before the main camera, one unit a pixel, whose ray PlaceNewMarker reads; its map image takes the clicks that
    /// place markers; the marker prefab with a pin and a flag, whose events its copies keep: a click selects it (the map
    /// follows it), a right-click switches pin and flag, a right-click held removes it.
    /// </summary>
    private static void BuildMap()
    {
        CheddarMapManager manager = Add<CheddarMapManager>("Map");
        Transform map = Add<MeshRenderer>("Map Mesh", manager.transform).transform;
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[121];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(i % 11 * 0.1f - 0.5f, i / 11 * 0.1f - 0.5f, 0f);
        }
        mesh.vertices = vertices;
        map.localRotation = Quaternion.Euler(90f, 0f, 0f);
        map.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        Set(manager, "m_map", map);
        Set(manager, "m_mesh", mesh);
        Set(manager, "m_mapRend", map.GetComponent<MeshRenderer>());
        Transform reference = new GameObject("Player Reference").transform;
        reference.SetParent(manager.transform, false);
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

        Transform prefabs = Prefabs(manager.transform);
        Image marker = Ui<Image>("Marker", prefabs);
        CheddarMapMarkerToggle toggle = marker.gameObject.AddComponent<CheddarMapMarkerToggle>();
        Set(toggle, "m_markerTypes", new List<GameObject> { Ui<Image>("Pin", marker.transform).gameObject, Ui<Image>("Flag", marker.transform).gameObject });
        toggle.MarkerTypes[1].SetActive(false);
        Set(toggle, "m_rectTransform", marker.transform);
        CheddarMapMarker pin = marker.gameObject.AddComponent<CheddarMapMarker>();
        Set(pin, "m_maptoggler", toggle);
        Set(pin, "m_rectTransform", marker.transform);
        Set(pin, "m_button", marker.gameObject.AddComponent<Button>());
        Set(pin, "m_image", marker);
        RectTransform rect = (RectTransform)marker.transform;
        pin.Button.onClick.AddPersistentListener<RectTransform>(pin.SelectPlacedMarker, rect);
        ((UnityEngine.Events.UnityEvent)Get(pin, "m_onToggleButtonType")).AddPersistentListener(toggle.ToggleMarkerType);
        ((UnityEngine.Events.UnityEvent)Get(pin, "m_onRemoveButton")).AddPersistentListener<RectTransform>(toggle.DestroyMarker, rect);
        Set(screen, "m_markerPrefab", rect);
    }

    /// <summary>
    /// The hotbar's item popup, which an interactable asking for the ItemPopup menu opens (a weapon found or shown in the
    /// world), in a canvas of its own that the hotbar's SetPopup and the menu's MoveTo place (not under the HUD, whose root
    /// is the main camera), kept across levels as the HUD is (a NamedSingleton): its slot prefab and the slot's parent,
    /// the texts, banners and icon, the ability rows (a row with
    /// frame and icon for each of a weapon's three special attacks, locked and unlocked) and cost area it shows or hides,
    /// three cost slots (each with the holder of its hover label, which the slot hides), the drag text, the unlock effect,
    /// and its buttons joined to their handlers: unlock, craft, buy and take unlock the item, learn unlocks the construct.
    /// </summary>
    private static void ItemPopup(ItemPopupMenu popup)
    {
        popup.transform.SetParent(Ui<Canvas>("Item Popup", null).transform, false);
        popup.transform.parent.gameObject.AddComponent<NamedSingleton>();
        Wire(popup);
        Transform prefabs = Prefabs(popup.transform);
        popup.slotPrefab = Wire(Ui<ItemSlot>("Item Slot", prefabs));
        popup.abilitySlots = AbilityRows(popup.abilitySlotParent.transform);
        popup.unlockedAbilitySlots = AbilityRows(popup.unlockedAbilitySlotParent.transform);
        popup.costSlots = new CostSlot[3];
        for (int i = 0; i < popup.costSlots.Length; i++)
        {
            popup.costSlots[i] = Wire(Ui<CostSlot>("Cost " + i, popup.costSlotsParent.transform));
            popup.costSlots[i].hoverText.transform.SetParent(Ui<RectTransform>("Hover", popup.costSlots[i].transform), false);
        }
        foreach (Button button in new[] { popup.unlockButton, popup.craftButton, popup.buyButton, popup.takeButton })
        {
            button.onClick.AddListener(popup.UnlockWeapon);
        }
        popup.learnButton.onClick.AddListener(popup.UnlockConstruct);
    }

    /// <summary>The popup's row for each special attack a weapon can have: its frame and its icon, which the popup colours.</summary>
    private static GameObject[] AbilityRows(Transform parent)
    {
        GameObject[] rows = new GameObject[3];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = Ui<RectTransform>("Ability " + i, parent).gameObject;
            Ui<Image>("Frame", rows[i].transform);
            Ui<Image>("Icon", rows[i].transform);
        }
        return rows;
    }

    /// <summary>
    /// The pieces the build menu lists, by its lists (build, farming, decoration), from the game's building library: the
    /// house's pieces from the foundation up, then the railings; the farms.
    /// </summary>
    private static PlaceableObject[][] BuildMenuPieces()
    {
        string[] build = { "Foundation", "Fence", "Wall", "Window", "Archway", "Baywindow", "Ceiling", "Skylight", "Hatch", "Balcony", "Roof", "Straight Stairs", "Ladder", "FoundationSteps", "Railing", "RalingHalf", "Gate" };
        return new[]
        {
            build.Select(name => (PlaceableObject)BuildingManager.constructLibrary[name]).ToArray(),
            new PlaceableObject[] { BuildingManager.constructLibrary["Farm"], BuildingManager.constructLibrary["LatticeFarm"], BuildingManager.constructLibrary["RooftopFarm"] },
            new PlaceableObject[] { BuildingManager.decorationLibrary["Crate"] },
        };
    }

    /// <summary>Sets a radial menu's type, which it registers under when it wakes.</summary>
    private static void MenuType(RadialMenu_Base menu, RadialMenuType type)
    {
        typeof(RadialMenu_Base).GetField("menuType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(menu, type);
    }

    /// <summary>
    /// The building controls, on one object that both controllers keep across scene loads: the build controller and its
    /// build menu (Building_UI), which the object shows in the edit and building states: the four lists, the cost slots
    /// (after the title the controller skips: back, icon, amount), the popup a hovered button shows, the dropdown of the
    /// styles the pieces have; the menu's button prefab; the building edit with its edit and build UI groups. The radial
    /// Edit, Paint, Plant and Harvest menus are in Resources/UI_Prefabs/RadialMenuHolder, which the interaction manager
    /// loads. Then the scene's construction previewer.
    /// </summary>
    private static void BuildBuilding()
    {
        Player_BuildingController controller = Ui<Player_BuildingController>("Building Controls", null);
        GameObject root = controller.gameObject;
        root.AddComponent<Canvas>();
        root.AddComponent<AudioSource>();
        Building_UI menu = Wire(Ui<Building_UI>("Build Menu", root.transform));
        new GameObject("Title").transform.SetParent(menu.costGroupParent.transform, false);
        for (int i = 0; i < 2; i++)
        {
            Transform slot = Ui<RectTransform>("Cost " + i, menu.costGroupParent.transform);
            Ui<Image>("Back", slot);
            Ui<Image>("Icon", slot);
            Ui<TMPro.TextMeshProUGUI>("Amount", slot);
        }
        menu.buildingPartPopup.SetActive(false);
        menu.styleDropdown.AddOptions(new List<string> { "Wood", "Stone" });
        menu.styleDropdown.onValueChanged.AddListener(_ => menu.UpdateBuildList());
        root.AddComponent<StateBasedUIManager>().stateUI = new[] { new StateBasedUI { UI = menu.gameObject, activeStates = new[] { States.Edit, States.Building } } };

        Transform prefabs = Prefabs(root.transform);
        UI_BuildingButton button = Wire(Ui<UI_BuildingButton>("Build Button", prefabs));
        button.whiteColor = Color.white;
        button.lockedColor = Color.gray;
        controller.buildUI = menu;
        controller.UISlotPrefab = button.gameObject;
        PlaceableObject[][] pieces = BuildMenuPieces();
        controller.baseBuildingItems = pieces[0];
        controller.farmingItems = pieces[1];
        controller.decorationItems = pieces[2];

        BuildingEdit edit = root.AddComponent<BuildingEdit>();
        edit.editUIGroup = new GameObject("Edit UI");
        edit.editUIGroup.transform.SetParent(root.transform, false);
        edit.buildUIGroup = new GameObject("Build UI");
        edit.buildUIGroup.transform.SetParent(root.transform, false);
        edit.audioSource = root.GetComponent<AudioSource>();
        edit.raycastLayer = LayerMask.GetMask("Construct");
        EditMenuControls(edit, menu, button);
        Previewer();
    }

    /// <summary>
    /// The construction previewer, which hides itself until a piece is chosen, with its ghosts: the standard one that
    /// takes the piece's meshes, and the fence ghost holding a fence of its own that sets its posts on the ground. It
    /// builds on the terrain, on constructs and on the snap colliders of its pools, one pool per collider type with its
    /// BuildCollider prefab (`Resources/BuildParts/*Collider`) that the pieces with fixed connections spawn.
    /// </summary>
    public static ConstructionPreviewer Previewer()
    {
        ConstructionPreviewer previewer = Add<ConstructionPreviewer>("Construction Previewer");
        PlaceablePreviewObject ghost = Add<PlaceablePreviewObject>("Ghost", previewer.transform);
        ghost.meshFilter = ghost.gameObject.AddComponent<MeshFilter>();
        ghost.meshRenderer = ghost.gameObject.AddComponent<MeshRenderer>();
        PlaceablePreviewFence fence = Add<PlaceablePreviewFence>("Fence Ghost", previewer.transform);
        fence.fence = Object.Instantiate(BuildingManager.constructLibrary["Fence"].styleLibrary.styles[0].skins[0].prefab, fence.transform).GetComponent<FencePositioner>();
        fence.fenceRenderers = fence.fence.GetComponentsInChildren<MeshRenderer>();
        fence.gameObject.SetActive(false);
        previewer.standardpreviewGhost = ghost;
        previewer.fenceGhost = fence;
        previewer.buildMask = LayerMask.GetMask("Terrain", "Construct", "BuildingHelper");
        previewer.colliderPools = new[] { "Wall", "Ceiling", "Roof", "Stairs", "Railing" }.Select(type => new ColliderObjectPool { prefab = Resources.Load<BuildCollider>("BuildParts/" + type + "Collider") }).ToArray();
        return previewer;
    }
}
