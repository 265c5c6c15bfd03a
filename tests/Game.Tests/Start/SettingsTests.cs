/*
 * Drives the island's settings and input as a player would, then checks the game's state: the
 * volume, scale and HUD controls, the control scheme choice, control rebinding, the reset-position
 * confirmation, the mouse wheel, cursor picking and outlining of an interactable, and the debug
 * console. Each test builds a scene with Island() or Start(), acts through Program's Press, Click
 * and Run or by setting UI values directly, and ends by asserting that the shared errors text is
 * empty. OpenSettings is the shared path into the settings panel, and Chest and Point set up the
 * two cursor tests. The two tests that save settings call KeepStatics(typeof(Settings)) before
 * building their scene.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's settings, debug console, hover outlines, cursor picking and mouse wheel, driven as a player would.</summary>
    public class SettingsTests : IslandTest
    {
        /// <summary>The pause menu opened with the Pause key, then its settings panel through its Settings button.</summary>
        private static PauseMenu OpenSettings()
        {
            // The Settings button is found by its child name under pauseGroup, so renaming that
            // child breaks every test that uses this helper.
            PauseMenu pause = PauseMenu.Instance;
            Program.Press("Pause");
            Program.Click(pause.pauseGroup.transform.Find("Settings").gameObject);
            // Fails here, at the step that went wrong, if the click did not show the settings
            // group, rather than later on a hidden panel.
            Assert.True(pause.settingsGroup.activeSelf);
            return pause;
        }

        [Fact]
        public void TheSettingsPanelsControlsChangeTheGameAndAreSaved()
        {
            // Called before Island(), as in the main menu test, because this test changes settings
            // that are then saved.
            KeepStatics(typeof(Settings));
            Island();
            PauseMenu pause = OpenSettings();
            // The slider value is set directly rather than dragged; the test expects a main volume
            // of 2 to reach the mixer's "Master Volume" parameter as -5.
            pause.mainVolumeSlider.value = 2f;
            pause.mainVolumeMixer.audioMixer.GetFloat("Master Volume", out float main);
            Assert.Equal(-5f, main);
            // A UI scale of 3 is expected to become a global scale of 1.5, applied uniformly to
            // both the hotbar and the inventory.
            pause.uiScale.value = 3;
            Assert.Equal(1.5f, UIScaler.globalScale);
            Assert.Equal(Vector3.one * 1.5f, Hotbar.instance.transform.localScale);
            Assert.Equal(Vector3.one * 1.5f, InventoryUI.Instance.transform.localScale);
            // Turning the HUD toggle off is expected to show as the hotbar's CanvasGroup alpha
            // dropping to 0.
            pause.toggleHUD.isOn = false;
            Assert.Equal(0f, Hotbar.instance.GetComponent<CanvasGroup>().alpha);
            // Option 1 of the input dropdown is expected to select the WASD action map, which is
            // checked only after both panels are closed.
            pause.inputDropdown.value = 1;
            Program.Click(pause.settingsCloseButton.gameObject);
            Program.Click(pause.pauseCloseButton.gameObject);
            Assert.Equal(GameInputManager.WASD_ACTION_MAP, Player.Instance.playerInput.currentActionMap.name);
            // The prefs are read after closing, which is when the test expects the chosen values
            // to be written.
            Assert.Equal(2f, PlayerPrefs.GetFloat("MainVolume"));
            Assert.Equal(3, PlayerPrefs.GetInt("UIScale"));

            // Pressing Pause again after closing is expected to leave the pause menu inactive and
            // the hotbar's alpha back at 1.
            Program.Press("Pause");
            Assert.Equal(1f, Hotbar.instance.GetComponent<CanvasGroup>().alpha);
            Assert.False(pause.pauseMenuActive);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ARebindRowRebindsBothControlMapsAndTheResetPositionButtonAsksFirst()
        {
            Island();
            PauseMenu pause = OpenSettings();
            InputActionAsset actions = Player.Instance.playerInput.actions;
            // The Jump row is found by name in the mouse control list; clicking its rebind button
            // is expected to start a rebinding and show the popup.
            Program.Click(pause.controlListMouse.transform.Find("Jump").GetComponent<UIRebindActionBehaviour>().rebindButton.gameObject);
            Assert.True(pause.rebindPopup.group.activeSelf);
            // The test completes the first running rebinding itself with a keyboard path instead
            // of simulating a key press.
            InputActionRebindingExtensions.RebindingOperation.running[0].Complete("<Keyboard>/j");
            Assert.False(pause.rebindPopup.group.activeSelf);
            // A rebind made from the mouse list is expected in both the mouse and the WASD maps.
            Assert.Equal("<Keyboard>/j", actions.FindAction(GameInputManager.MOUSE_ACTION_MAP + "/Jump").bindings[0].effectivePath);
            Assert.Equal("<Keyboard>/j", actions.FindAction(GameInputManager.WASD_ACTION_MAP + "/Jump").bindings[0].effectivePath);
            // Reset All is expected to restore the default space key, checked on the mouse map
            // only.
            Program.Click(pause.controlListMouse.transform.Find("Reset All").gameObject);
            Assert.Equal("<Keyboard>/space", actions.FindAction(GameInputManager.MOUSE_ACTION_MAP + "/Jump").bindings[0].effectivePath);

            // Reset position asks first: only the Yes button closes the pause menu and sets
            // PlayerInfo.playerResetting.
            Program.Click(pause.resetPositionButton);
            Assert.True(pause.resetPositionConfirmationWindow.activeSelf);
            Program.Click(pause.resetPositionConfirmationWindow.transform.Find("Yes").gameObject);
            Assert.False(pause.pauseMenuActive);
            Assert.True(PlayerInfo.playerResetting);
            // Three seconds of frames let the reset run, so any error it logs shows up in errors.
            Program.Run(3f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheMainMenusSettingsRebindAndSaveOnCloseAndTheIslandsPlayerThenHoldsTheInput()
        {
            KeepStatics(typeof(Settings));
            // Settings are opened from the main menu here, with no Pause press, since OpenSettings
            // belongs to the island.
            SaveFileUIManager saves = Start();
            PauseMenu pause = PauseMenu.Instance;
            Program.Click(pause.pauseGroup.transform.Find("Settings").gameObject);
            pause.musicVolumeSlider.value = 3f;
            Program.Click(pause.controlListMouse.transform.Find("Jump").GetComponent<UIRebindActionBehaviour>().rebindButton.gameObject);
            InputActionRebindingExtensions.RebindingOperation.running[0].Complete("<Keyboard>/j");
            Program.Click(pause.settingsCloseButton.gameObject);
            Assert.Equal(3f, PlayerPrefs.GetFloat("MusicVolume"));
            // The binding overrides are saved as one string that is expected to contain the new
            // path.
            Assert.Contains("<Keyboard>/j", PlayerPrefs.GetString("Bindings"));

            // After loading save "Alpha", the island player's PlayerInput is expected to become
            // GameInputManager.playerInput and to carry the saved override.
            Assert.True(Program.Play(saves, "Alpha"));
            Assert.Same(Player.Instance.playerInput, GameInputManager.playerInput);
            Assert.Equal("<Keyboard>/j", Program.Action("Jump").bindings[0].effectivePath);
            Program.ToMenu();
            // Back at the menu, the PlayerInput on the GameInputHelper is expected to take over
            // again and still hold the override on the WASD map.
            PlayerInput menuInput = Object.FindObjectOfType<GameInputHelper>().GetComponent<PlayerInput>();
            Assert.Same(menuInput, GameInputManager.playerInput);
            Assert.Equal("<Keyboard>/j", menuInput.actions.FindAction(GameInputManager.WASD_ACTION_MAP + "/Jump").bindings[0].effectivePath);
            // Opening and closing settings once more checks that closing also works after the trip
            // to the island and back.
            Program.Click(PauseMenu.Instance.pauseGroup.transform.Find("Settings").gameObject);
            Program.Click(PauseMenu.Instance.settingsCloseButton.gameObject);
            Assert.Equal("", errors);
        }

        [Fact]
        public void OneNotchOfTheMouseWheelReachesThePlayersScrollHandlerOnce()
        {
            Island();
            InputAction scroll = Program.Action("Scroll");
            int steps = 0;
            // Listeners are attached only to the PlayerInput events whose id matches the Scroll
            // action, the route the player's scroll handler receives.
            foreach (PlayerInput.ActionEvent e in Player.Instance.playerInput.actionEvents)
            {
                if (e.actionId == scroll.id.ToString())
                {
                    // Only callbacks with a nonzero value count, so a zero-valued callback when
                    // the wheel stops adds nothing.
                    e.AddListener(c => steps += c.ReadValue<float>() != 0f ? 1 : 0);
                }
            }
            // The wheel value is raised, one frame is stepped, and then zero is raised; a handler
            // that fired every frame or more than once per notch would push steps past 1.
            scroll.Raise(120f);
            Engine.Step(1f / 30f);
            scroll.Raise(0f);
            Assert.Equal(1, steps);
            Assert.Equal("", errors);
        }

        /// <summary>A chest with its interaction collider a few metres ahead of the island's player, as a level holds one.</summary>
        private static InteractableObject Chest()
        {
            // The chest is captured inside the Build callback, so the value returned depends on
            // Build running that callback before it returns.
            InteractableObject chest = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Chest");
                // Offset along world z, not the player's facing, with half a metre of lift.
                go.transform.position = Player.Instance.transform.position + new Vector3(0f, 0.5f, 3f);
                go.AddComponent<MeshRenderer>();
                chest = go.AddComponent<InteractableObject>();
                // This BoxCollider, registered in interactionColliders, is what the cursor is
                // expected to hit.
                chest.interactionColliders.Add(go.AddComponent<BoxCollider>());
            });
            return chest;
        }

        /// <summary>Moves the mouse over the point, as the player does, and runs a few frames.</summary>
        private static void Point(Vector3 world)
        {
            foreach (InputDevice device in InputSystem.devices)
            {
                // Only native mice get the new state; the other MouseState fields stay at their
                // defaults, so no button is held.
                if (device.native && device is Mouse)
                {
                    InputState.Change(device, new MouseState { position = Camera.main.WorldToScreenPoint(world) });
                }
            }
            // Half a second of frames gives picking and highlighting time to update after the
            // move.
            Program.Run(0.5f);
        }

        [Fact]
        public void TheCursorOverAnInteractablePicksIt()
        {
            Island();
            InteractableObject chest = Chest();
            Point(chest.transform.position);
            Assert.Same(chest, InteractionManager.nextInteraction);
            // Moving four metres to the side and half a metre down, off the collider, is expected
            // to leave no manually set interactable.
            Point(chest.transform.position + new Vector3(4f, -0.5f, 0f));
            Assert.Null(InteractionManager.manuallySetInteractable);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheDebugConsoleKeyOpensTheConsoleWhoseCommandsRun()
        {
            Island();
            Program.Press("DebugConsole");
            TMPro.TMP_InputField field = Object.FindObjectOfType<DebugConsole>().inputField;
            // The console key is expected to open the console with its input field already
            // focused.
            Assert.True(field.isFocused);
            field.text = "sethunger 40";
            // Setting text does not submit, so onSubmit is invoked directly with the typed
            // command.
            field.onSubmit.Invoke(field.text);
            Assert.Equal(40f, Player.Instance.hunger);
            // A command that runs is expected to hide the input field again, so the key is pressed
            // again before the next command.
            Assert.False(field.gameObject.activeSelf);

            Program.Press("DebugConsole");
            field.text = "debug";
            field.onSubmit.Invoke(field.text);
            Assert.True(Object.FindObjectOfType<CustomDebugger>().GetComponent<Canvas>().enabled);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheCursorOverAnInteractableOutlinesItInItsProfilesColour()
        {
            Island();
            InteractableObject chest = Chest();
            CheddarHighlightEffect outline = new CheddarHighlightEffect();
            // Type and colour are set by name through EngineTest.Set, and the profile is created
            // in memory only.
            EngineTest.Set(outline, "highlightType", CheddarHighlightType.Outline);
            EngineTest.Set(outline, "highlightColor", Color.yellow);
            CheddarHighlightProfile profile = ScriptableObject.CreateInstance<CheddarHighlightProfile>();
            profile.HighlightEffects.Add(outline);
            Engine.Build(() =>
            {
                CheddarHighlight highlight = chest.gameObject.AddComponent<CheddarHighlight>();
                highlight.meshesToOutline.Add(chest.gameObject.AddComponent<MeshFilter>());
                // An empty mesh is enough to give the outline something to draw.
                highlight.meshesToOutline[0].sharedMesh = new Mesh();
                EngineTest.Set(highlight, "highlightProfiles", new System.Collections.Generic.List<CheddarHighlightProfile> { profile });
            });
            Point(chest.transform.position);
            CheddarHighlightManager manager = Object.FindObjectOfType<CheddarHighlightManager>();
            // The manager's private outlineMat is read through reflection, so the test checks that
            // the profile's yellow reached the material itself.
            Material drawn = (Material)typeof(CheddarHighlightManager).GetField("outlineMat", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(manager);
            Assert.Equal(Color.yellow, drawn.GetColor("_OutlineColor"));
            Assert.Equal("", errors);
        }
    }
}
