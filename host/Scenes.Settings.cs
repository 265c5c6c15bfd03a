using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>The pause menu's settings and the island's debug console, hover outlines.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The settings panel's sliders, toggles and dropdowns joined to their PauseMenu handlers as the scene's events are,
    /// each change then applying its group so that it takes effect at once; the dropdowns' options; the pause panel's
    /// Settings button; the rebind popup; the reset-position button with its confirmation. The main menu's too.
    /// </summary>
    private static void SettingsPanel(PauseMenu pause)
    {
        OnClick(Add<RectTransform>("Settings", pause.pauseGroup.transform).gameObject, pause.SettingsOpen);
        foreach (Slider volume in new[] { pause.mainVolumeSlider, pause.musicVolumeSlider })
        {
            volume.maxValue = 8f;
            volume.wholeNumbers = true;
        }
        pause.mainVolumeSlider.onValueChanged.AddListener(v => { pause.ChangeMainVolume(v); pause.ApplyAudioSettings(); });
        pause.musicVolumeSlider.onValueChanged.AddListener(v => { pause.ChangeMusicVolume(v); pause.ApplyAudioSettings(); });
        pause.frameToggle.onValueChanged.AddListener(b => { pause.ToggleFrameRate(b); pause.ApplyAccessibilitySettings(); });
        pause.vsyncToggle.onValueChanged.AddListener(b => { pause.ToggleVSync(b); pause.ApplyGraphicsSettings(); });
        pause.shadowsEnabled.onValueChanged.AddListener(b => { pause.ToggleShadows(b); pause.ApplyGraphicsSettings(); });
        pause.fullscreenToggle.onValueChanged.AddListener(pause.SetFullScreen);
        pause.rollSnapToggle.onValueChanged.AddListener(pause.ToggleRollSnap);
        pause.attkSnapToggle.onValueChanged.AddListener(pause.ToggleAttackSnap);
        pause.toggleHUD.onValueChanged.AddListener(pause.ToggleHUD);
        pause.toggleTabCycle.onValueChanged.AddListener(pause.ToggleTabCycle);

        pause.frameCapDropdown.onValueChanged.AddListener(i => { pause.SetFramerateCap(i); pause.ApplyGraphicsSettings(); });
        pause.resolutionDropdown.onValueChanged.AddListener(pause.ChangeResolution);
        pause.qualityDropdown.AddOptions(new List<string> { "Low", "Medium", "High", "Ultra" });
        pause.qualityDropdown.onValueChanged.AddListener(pause.ChangeQualitySettings);
        pause.shadowResolution.AddOptions(new List<string> { "Low", "Medium", "High", "Ultra" });
        pause.shadowResolution.onValueChanged.AddListener(i => { pause.ChangeShadowRes(i); pause.ApplyGraphicsSettings(); });
        pause.uiScale.AddOptions(new List<string> { "0.8", "1", "1.2", "1.5" });
        pause.uiScale.onValueChanged.AddListener(i => { pause.UIScaleChange(i); pause.ApplyGraphicsSettings(); });
        pause.inputDropdown.AddOptions(new List<string> { "Point and Click", "WASD" });
        pause.inputDropdown.onValueChanged.AddListener(i => { pause.ChangeInput(i); pause.ApplyControlsSettings(); });
        pause.atkAimDropdown.AddOptions(new List<string> { "Aim at Cursor", "Aim Ahead" });
        pause.atkAimDropdown.onValueChanged.AddListener(pause.ChangeAttackAim);

        pause.rebindPopup = Wire(Add<RebindPopup>("RebindPopup", pause.transform));
        pause.rebindPopup.text = Ui<TMPro.TextMeshProUGUI>("Text", pause.rebindPopup.group.transform);
        pause.rebindPopup.group.SetActive(false);

        GameObject window = pause.resetPositionConfirmationWindow;
        ResetPositionButton reset = pause.resetPositionButton.AddComponent<ResetPositionButton>();
        reset.confirmationWindow = window;
        reset.resetButton = pause.resetPositionButton.AddComponent<Button>();
        reset.resetButton.onClick.AddListener(() => window.SetActive(true));
        reset.coundDownText = Ui<TMPro.TextMeshProUGUI>("CountDown", reset.transform);
        Wire(reset);
        OnClick(Add<RectTransform>("Yes", window.transform).gameObject, reset.ResetPosition);
        OnClick(Add<RectTransform>("No", window.transform).gameObject, () => window.SetActive(false));
    }

    /// <summary>
    /// The main menu's GameInputHelper: a PlayerInput holding the player's actions asset, which the helper hands to
    /// GameInputManager, so that the menu's settings switch the control scheme and save the bindings; the menu's settings
    /// panel has its rebind rows for that asset. Its current map is UI, so the player's maps stay disabled, as a rebind
    /// needs them.
    /// </summary>
    private static void MenuInput(PauseMenu pause)
    {
        PlayerInput input = Add<PlayerInput>("GameInputHelper");
        input.actions = PlayerActions();
        input.defaultActionMap = "UI";
        input.defaultControlScheme = GameInputManager.KEYBOARD_SCHEME;
        input.gameObject.AddComponent<GameInputHelper>();
        RebindRows(pause, input.actions);
    }

    /// <summary>
    /// In each of the player's two control lists, a reset-all button and a rebind row for each keyboard binding of its
    /// map, which a rebind mirrors to the same binding of the other map.
    /// </summary>
    private static void RebindRows(PauseMenu pause, InputActionAsset actions)
    {
        GameObject[] lists = { pause.controlListMouse, pause.controlListWASD };
        for (int m = 0; m < lists.Length; m++)
        {
            GameObject list = lists[m];
            OnClick(Add<RectTransform>("Reset All", list.transform).gameObject, () => pause.ResetAllInputBindings(list));
            InputActionMap other = actions.FindActionMap(PlayerMaps[1 - m]);
            foreach (InputAction action in actions.FindActionMap(PlayerMaps[m]).actions)
            {
                for (int i = 0; i < action.bindings.Count; i++)
                {
                    InputBinding binding = action.bindings[i];
                    if (binding.groups != GameInputManager.KEYBOARD_SCHEME)
                    {
                        continue;
                    }
                    UIRebindActionBehaviour row = Ui<UIRebindActionBehaviour>((action.name + " " + binding.name).Trim(), list.transform);
                    row.inputActionReference = InputActionReference.Create(action);
                    row.bindingIndex = i;
                    Wire(row).rebindButton.onClick.AddListener(row.ButtonPressedStartRebind);
                    OnClick(row.resetButtonObject, row.ButtonPressedResetBinding);
                    InputAction twin = other.FindAction(action.name);
                    if (twin != null && twin.bindings.Count > i && twin.bindings[i].path == binding.path)
                    {
                        UIRebindDuplicateBehaviour duplicate = row.gameObject.AddComponent<UIRebindDuplicateBehaviour>();
                        duplicate.inputActionReference = InputActionReference.Create(twin);
                        duplicate.bindingIndex = i;
                        duplicate.actionUI = row;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The debug console that the DebugConsole key opens, its input field (whose select keeps typing from the game until
    /// its deselect) and completion text hidden until then, and the debugger's canvas that its "debug" command shows.
    /// </summary>
    public static DebugConsole DebugTools()
    {
        DebugConsole console = Wire(Ui<DebugConsole>("DebugConsole", null));
        console.inputField.gameObject.SetActive(false);
        console.inputField.onSelect.AddListener(_ => console.SelectText());
        console.inputField.onDeselect.AddListener(_ => console.DselectText());
        console.completionText = Ui<TMPro.TextMeshProUGUI>("Completion", console.transform);
        console.completionText.gameObject.SetActive(false);
        CustomDebugger debugger = Ui<Canvas>("CustomDebugger", null).gameObject.AddComponent<CustomDebugger>();
        debugger.debugText = Ui<TMPro.TextMeshProUGUI>("Text", debugger.transform);
        return console;
    }

    /// <summary>The manager that draws the hover outlines after the main camera renders, with blank outline and depth materials.</summary>
    private static void Highlights()
    {
        CheddarHighlightManager highlights = Add<CheddarHighlightManager>("CheddarHighlightManager");
        Set(highlights, "applyOutline", new Material((Shader)null));
        Set(highlights, "addDepth", new Material((Shader)null));
    }
}
