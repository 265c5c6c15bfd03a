/*
 * Checks the pause and settings menus, key rebinding, control-scheme button prompts and the
 * virtual cursor in scenes built through SavesKit. While the settings page is open, changes are
 * held as temporary values that are then applied or cancelled. They are written to PlayerPrefs on
 * close and read back on the next scene entry.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>J17-J21: settings menu, pause menu, rebinding, control schemes and prompts, the cursor.</summary>
    public class MenuTests : SavesTest
    {
        [Fact]
        public void SettingsAreAppliedSavedOnCloseAndReloadedInTheNextScene()
        {
            SavesKit.Fresh();
            SavesKit.Play("IslandScene", Vector3.zero);
            PauseMenu pause = PauseMenu.Instance;
            pause.ChangeMainVolume(7);
            // While the settings page is closed, the change does not reach the temporary value.
            Assert.NotEqual(7f, Settings.tempMainVolume);

            pause.SettingsOpen();
            pause.ChangeMainVolume(2);
            pause.ChangeMusicVolume(0);
            pause.ApplyAudioSettings();
            pause.mainVolumeMixer.audioMixer.GetFloat("Master Volume", out float main);
            pause.musicVolumeMixer.audioMixer.GetFloat("Master Volume", out float music);
            // Main volume 2 sets the mixer to -5 and music 0 sets it to -80.
            Assert.Equal(-5f, main);
            Assert.Equal(-80f, music);

            pause.ChangeQualitySettings(0);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            // Quality level 0 also lowers the mainLight shadow resolution and sets the terrain
            // detail distance to 40.
            Assert.Equal(NGSS_Directional.ShadowMapResolution.Low, GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION);
            Assert.Equal(40f, Terrain.activeTerrain.detailObjectDistance);
            pause.UIScaleChange(3);
            pause.SetFramerateCap(1);
            pause.ApplyGraphicsSettings();
            // UI scale index 3 gives a scale of 1.5, and framerate cap index 1 gives 60.
            Assert.Equal(1.5f, UIScaler.globalScale);
            Assert.Equal(60, Application.targetFrameRate);

            pause.ChangeMusicVolume(5);
            pause.CancelSettings();
            // Cancel drops the unapplied music value of 5 and returns the temporary value to the
            // applied 0.
            Assert.Equal(0f, Settings.tempMusicVolume);
            pause.SettingsClose();
            // Closing settings writes the applied values to PlayerPrefs.
            Assert.Equal(2f, PlayerPrefs.GetFloat("MainVolume"));
            Assert.Equal(3, PlayerPrefs.GetInt("UIScale"));

            Settings.mainVolume = 8;
            SavesKit.Enter("TownScene", () => SavesKit.Sky(10f));
            // When the next scene loads, the saved 2 replaces the in-memory 8, and the quality
            // index is restored the same way.
            Assert.Equal(2f, Settings.mainVolume);
            Assert.Equal(0, Settings.qualityIndex);
        }

        [Fact]
        public void PauseAndEscapeFollowTheMenuOrder()
        {
            SavesKit.Fresh();
            Player player = null;
            player = SavesKit.Play("IslandScene", Vector3.zero, "Pause:OnPause", "UI/Escape:OnEscape");
            PauseMenu pause = PauseMenu.Instance;
            // A single CanvasGroup as the HUD lets its alpha show whether the HUD is visible.
            pause.hudGroup = new[] { new GameObject("Hud").AddComponent<CanvasGroup>() };
            var standard = player.playerInput.actions.FindActionMap("Player_StandardControls");
            pause.ToggleHUD(false);
            SavesKit.Press(player, "Pause");
            // While the HUD is hidden, Pause brings the HUD back instead of opening the menu.
            Assert.Equal(1f, pause.hudGroup[0].alpha);
            Assert.False(pause.pauseMenuActive);

            SavesKit.Press(player, "Pause");
            // The second Pause opens the menu: time stops and the standard control map is
            // disabled.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(standard.enabled);
            Assert.True(pause.pauseGroup.activeSelf);
            pause.SettingsOpen();
            // Escape on the settings page returns to the pause menu, and a second Escape closes
            // the menu and restores time and controls.
            SavesKit.Press(player, "UI/Escape");
            Assert.False(pause.settingsGroup.activeSelf);
            Assert.True(pause.pauseGroup.activeSelf);
            SavesKit.Press(player, "UI/Escape");
            Assert.False(pause.pauseMenuActive);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(standard.enabled);
        }

        [Fact]
        public void RebindRefusesAKeyInUseAndTheOverrideIsSavedAndReloaded()
        {
            SavesKit.Fresh();
            InputActionAsset actions = SavesKit.NewActions();
            InputAction jump = actions.FindActionMap("Player_StandardControls").AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            // Roll on leftShift in the same map gives the rebind a key that is already taken.
            actions.FindActionMap("Player_StandardControls").AddAction("Roll", InputActionType.Button, "<Keyboard>/leftShift");
            UIRebindActionBehaviour row = null;
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                SavesKit.Player(Vector3.zero, actions, "Jump:OnJump", "Roll:OnRoll");
                row = SavesKit.Wired<UIRebindActionBehaviour>(r => r.inputActionReference = InputActionReference.Create(jump));
            });
            PauseMenu pause = PauseMenu.Instance;
            pause.OnPause();
            pause.SettingsOpen();

            row.ButtonPressedStartRebind();
            // Completing the operation with leftShift, which is Roll's key, is refused: the popup
            // says so and Jump keeps space.
            InputActionRebindingExtensions.RebindingOperation.running[0].Complete("<Keyboard>/leftShift");
            Assert.Equal("Input already in use. Try again...", pause.rebindPopup.text.text);
            Assert.Equal("<Keyboard>/space", jump.bindings[0].effectivePath);
            // The same operation keeps running after the refusal, so a free key completes it and
            // closes the popup.
            InputActionRebindingExtensions.RebindingOperation.running[0].Complete("<Keyboard>/j");
            Assert.Equal("<Keyboard>/j", jump.bindings[0].effectivePath);
            Assert.False(pause.rebindPopup.group.activeSelf);
            pause.SettingsClose();

            SavesKit.Enter("MainMenu");
            // The override is removed in memory before the scene loads, so the j seen afterwards
            // must come from the saved overrides.
            jump.RemoveBindingOverride(0);
            SavesKit.Play("IslandScene", Vector3.zero, actions, "Jump:OnJump", "Roll:OnRoll");
            Assert.Equal("<Keyboard>/j", jump.bindings[0].effectivePath);
        }

        [Fact]
        public void ButtonPromptFollowsTheActiveControlScheme()
        {
            SavesKit.Fresh();
            InputActionAsset actions = SavesKit.NewActions();
            // Roll gets a keyboard binding and a gamepad binding, so the prompt has a different
            // control for each scheme.
            actions.FindActionMap("Player_StandardControls").AddAction("Roll", InputActionType.Button, "<Keyboard>/leftShift").AddBinding("<Gamepad>/buttonEast");
            Player player = null;
            TMPro.TextMeshProUGUI text = null;
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                player = SavesKit.Player(Vector3.zero, actions, "Roll:OnRoll");
                text = new GameObject("Prompt").AddComponent<TMPro.TextMeshProUGUI>();
                text.gameObject.AddComponent<UIDisplayBoundControl>().actionName = "Roll";
            });
            // Switching to the gamepad scheme with a new device makes the prompt show a sprite tag
            // for the east button. Switching back shows the key name LShift.
            player.playerInput.SwitchCurrentControlScheme(GameInputManager.GAMEPAD_SCHEME, InputSystem.AddDevice<Gamepad>());
            Assert.Equal("Gamepad", GameInputManager.activeControlScheme);
            Assert.Contains("sprite=\"Xbox\" name=\"Button-East\"", text.text);
            player.playerInput.SwitchCurrentControlScheme(GameInputManager.KEYBOARD_SCHEME);
            Assert.Equal("LShift", text.text);
        }

        [Fact]
        public void GamepadDrivesAPairedVirtualCursor()
        {
            SavesKit.Fresh();
            Player player = null;
            player = SavesKit.Play("IslandScene", Vector3.zero);
            Cursor_Manager cursor = Cursor_Manager.Instance;
            Assert.True(cursor.virtualMouse.added);
            Assert.Contains(cursor.virtualMouse, player.playerInput.user.pairedDevices);
            Gamepad pad = InputSystem.AddDevice<Gamepad>();
            player.playerInput.SwitchCurrentControlScheme(GameInputManager.GAMEPAD_SCHEME, pad);
            // The real cursor is moved only if a real mouse is present, and one frame passes
            // before the start position is read.
            cursor.realMouse?.WarpCursorPosition(new Vector2(400f, 300f));
            Engine.Step(0.02f);
            Vector2 start = cursor.virtualMouse.position.ReadValue();
            UnityEngine.InputSystem.LowLevel.InputState.Change(pad.rightStick, new Vector2(1f, 0f));
            Engine.Run(0.1f, 0.02f);
            // Holding the right stick fully right for 0.1 s moves the cursor 60 to 100 units to
            // the right, about 600 to 1000 per second.
            Assert.InRange(cursor.virtualMouse.position.ReadValue().x - start.x, 60f, 100f);
            Assert.True(cursor.virtualCursorImage.gameObject.activeSelf);
            // Under the gamepad scheme the virtual mouse is the current mouse and its cursor image
            // is shown.
            Assert.Same(cursor.virtualMouse, cursor.currentMouse);
        }
    }
}
