using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The island's on-screen controls beside the HUD's parts: the screenshot panel, the camera pad and mode buttons, the
/// edit HUD's and menus' buttons, the hovers, the resource popup and the camera rig's view angle.
/// </summary>
public static partial class Scenes
{
    /// <summary>The screenshot panel's buttons (on its UI group, which the mode shows), each named for its call.</summary>
    private static void ScreenshotPanel(ScreenshotMode shots)
    {
        Transform panel = shots.screenshotUIGroup.transform;
        Buttons(panel, ("Take Picture", shots.TakeScreenshot), ("Reset Camera", shots.ResetCamera), ("Reset DOF", shots.ResetDOF),
            ("DOF +", shots.PlusDOF), ("DOF -", shots.MinusDOF), ("Focus +", shots.upDOF), ("Focus -", shots.downDOF));
        for (int i = 0; i < 4; i++)
        {
            int level = i;
            Buttons(panel, ("Hide Floor " + i, () => shots.HideLevel(level)));
        }
        Buttons(panel, ("Show All Floors", shots.DisableLevelHide));
    }

    /// <summary>
    /// The camera rig as its prefab holds it: turned to the island's fixed view angle, which the free camera modes start
    /// from and their Reset Camera returns to.
    /// </summary>
    private static void CameraRig(GameObject rig)
    {
        rig.transform.rotation = Quaternion.Euler(35f, 45f, 0f);
    }

    /// <summary>The item popup's hovers: each cost slot's label shown while the pointer is over it, and its Close button.</summary>
    private static void PopupControls(Hotbar hotbar)
    {
        foreach (CostSlot slot in hotbar.popupMenu.costSlots)
        {
            Hover(slot.gameObject, slot.HoverOn, slot.HoverOff);
        }
        Buttons(hotbar.popupMenu.transform, ("Close", hotbar.DisablePopup));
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
        foreach ((string name, UnityAction<bool> hold) in new (string, UnityAction<bool>)[]
        {
            ("Orbit Up", controls.OrbitUpInput), ("Orbit Down", controls.OrbitDownInput), ("Orbit Left", controls.OrbitLeftInput),
            ("Orbit Right", controls.OrbitRightInput), ("Pan Up", controls.PanUpInput), ("Pan Down", controls.PanDownInput),
            ("Pan Left", controls.PanLeftInput), ("Pan Right", controls.PanRightInput),
        })
        {
            Held(Ui<RectTransform>(name, pad).gameObject, hold);
        }

        StateBasedUIManager states = editHud.GetComponentInParent<StateBasedUIManager>();
        // The building edit lives on through the levels, so the edit buttons call the one kept.
        Buttons(editHud.transform, ("Edit Mode", () => states.ChangeStateThroughUI((int)States.Edit)),
            ("Screenshot Mode", () => states.ChangeStateThroughUI((int)States.Screenshot)),
            ("Edit On", () => BuildingEdit.Instance.TurnOnEdit()), ("Edit Off", () => BuildingEdit.Instance.ForceTurnOffEdit()));
        Buttons(floors.transform, ("Show All", floors.DisableHideLevel));
    }

    /// <summary>The building edit's menu buttons, Destroy and Close, and the build menu's buttons' click sound.</summary>
    private static void EditMenuControls(BuildingEdit edit, Building_UI menu, UI_BuildingButton button)
    {
        Buttons(edit.editUIGroup.transform, ("Destroy", edit.OpenDestroyMenu), ("Close", edit.CloseMenus));
        menu.clickSound = new Stem.ID("Build Click");
        button.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(menu.ClickSound);
    }

    /// <summary>Buttons under the parent, each named and calling its action, as the scene's button events do.</summary>
    private static void Buttons(Transform parent, params (string name, UnityAction click)[] buttons)
    {
        foreach ((string name, UnityAction click) in buttons)
        {
            OnClick(Ui<RectTransform>(name, parent).gameObject, click);
        }
    }

    /// <summary>
    /// Gives the object an EventTrigger calling the first action when the pointer enters and the second when it leaves, as
    /// persistent listeners (which a prefab's copies keep).
    /// </summary>
    private static void Hover(GameObject go, UnityAction on, UnityAction off)
    {
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        foreach (EventTriggerType id in new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerExit })
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddPersistentListener(id == EventTriggerType.PointerEnter ? on : off);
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
