using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The island's on-screen controls beside the HUD's parts: the screenshot panel, the camera pad and mode buttons, the
/// edit HUD's and menus' buttons, the hovers, the resource popup and the camera rig's occlusion handler.
/// </summary>
public static partial class Scenes
{
    /// <summary>The screenshot panel's buttons (on its UI group, which the mode shows), each named for its call.</summary>
    private static void ScreenshotPanel(ScreenshotMode shots)
    {
        Transform panel = shots.screenshotUIGroup.transform;
        OnClick(Ui<RectTransform>("Take Picture", panel).gameObject, shots.TakeScreenshot);
        OnClick(Ui<RectTransform>("Reset Camera", panel).gameObject, shots.ResetCamera);
        OnClick(Ui<RectTransform>("Reset DOF", panel).gameObject, shots.ResetDOF);
        OnClick(Ui<RectTransform>("DOF +", panel).gameObject, shots.PlusDOF);
        OnClick(Ui<RectTransform>("DOF -", panel).gameObject, shots.MinusDOF);
        OnClick(Ui<RectTransform>("Focus +", panel).gameObject, shots.upDOF);
        OnClick(Ui<RectTransform>("Focus -", panel).gameObject, shots.downDOF);
        for (int i = 0; i < 4; i++)
        {
            int level = i;
            OnClick(Ui<RectTransform>("Hide Floor " + i, panel).gameObject, () => shots.HideLevel(level));
        }
        OnClick(Ui<RectTransform>("Show All Floors", panel).gameObject, shots.DisableLevelHide);
    }

    /// <summary>
    /// The camera rig as its prefab holds it: turned to the island's fixed view angle, which the free camera modes start
    /// from and their Reset Camera returns to; its occlusion handler casts a sphere of radius 1 from the player's chest to
    /// the camera (20 away) over the scenery's and the buildings' layers, four times a second.
    /// </summary>
    private static void CameraRig(GameObject rig)
    {
        rig.transform.rotation = Quaternion.Euler(35f, 45f, 0f);
        PlayerOcclusionHandler handler = rig.AddComponent<PlayerOcclusionHandler>();
        Set(handler, "shape", PlayerOcclusionHandler.OccluderShape.SphereCast);
        Set(handler, "occlusionLayers", (LayerMask)LayerMask.GetMask("Default", "Construct"));
        handler.sCastOffset = Vector3.up;
        handler.radius = 1f;
        handler.sCastDistance = 20;
    }

    /// <summary>The item popup's hovers: each cost slot's label shown while the pointer is over it, and its Close button.</summary>
    private static void PopupControls(Hotbar hotbar)
    {
        foreach (CostSlot slot in hotbar.popupMenu.costSlots)
        {
            Hover(slot.gameObject, slot.HoverOn, slot.HoverOff);
        }
        OnClick(Ui<RectTransform>("Close", hotbar.popupMenu.transform).gameObject, hotbar.DisablePopup);
    }

    /// <summary>Each resource count of the inventory shows its resource's popup while the pointer is over it.</summary>
    private static void ResourcePopups(InventoryUI inventory)
    {
        foreach (Cost count in inventory.resources)
        {
            UI_ResourceContainer container = count.container.gameObject.AddComponent<UI_ResourceContainer>();
            container.thisResource = count.resource;
            Hover(container.gameObject, container.EnableResourcePopUp, container.DisableResourcePopUp);
        }
    }

    /// <summary>
    /// The camera-mode controls: the controls panel's Back rows take clicks (back to Edit from building, else out of the
    /// mode), and its camera pad's orbit and pan buttons move the camera while held; the edit HUD's mode buttons (Edit,
    /// Screenshot), its edit on and off buttons, and the floor toggles' Show All.
    /// </summary>
    private static void ModeControls(ControlsUI controls, GameObject editHud, BuildingFadeToggle floors)
    {
        Toggle_Elements[] groups = { controls.buildingGroup, controls.editGroup, controls.screenshotGroup };
        for (int g = 0; g < groups.Length; g++)
        {
            int to = (int)(g == 0 ? States.Edit : States.Grounded);
            OnClick(System.Array.Find(groups[g].toggleObjects, o => o.name == "Back"), () => controls.ChangeStateThroughUI(to));
        }
        Transform pad = Ui<RectTransform>("Camera Pad", controls.transform);
        Held(Ui<RectTransform>("Orbit Up", pad).gameObject, controls.OrbitUpInput);
        Held(Ui<RectTransform>("Orbit Down", pad).gameObject, controls.OrbitDownInput);
        Held(Ui<RectTransform>("Orbit Left", pad).gameObject, controls.OrbitLeftInput);
        Held(Ui<RectTransform>("Orbit Right", pad).gameObject, controls.OrbitRightInput);
        Held(Ui<RectTransform>("Pan Up", pad).gameObject, controls.PanUpInput);
        Held(Ui<RectTransform>("Pan Down", pad).gameObject, controls.PanDownInput);
        Held(Ui<RectTransform>("Pan Left", pad).gameObject, controls.PanLeftInput);
        Held(Ui<RectTransform>("Pan Right", pad).gameObject, controls.PanRightInput);

        StateBasedUIManager states = editHud.GetComponentInParent<StateBasedUIManager>();
        OnClick(Ui<RectTransform>("Edit Mode", editHud.transform).gameObject, () => states.ChangeStateThroughUI((int)States.Edit));
        OnClick(Ui<RectTransform>("Screenshot Mode", editHud.transform).gameObject, () => states.ChangeStateThroughUI((int)States.Screenshot));
        // The building edit lives on through the levels, so the buttons call the one kept.
        OnClick(Ui<RectTransform>("Edit On", editHud.transform).gameObject, () => BuildingEdit.Instance.TurnOnEdit());
        OnClick(Ui<RectTransform>("Edit Off", editHud.transform).gameObject, () => BuildingEdit.Instance.ForceTurnOffEdit());
        OnClick(Ui<RectTransform>("Show All", floors.transform).gameObject, floors.DisableHideLevel);
    }

    /// <summary>The building edit's menu buttons, Destroy and Close, and the build menu's buttons' click sound.</summary>
    private static void EditMenuControls(BuildingEdit edit, Building_UI menu, UI_BuildingButton button)
    {
        OnClick(Ui<RectTransform>("Destroy", edit.editUIGroup.transform).gameObject, edit.OpenDestroyMenu);
        OnClick(Ui<RectTransform>("Close", edit.editUIGroup.transform).gameObject, edit.CloseMenus);
        menu.clickSound = new Stem.ID("Build Click");
        button.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(menu.ClickSound);
    }

    /// <summary>Gives the object an EventTrigger calling the first action when the pointer enters and the second when it leaves.</summary>
    private static void Hover(GameObject go, UnityAction on, UnityAction off)
    {
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        foreach (EventTriggerType id in new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerExit })
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(_ => (id == EventTriggerType.PointerEnter ? on : off)());
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>Gives the object an EventTrigger calling the action with true when pressed and false when released.</summary>
    private static void Held(GameObject go, UnityAction<bool> hold)
    {
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        foreach (bool down in new[] { true, false })
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = down ? EventTriggerType.PointerDown : EventTriggerType.PointerUp };
            entry.callback.AddListener(_ => hold(down));
            trigger.triggers.Add(entry);
        }
    }
}
