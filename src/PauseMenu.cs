/*
 * Runs the in-game pause menu and its settings screen, and sets whether the HUD is shown. OnPause
 * is the entry point for the pause input: it closes an open inventory or brings back a hidden HUD
 * before it will toggle the pause itself. PauseGame freezes scaled time and leaves only the "UI"
 * action map enabled, and UnPauseGame restores time and re-applies the player's input scheme. The
 * settings handlers write temporary values into Settings only while settingsActive is raised,
 * which happens between SettingsOpen and SettingsClose. LoadAllUISettings fills the widgets from
 * Settings, and the save, apply and cancel methods pass that work on to Settings by category mask.
 */
using Stem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using UnityEngine.Audio;
using TMPro;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance to run Awake; a later instance leaves it unchanged.
    /// </summary>
    public static PauseMenu Instance { get; private set; }

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }

        gm = GameManager.Instance;

        // In every scene except "MainMenu" the menu panels start hidden and the reset-position
        // button is shown; in "MainMenu" the panels keep their scene state and the button is
        // hidden.
        bool toggle = SceneManager.GetActiveScene().name != "MainMenu";

        if(toggle)
        {
            uiParent.SetActive(false);
            pauseGroup.SetActive(false);
            settingsGroup.SetActive(false);
            resetPositionConfirmationWindow.SetActive(false);
        }
        resetPositionButton.SetActive(toggle);
        // Starts with the HUD groups fully visible and interactable.
        ToggleHUD(true);
    }
    
    /// <summary>
    /// Kept in step with the pause panel by OnPause, PauseGame, UnPauseGame and
    /// EnterScreenshotMode.
    /// </summary>
    public bool pauseMenuActive;

    /// <summary>
    /// Set only by ToggleHUD; while it is false, OnPause brings the HUD back instead of pausing.
    /// </summary>
    public bool showHUD = true;
    public bool hudEnabled = true;

    public GameObject uiParent;
    public PostProcessingBehaviour postProcessing;
    public ScreenshotMode screenshotScript;

    public GameObject pauseGroup;
    public GameObject saveCancelGroup;
    
    public Hotbar hotbar;

    public Button pauseCloseButton;

    public GameObject SaveToMenuButton;
    public GameObject SaveAndExitButton;
    public Toggle frameToggle;

    public RectTransform inventoryTransform;

    public AudioMixerGroup mainVolumeMixer;
    public AudioMixerGroup ambVolumeMixer;
    public AudioMixerGroup musicVolumeMixer;
    [MusicPlayerID]
    public ID musicPlayer;

    public bool IsVisible { get { return (pauseGroup.activeSelf || settingsGroup.activeSelf); }
    }

    public Slider mainVolumeSlider;
    public Slider musicVolumeSlider;

    //PerformanceSettings + Screen Resolution Options
    public TMP_Dropdown frameCapDropdown;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown qualityDropdown;
    public TMP_Dropdown shadowResolution;

    public GameObject settingsGroup;

    public GameObject resetPositionButton;
    public GameObject resetPositionConfirmationWindow;

    public Button settingsCloseButton;

    //Accessibility Options
    public Toggle vsyncToggle;
    public Toggle fullscreenToggle;
    public Toggle shadowsEnabled;
    public GameObject frameRateObject;
    //Screen Resolutions
    public Resolution[] resolutions;

    public TMP_Dropdown uiScale;

    //Controls
    public TMP_Dropdown inputDropdown;

    public TMP_Dropdown atkAimDropdown;
    public Toggle rollSnapToggle;
    public Toggle attkSnapToggle;

    public GameObject controlListMouse;
    public GameObject controlListWASD;

    public ScrollRect scrollRectMouse;
    public ScrollRect scrollRectWASD;
    public ScrollRect scrollRectGamepad;

    public RebindPopup rebindPopup;

    public Toggle toggleHUD;
    public Toggle toggleTabCycle;

    public CanvasGroup[] hudGroup;

    private GameManager gm;

    /// <summary>
    /// Set by LogSettingsChange and cleared on open, save and cancel; settingsActive gates most
    /// settings handlers below.
    /// </summary>
    private bool settingsChanged;
    private bool settingsActive;
    
    public Sprite dropdownEnabled;
    public Sprite dropdownDisabled;

    /// <summary>
    /// Raised only for the duration of the ChangeInputScheme call in UnPauseGame.
    /// </summary>
    public static bool forceSetActionMap = false;

    /// <summary>
    /// Handles one press in priority order: with no player nothing happens; an open inventory is
    /// closed; a hidden HUD is shown; otherwise pause is toggled, but only when no interaction is
    /// current. Example: with the inventory open and the HUD hidden, the first press closes the
    /// inventory, the second shows the HUD and the third pauses.
    /// </summary>
    public void OnPause()
    {
        if(!Player.Instance)
        {
            return;
        }

        if(InventoryUI.Instance && InventoryUI.inventoryOpen)
        {
            InventoryUI.Instance.CloseInventory();
            return;
        }

        if(!showHUD)
        {
            ToggleHUD(true);
            return;
        }

        if(!InteractionManager.currentInteraction)
        {
            pauseMenuActive = !pauseMenuActive;

            if (pauseMenuActive)
            {
                // Cancels any drag in progress before pausing, and requests garbage collection
                // while time is stopped.
                EventHandler.OnCancelDrag();
                PauseGame();
                EventHandler.OnCollectGarbage();
            }
            else
            {
               UnPauseGame();
            }
        }

    }
    
    public void EnterScreenshotMode()
    {
        // The state's Enter calls back here and enters screenshot mode; a second entry would keep
        // the screenshot profile as the camera's own.
        Player.Instance.ChangeState(States.Screenshot);
        if (!screenshotScript.screenshotModeActive)
        {
            screenshotScript.EnterScreenshotMode();
        }
        uiParent.SetActive(false);
        pauseMenuActive = false;
        pauseGroup.SetActive(false);
        settingsGroup.SetActive(false);
        resetPositionConfirmationWindow.SetActive(false);
    }

    public void ExitScreenshotMode()
    {
        screenshotScript.ExitScreenshotMode();
    }
    
    /// <summary>
    /// Leaves the pause panel shown with the settings panel and confirmation window hidden,
    /// whatever was open before.
    /// </summary>
    public void PauseGame()
    {
        InteractionManager.RemoveManualInteraction();
        if(InventoryUI.Instance)
        {
            InventoryUI.Instance.CloseInventory();
        }
        // A time scale of 0 stops every update that uses scaled time.
        Time.timeScale = 0;
        pauseMenuActive = true;
        settingsGroup.SetActive(false);
        resetPositionConfirmationWindow.SetActive(false);
        pauseGroup.SetActive(true);
        uiParent.SetActive(true);
        // All player actions are disabled first and the "UI" map re-enabled afterwards; in the
        // reverse order the blanket Disable would switch the UI map off as well.
        Player.Instance.playerInput.actions.Disable();
        Player.Instance.playerInput.actions.FindActionMap("UI").Enable();
    }

    public void UnPauseGame()
    {
        if(Cursor_Manager.Instance)
        {
            // Cursor visibility follows the HUD setting.
            Cursor_Manager.Instance.ToggleCursor(showHUD);
        }
        Time.timeScale = 1;
        pauseMenuActive = false;
        uiParent.SetActive(false);
        pauseGroup.SetActive(false);
        // The flag is true only during this call and is lowered straight after; the call
        // re-applies the player's current scheme index after PauseGame disabled the actions.
        forceSetActionMap = true;
        Player.Instance.ChangeInputScheme(Player.Instance.schemeIndex);
        forceSetActionMap = false;
    }
    
    /// <summary>
    /// settingsActive is raised before LoadAllUISettings so the guarded handlers accept input. A
    /// normalized position of 1 scrolls each control list to its top.
    /// </summary>
    public void SettingsOpen()
    {
        settingsChanged = false;
        SetSettingsActive(true);
        settingsGroup.SetActive(true);
        pauseGroup.SetActive(false);
        resetPositionConfirmationWindow.SetActive(false);
        LoadAllUISettings();
        scrollRectMouse.verticalNormalizedPosition = 1;
        scrollRectWASD.verticalNormalizedPosition = 1;
        scrollRectGamepad.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// SettingsClose saves every category, lowers the guard, returns to the pause panel and then
    /// saves the input bindings.
    /// </summary>
    public void SettingsClose()
    {
        SaveSettings();
        SetSettingsActive(false);
        settingsGroup.SetActive(false);
        pauseGroup.SetActive(true);
        GameInputManager.SaveBindings();
    }
    
    /// <summary>
    /// Acts only in the performed phase. It is skipped when the selected object handles cancel
    /// itself, so such a control can consume Escape. Escape steps back one layer: from the
    /// confirmation window to settings, from settings or pause through the close button's onClick,
    /// so it runs the same listeners as a click.
    /// </summary>
    public void OnEscape(UnityEngine.InputSystem.InputAction.CallbackContext value)
    {
        if (value.performed)
        {
            if (!EventSystem.current.currentSelectedGameObject || EventSystem.current.currentSelectedGameObject.GetComponent<ICancelHandler>() == null)
            {
                if(resetPositionConfirmationWindow.activeSelf)
                {
                    resetPositionConfirmationWindow.SetActive(false);
                    SettingsOpen();
                }
                else if (settingsGroup.activeSelf)
                {
                    settingsCloseButton.onClick.Invoke();
                }
                else if (pauseGroup.activeSelf && Player.Instance)
                {
                    pauseCloseButton.onClick.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Writes only the temporary value; it takes effect when Settings applies or saves it.
    /// </summary>
    public void ToggleFrameRate(bool b)
    {
        if (settingsActive)
        {
            Settings.tempShowFramerate = b;
        }
    }

    /// <summary>
    /// Unlike most handlers, this writes both the live and the temporary value and saves the
    /// Controls category straight away.
    /// </summary>
    public void ToggleTabCycle(bool b)
    {
        if (settingsActive)
        {
            Settings.tabCycle = Settings.tempTabCycle = b;
            Settings.SaveChanges(SettingsMask.Controls);
        }
    }

    /// <summary>
    /// Copies the inventory panel's anchored position into Settings, without the settingsActive
    /// guard.
    /// </summary>
    public void SetInventoryPosition()
    {
        Settings.inventoryX = inventoryTransform.anchoredPosition.x;
        Settings.inventoryY = inventoryTransform.anchoredPosition.y;
    }

    public void ChangeMusicVolume(float vol)
    {
        if(settingsActive)
        {
            Settings.tempMusicVolume = vol;
        }
    }

    public void ChangeMainVolume(float vol)
    {
        if(settingsActive)
        {
            Settings.tempMainVolume = vol;
        }
    }
    
    public void ChangeQualitySettings(int index)
    {
        if (settingsActive)
        {
            Settings.ChangeQualityPreset(index);
        }
    }

    public void ToggleVSync(bool b)
    {
        if (settingsActive)
        {
            Settings.tempvSync = b;
        }
    }

    public void ToggleShadows(bool b)
    {
        if (settingsActive)
        {
            // Shadows are stored as 2 for on and 0 for off; LoadAllUISettings reads 2 back as on.
            Settings.tempQualitySettings.shadows = b ? 2 : 0;
        }
    }

    public void SetFramerateCap(int index)
    {
        if (settingsActive)
        {
            Settings.tempQualitySettings.frameRateCapIndex = index;
        }
    }

    public void ChangeShadowRes(int index)
    {
        if(settingsActive)
        {
            Settings.tempQualitySettings.shadowMapResIndex = index;
        }
    }

    public void ChangeResolution(int index)
    {
        // The index follows the order built by FindScreenResolutions, and the change is applied
        // immediately rather than on save.
        if (settingsActive)
        {
            Settings.tempResolutionIndex = index;
            Settings.ChangeResolution();
        }
    }

    public void LogSettingChanged()
    {
    }

    public void SetFullScreen(bool b)
    {
        if (settingsActive)
        {
            // Applied immediately, like resolution.
            Settings.tempFullScreen = b;
            Settings.ToggleFullScreen();
        }
    }

    public void UIScaleChange(int index)
    {
        if (settingsActive)
        {
            Settings.tempUIScaleIndex = index;
        }
    }

    /// <summary>
    /// Index 0 shows the mouse control list and any other index shows the WASD list; the attack-aim
    /// dropdown stays usable only for index 1.
    /// </summary>
    public void ChangeInput(int i)
    {
        if (settingsActive)
        {
            Settings.tempInputIndex = i;
            SetControlsGroup(i);
            ToggleAimSettingUI(i == 1);
        }
    }

    /// <summary>
    /// When disabled, the dropdown stops taking input, loses its colour-tint transition and shows
    /// the disabled sprite.
    /// </summary>
    private void ToggleAimSettingUI(bool enable)
    {
        if(settingsActive)
        {
            atkAimDropdown.enabled = enable;
            atkAimDropdown.transition = enable ? Selectable.Transition.ColorTint : Selectable.Transition.None;
            atkAimDropdown.image.sprite = enable ? dropdownEnabled : dropdownDisabled;
            atkAimDropdown.image.color = atkAimDropdown.colors.disabledColor;
        }
    }

    public void ChangeAttackAim(int i)
    {
        if(settingsActive)
        {
            // Option 0 turns attack snap on and any other option turns it off, the same mapping
            // LoadAllUISettings uses.
            ToggleAttackSnap(i == 0);
        }
    }

    public void LogSettingsChange(bool b = true)
    {
        if (settingsActive)
        {
            settingsChanged = b;
        }
    }

    /// <summary>
    /// Not gated by settingsActive; saves every category and clears the changed flag.
    /// </summary>
    public void SaveSettings()
    {
        Settings.SaveChanges();
        settingsChanged = false;
    }

    public void SaveGraphicsSettings()
    {
        if (settingsActive)
        {
            Settings.SaveChanges(SettingsMask.Graphics);
        }
    }

    public void SaveAudioSettings()
    {
        if (settingsActive)
        {
            Settings.SaveChanges(SettingsMask.Audio);
        }
    }

    public void SaveAccessibilitySettings()
    {
        if (settingsActive)
        {
            Settings.SaveChanges(SettingsMask.Accessibility);
        }
    }

    public void SaveControlsSettings()
    {
        if (settingsActive)
        {
            Settings.SaveChanges(SettingsMask.Controls);
        }
    }
    
    /// <summary>
    /// Discards the temporary values in Settings; not gated by settingsActive.
    /// </summary>
    public void CancelSettings()
    {
        Settings.ResetChanges();
        settingsChanged = false;
    }

    public void ApplySettings()
    {
        if (settingsActive)
        {
            Settings.ApplySettings(SettingsMask.All);
        }
    }

    public void ApplyGraphicsSettings()
    {
        if (settingsActive)
        {
            Settings.ApplySettings(SettingsMask.Graphics);
        }
    }
    
    public void ApplyAudioSettings()
    {
        if (settingsActive)
        {
            Settings.ApplySettings(SettingsMask.Audio);
        }
    }

    public void ApplyAccessibilitySettings()
    {
        if (settingsActive)
        {
            Settings.ApplySettings(SettingsMask.Accessibility);
        }
    }

    public void ApplyControlsSettings()
    {
        if (settingsActive)
        {
            Settings.ApplySettings(SettingsMask.Controls);
        }
    }
    
    public void ToggleRollSnap(bool b)
    {
    }

    /// <summary>
    /// Not gated by settingsActive, so it also works when called from ChangeAttackAim.
    /// </summary>
    public void ToggleAttackSnap(bool b)
    {
        Settings.ToggleAttackSnap(b);
    }

    /// <summary>
    /// The cursor is toggled only while this object is inactive. Each HUD canvas group goes to
    /// alpha 1 or 0 and becomes interactable or not.
    /// </summary>
    public void ToggleHUD(bool b)
    {
        showHUD = b;

        if(Cursor_Manager.Instance && !gameObject.activeSelf)
        {
            Cursor_Manager.Instance.ToggleCursor(b);
        }

        for(int i = 0; i < hudGroup.Length; ++i)
        {
            hudGroup[i].alpha = b ? 1 : 0;
            hudGroup[i].interactable = b;
        }
    }

    /// <summary>
    /// Writes the live setting directly, with no guard and no save.
    /// </summary>
    public void AllowScreenshake(bool b)
    {
        Settings.allowScreenshake = b;
    }

    public void LoadAllUISettings()
    {
        // Runs first because it can set Settings.resolutionIndex, which the dropdown reads below.
        FindScreenResolutions();
        frameToggle.isOn = Settings.showFramerate;
        mainVolumeSlider.value = Settings.mainVolume;
        musicVolumeSlider.value = Settings.musicVolume;
        // SetValueWithoutNotify fills each dropdown without firing its change handler.
        uiScale.SetValueWithoutNotify(Settings.uiScaleIndex);
        uiScale.RefreshShownValue();

        // An index of -1 leaves that dropdown and its dependants unchanged.
        if (Settings.resolutionIndex != -1)
        {
            resolutionDropdown.SetValueWithoutNotify(Settings.resolutionIndex);
            resolutionDropdown.RefreshShownValue();
        }

        if (Settings.qualityIndex != -1)
        {
            qualityDropdown.SetValueWithoutNotify(Settings.qualityIndex);
            qualityDropdown.RefreshShownValue();
            shadowResolution.SetValueWithoutNotify(Settings.tempQualitySettings.shadowMapResIndex);
            shadowResolution.RefreshShownValue();
            frameCapDropdown.SetValueWithoutNotify(Settings.tempQualitySettings.frameRateCapIndex);
            frameCapDropdown.RefreshShownValue();
            frameCapDropdown.interactable = true;
            vsyncToggle.isOn = Settings.tempvSync;
            // Reads the actual screen state, not a stored setting.
            fullscreenToggle.isOn = Screen.fullScreen;
            shadowsEnabled.isOn = Settings.tempQualitySettings.shadows == 2 ? true : false;
        }

        inputDropdown.SetValueWithoutNotify(Settings.tempInputIndex);
        inputDropdown.RefreshShownValue();
        ToggleAimSettingUI(Settings.tempInputIndex == 1);
        // Attack snap on maps to option 0 and off maps to option 1.
        atkAimDropdown.SetValueWithoutNotify(Settings.tempAttackSnap == true ? 0 : 1);

        toggleTabCycle.isOn = Settings.tabCycle;

        // Set without notifying, so ToggleHUD does not run again.
        toggleHUD.SetIsOnWithoutNotify(showHUD);
    }
    
    /// <summary>
    /// Only width and height are copied, so display modes that differ only in refresh rate become
    /// equal and Distinct merges them. Example: 1920x1080 at 60 Hz and at 144 Hz give a single
    /// "1920x1080" option.
    /// </summary>
    private void FindScreenResolutions()
    {
        resolutions = Screen.resolutions.Select(resolution => new Resolution {
            width = resolution.width,
            height = resolution.height
        }).Distinct().ToArray();

        resolutionDropdown.ClearOptions();

        List<string> resolutionList = new List<string>();

        for (int i = 0; i < resolutions.Length; ++i)
        {
            string option = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString();
            resolutionList.Add(option);

            // The entry matching the current screen size becomes both the temporary and the saved
            // index; if no entry matches, both keep their earlier values.
            if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
            {
                Settings.tempResolutionIndex = i;
                Settings.resolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(resolutionList);
    }


    /// <summary>
    /// Does nothing while a save is locked. Otherwise it saves everything, unpauses to restore the
    /// time scale, then loads the main menu with no load mask.
    /// </summary>
    public void MainMenu()
    {
        if (SaveManager.saveLock)
        {
            return;
        }

        SaveManager.Save(SaveLoadMask.All, true, false, true, $"{nameof(PauseMenu)} Save To Menu");
        UnPauseGame();
        GameManager.Instance.LoadScene("MainMenu", SaveLoadMask.None);
    }

    public void MainMenuNoSave()
    {     
        UnPauseGame();
        GameManager.Instance.LoadScene("MainMenu", SaveLoadMask.None);
    }

    public void QuitNoSave()
    {
        Application.Quit();
        Debug.Log("Game Quit in Caves");
    }

    public void SetControlsGroup(int i)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so a call
        // that arrives after destruction returns before touching the UI.
        if(this == null)
        {
            return;
        }

        if(i == 0)
        {
            controlListMouse.SetActive(true);
            controlListWASD.SetActive(false);

            scrollRectMouse.verticalNormalizedPosition = 1;
        }
        else
        {
            controlListMouse.SetActive(false);
            controlListWASD.SetActive(true);

            scrollRectWASD.verticalNormalizedPosition = 1;
        }
    }

    IEnumerator LoadMenu()
    {
        yield return new WaitForSeconds(1f);
        LoadingScreen.targetLevel = 1;
        LoadingScreen.targetLevelName = "MainMenu";
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Does nothing while a save is locked; otherwise it saves everything and then quits after a
    /// delay.
    /// </summary>
    public void QuitGame()
    {
        if (SaveManager.saveLock)
        {
            return;
        }

        SaveManager.Save(SaveLoadMask.All, true, false, true, $"{nameof(PauseMenu)} Save Quit");
        StartCoroutine("DelayedQuit");
    }

    /// <summary>
    /// UnPauseGame runs first because WaitForSeconds counts scaled time; with the time scale still
    /// at 0 the wait would never end.
    /// </summary>
    IEnumerator DelayedQuit()
    {
        UnPauseGame();
        yield return new WaitForSeconds(1.5f);
        Application.Quit();
        Debug.Log("Game Quit");
    }

    public void ResetAllInputBindings(GameObject parent)
    {
        //a copy of the array that ignores inactive objects in case any gameobjects in this group have been disabled with a setactive(false) on another script
        UIRebindActionBehaviour[] itemArray = parent.GetComponentsInChildren<UIRebindActionBehaviour>(false);

        // Resets every active rebind item under the parent.
        for(int i = 0; i < itemArray.Length; ++i)
        {
            itemArray[i].ResetBinding();
        }
    }

    public void SetSettingsActive(bool active)
    {
        settingsActive = active;
    }
    
    /// <summary>
    /// Opens the external bug report form in the system browser.
    /// </summary>
    public void OpenBugReport()
    {
        Application.OpenURL("https://bugreports.example/forms/bug-report");
    }
}
