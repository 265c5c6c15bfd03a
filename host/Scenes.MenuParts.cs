using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The menus' parts beside their controls: swatches, version label, button sounds, the settings panel's buttons, the gamepad cursor.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The main menu's parts: the customizer's swatch prefab buying or equipping its skin on a click and each colour circle
    /// opening its list (closed until then), the version label, the pause menu's parts and the menu's button sounds.
    /// </summary>
    private static void MainMenuParts(MainMenu menu, PauseMenu pause)
    {
        CharacterCustomizer customizer = menu.customizer;
        ColorButton swatch = customizer.colorButtonPrefab.GetComponent<ColorButton>();
        swatch.GetComponent<Button>().onClick.AddPersistentListener(swatch.Purchase);
        Transform[] circles = { customizer.hairCircle, customizer.jacketCircle, customizer.shirtCircle, customizer.pantCircle };
        Transform[] lists = { customizer.hairList, customizer.jacketList, customizer.shirtList, customizer.pantList };
        for (int i = 0; i < circles.Length; i++)
        {
            ColorButton circle = circles[i].gameObject.AddComponent<ColorButton>();
            circle.colorList = lists[i].gameObject;
            circle.colorList.SetActive(false);
            circles[i].gameObject.AddComponent<Button>().onClick.AddListener(circle.ToggleList);
        }
        Ui<TextMeshProUGUI>("Version", menu.transform).gameObject.AddComponent<VersionNumberDisplay>();
        PauseParts(pause);
        Sounds(menu.transform);
    }

    /// <summary>
    /// The island's menu parts: the pause menu's, and the inventory panel whose drag's end stores its place in the
    /// settings.
    /// </summary>
    private static void IslandMenuParts(PauseMenu pause, InventoryUI inventory)
    {
        PauseParts(pause);
        pause.inventoryTransform = inventory.GetComponent<RectTransform>();
        EventTrigger.Entry dragEnd = new EventTrigger.Entry { eventID = EventTriggerType.EndDrag };
        dragEnd.callback.AddPersistentListener(pause.SetInventoryPosition);
        inventory.gameObject.AddComponent<EventTrigger>().triggers.Add(dragEnd);
    }

    /// <summary>
    /// The settings panel's per-tab Save buttons ("Save Graphics", "Save Audio", "Save Accessibility", "Save Controls"),
    /// Apply and Cancel, its screenshake toggle; each control's change marking the panel changed; on each control list the
    /// rebind panel that the Settings button refreshes; then the pause menu's button sounds.
    /// </summary>
    private static void PauseParts(PauseMenu pause)
    {
        Transform group = pause.settingsGroup.transform;
        Buttons(group, ("Save Graphics", pause.SaveGraphicsSettings), ("Save Audio", pause.SaveAudioSettings),
            ("Save Accessibility", pause.SaveAccessibilitySettings), ("Save Controls", pause.SaveControlsSettings),
            ("Apply", pause.ApplySettings), ("Cancel", pause.CancelSettings));
        UnityEngine.UI.Toggle shake = Ui<UnityEngine.UI.Toggle>("Screenshake", group);
        shake.SetIsOnWithoutNotify(true);
        shake.onValueChanged.AddListener(pause.AllowScreenshake);

        foreach (Slider slider in new[] { pause.mainVolumeSlider, pause.musicVolumeSlider })
        {
            slider.onValueChanged.AddListener(_ => pause.LogSettingsChange());
        }
        foreach (UnityEngine.UI.Toggle toggle in new[] { pause.frameToggle, pause.vsyncToggle, pause.shadowsEnabled, pause.fullscreenToggle, pause.rollSnapToggle,
            pause.attkSnapToggle, pause.toggleHUD, pause.toggleTabCycle, shake })
        {
            toggle.onValueChanged.AddListener(_ => pause.LogSettingsChange());
        }
        foreach (TMP_Dropdown dropdown in new[] { pause.frameCapDropdown, pause.resolutionDropdown, pause.qualityDropdown, pause.shadowResolution, pause.uiScale,
            pause.inputDropdown, pause.atkAimDropdown })
        {
            dropdown.onValueChanged.AddListener(_ => pause.LogSettingsChange());
        }

        Button settings = pause.pauseGroup.transform.Find("Settings").GetComponent<Button>();
        foreach (GameObject list in new[] { pause.controlListMouse, pause.controlListWASD })
        {
            UIPanelRebindBehaviour panel = list.AddComponent<UIPanelRebindBehaviour>();
            panel.uiRebindActionBehaviours = list.GetComponentsInChildren<UIRebindActionBehaviour>(true);
            settings.onClick.AddListener(panel.UpdateRebindActions);
        }
        Sounds(pause.transform);
    }

    /// <summary>
    /// A ButtonSounds on each button under the root, its hover sound joined to the pointer's entering, its click sound to
    /// the click and its disable sound to the button's object being disabled.
    /// </summary>
    private static void Sounds(Transform root)
    {
        foreach (Button button in root.GetComponentsInChildren<Button>(true))
        {
            ButtonSounds sounds = button.gameObject.AddComponent<ButtonSounds>();
            sounds.hoverSound = new Stem.ID("Hover");
            sounds.clickSound = new Stem.ID("Click");
            sounds.disableSound = new Stem.ID("Disable");
            EventTrigger.Entry enter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            enter.callback.AddPersistentListener(sounds.Hover);
            button.gameObject.AddComponent<EventTrigger>().triggers.Add(enter);
            button.onClick.AddListener(sounds.Click);
            button.gameObject.AddComponent<ActivationEvents>().DisableEvents.AddPersistentListener(sounds.Disable);
        }
    }
}
