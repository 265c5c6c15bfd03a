/*
 * Drives the start and pause menus through clicks, key presses and raised input actions, then
 * checks the state each control leaves behind. Each test builds its scene with a base-class helper
 * (Start, Island or Program.Start). It advances the game clock with Program.Run between inputs so
 * that frame-driven reactions can happen, and it ends by requiring the errors string to be empty.
 * OpenSettings reads PauseMenu.Instance, so it can only be called once the island is loaded. Tests
 * that change Settings' static fields call KeepStatics(typeof(Settings)) before doing anything
 * else.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The menus' parts reached through their controls: swatches, version, button sounds, settings buttons, rebind rows, gamepad cursor, console.</summary>
    public class MenuPartsTests : IslandTest
    {
        /// <summary>The island's pause menu opened with the Pause key, then its settings panel through its Settings button.</summary>
        private static PauseMenu OpenSettings()
        {
            // Pause has to come first, so that the pause group is open when its Settings child is
            // clicked.
            Program.Press("Pause");
            // Transform.Find with a plain name searches only direct children, so the button must
            // stay a direct child of pauseGroup and keep the name Settings.
            Program.Click(PauseMenu.Instance.pauseGroup.transform.Find("Settings").gameObject);
            return PauseMenu.Instance;
        }

        [Fact]
        public void ACustomizersColourCircleShowsItsSwatchesEachOfWhichEquipsItsColour()
        {
            SaveFileUIManager saves = Start();
            // The first slot's create button starts a new world, and the customizer is then
            // reached through the save menu.
            Program.Click(saves.slots[0].createButton.gameObject);
            // Three seconds of game time pass before any of the customizer's circles is clicked.
            Program.Run(3f);
            CharacterCustomizer customizer = saves.menu.customizer;
            // Clicking the hair circle has to show the hair swatch list with its first swatch
            // visible, as the two asserts that follow check.
            Program.Click(customizer.hairCircle.gameObject);
            Assert.True(customizer.hairList.gameObject.activeSelf);
            Assert.True(customizer.hairList.GetChild(0).gameObject.activeInHierarchy);
            foreach (CosmeticType type in new[] { CosmeticType.Hair, CosmeticType.Jackets })
            {
                // Skin 1 of the first hair and jacket cosmetic is marked unlocked in the shared
                // database, so that the second swatch of each list has a skin it can equip.
                DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics[0].skins[1].unlocked = true;
            }
            Program.Click(customizer.hairList.GetChild(0).gameObject);
            // The short runs keep one click apart from the next.
            Program.Run(0.1f);
            Program.Click(customizer.hairList.GetChild(1).gameObject);
            Assert.Equal(1, customizer.clothing.hair.skin);
            Program.Run(0.1f);
            Program.Click(customizer.hairList.GetChild(0).gameObject);
            Assert.Equal(0, customizer.clothing.hair.skin);
            // Going back to hair swatch 0 must leave the eyebrows on skin 0 as well.
            Assert.Equal(0, customizer.clothing.eyebrows.skin);
            Program.Run(0.1f);
            Program.Click(customizer.jacketCircle.gameObject);
            // The jacket circle has to show its list with the second swatch visible before that
            // swatch can be clicked.
            Assert.True(customizer.jacketList.GetChild(1).gameObject.activeInHierarchy);
            Program.Click(customizer.jacketList.GetChild(1).gameObject);
            Assert.Equal(1, customizer.clothing.jacket.skin);
            Program.Run(0.1f);
            Program.Click(customizer.jacketList.GetChild(0).gameObject);
            Assert.Equal(0, customizer.clothing.jacket.skin);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheMainMenuShowsItsVersionAndItsButtonsSoundOnHoverClickAndHiding()
        {
            Program.Start();
            // Running one second past the intro length lets the main menu exist before
            // FindObjectOfType looks for it.
            Program.Run(Scenes.IntroLength + 1f);
            MainMenu menu = Object.FindObjectOfType<MainMenu>();
            // The label must read exactly "beta" followed by SaveManager.version, with no space
            // between them.
            Assert.Equal("beta" + SaveManager.version, menu.transform.Find("Version").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Clearing the played list makes index 0 the first sound this test causes.
            Stem.SoundManager.Played.Clear();
            // EventTrigger entries are invoked directly with null event data, so every hover
            // listener has to cope with a null argument.
            menu.playButton.GetComponent<EventTrigger>().OnPointerEnter(null);
            Program.Click(menu.playButton);
            Assert.Equal("Hover", Stem.SoundManager.Played[0].Name);
            // The id?. check allows null entries in the played list.
            Assert.Contains(Stem.SoundManager.Played, id => id?.Name == "Disable");
            // The click sound has to be the last one recorded, after the hover and disable sounds.
            Assert.Equal("Click", Stem.SoundManager.Played[Stem.SoundManager.Played.Count - 1].Name);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSettingsPanelsSaveApplyCancelScreenshakeAndTheInventorysDraggedPlace()
        {
            KeepStatics(typeof(Settings));
            Island();
            PauseMenu pause = OpenSettings();
            Transform group = pause.settingsGroup.transform;
            // Reads the private settingsChanged flag. If the field is renamed, GetField returns
            // null and the GetValue calls throw.
            System.Reflection.FieldInfo changed = typeof(PauseMenu).GetField("settingsChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Program.Click(group.Find("Cancel").gameObject);
            Assert.False((bool)changed.GetValue(pause));
            // Setting isOn fires the toggle's onValueChanged, which must update
            // Settings.allowScreenshake at once and mark the panel as changed.
            group.Find("Screenshake").GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            Assert.False(Settings.allowScreenshake);
            Assert.True((bool)changed.GetValue(pause));
            InventoryUI.Instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(400f, -50f);
            // The end-of-drag handler is called directly, with null data, after the panel has been
            // moved by hand.
            InventoryUI.Instance.GetComponent<EventTrigger>().OnEndDrag(null);
            Assert.Equal(400f, Settings.inventoryX);

            // Wiping the prefs means that every key checked afterwards can only come from the four
            // Save clicks.
            PlayerPrefs.DeleteAll();
            foreach (string tab in new[] { "Graphics", "Audio", "Accessibility", "Controls" })
            {
                // Button names are "Save " plus the tab, for example "Save Audio".
                Program.Click(group.Find("Save " + tab).gameObject);
            }
            // A default of 1 tells an absent key apart from the saved 0 (off).
            Assert.Equal(0, PlayerPrefs.GetInt("Screenshake", 1));
            // Likewise, the default of 0 tells an absent key apart from the saved Y of -50.
            Assert.Equal(-50f, PlayerPrefs.GetFloat("InventoryY", 0f));
            Assert.True(PlayerPrefs.HasKey("FullScreen") && PlayerPrefs.HasKey("MainVolume") && PlayerPrefs.HasKey("InputIndex"));

            // Flipping the current value makes sure that Apply has a real change to write.
            bool full = !pause.fullscreenToggle.isOn;
            pause.fullscreenToggle.isOn = full;
            Program.Click(group.Find("Apply").gameObject);
            Assert.Equal(full, Settings.fullScreen);
            Assert.Equal(full ? 1 : 0, PlayerPrefs.GetInt("FullScreen"));
            // Toggling back and then cancelling must restore the temporary value to the applied
            // one and clear the flag.
            pause.fullscreenToggle.isOn = !full;
            Program.Click(group.Find("Cancel").gameObject);
            Assert.Equal(full, Settings.tempFullScreen);
            Assert.False((bool)changed.GetValue(pause));
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSettingsButtonRefreshesTheRebindRowsToTheSavedBindings()
        {
            InputActionAsset saved = Scenes.PlayerActions();
            // The first Jump binding of the mouse map is overridden to J, and the override is
            // saved under "Bindings" before the island loads.
            saved.FindAction(GameInputManager.MOUSE_ACTION_MAP + "/Jump").ApplyBindingOverride(0, "<Keyboard>/j");
            PlayerPrefs.SetString("Bindings", saved.SaveBindingOverridesAsJson());
            Island();
            Program.Run(0.1f);
            Assert.Equal("<Keyboard>/j", Program.Action("Jump").bindings[0].effectivePath);
            PauseMenu pause = OpenSettings();
            // The row shows the readable key name "J", not the control path.
            Assert.Equal("J", pause.controlListMouse.transform.Find("Jump").GetComponent<UIRebindActionBehaviour>().bindingNameDisplayText.text);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheGamepadsRightStickMovesTheOneVirtualCursorWhichTheMouseTakesOverOnTheIslandAndInThePauseMenu()
        {
            Island();
            // The real mouse is placed at (400, 300) before the scheme switches.
            UnityEngine.InputSystem.LowLevel.InputState.Change(Cursor_Manager.Instance.realMouse.position, new Vector2(400f, 300f));
            Program.Run(0.1f);
            // A newly added gamepad becomes the current device.
            Player.Instance.playerInput.SwitchCurrentControlScheme(GameInputManager.GAMEPAD_SCHEME, InputSystem.AddDevice<Gamepad>());
            Program.Run(0.1f);
            Assert.True(Cursor_Manager.Instance.virtualCursorImage.gameObject.activeSelf);
            // The virtual cursor image is used, and no GamepadCursor object exists.
            Assert.Null(Object.FindObjectOfType<GamepadCursor>());
            Vector2 start = Cursor_Manager.position;
            // Raising right for 0.1 s and then zero must move the cursor more than 5 px along x.
            Program.Action("VirtualMouse").Raise(Vector2.right);
            Program.Run(0.1f);
            Program.Action("VirtualMouse").Raise(Vector2.zero);
            Vector2 moved = Cursor_Manager.position;
            Assert.True(moved.x > start.x + 5f);

            Program.Press("Pause");
            // Once paused, the UI map's VirtualMouse action drives the same cursor.
            InputAction ui = Player.Instance.playerInput.actions.FindAction("UI/VirtualMouse");
            ui.Raise(Vector2.up);
            Program.Run(0.1f);
            ui.Raise(Vector2.zero);
            moved = Cursor_Manager.position;
            // This compares against the original start, so y must have risen more than 5 px.
            Assert.True(moved.y > start.y + 5f);
            Player.Instance.playerInput.SwitchCurrentControlScheme(GameInputManager.KEYBOARD_SCHEME, Cursor_Manager.Instance.realMouse);
            Program.Run(0.1f);
            // Handing control back to the real mouse must leave the cursor where the gamepad put
            // it.
            Assert.Equal(moved, Cursor_Manager.position);
            Assert.Equal("", errors);
        }

        [Fact]
        public void SelectingTheConsolesFieldKeepsTypingFromTheGameUntilItsCommandIsSentOrAnotherButtonIsClicked()
        {
            Island();
            Program.Press("DebugConsole");
            DebugConsole console = Object.FindObjectOfType<DebugConsole>();
            // Opening the console sets eatInput and disables Jump.
            Assert.True(PlayerInfo.eatInput);
            Assert.False(Program.Action("Jump").enabled);
            Assert.True(console.completionText.gameObject.activeSelf);
            console.inputField.text = "sethunger 40";
            // Submitting a command must release the typing capture.
            console.inputField.onSubmit.Invoke(console.inputField.text);
            Assert.False(PlayerInfo.eatInput);

            Program.Press("DebugConsole");
            console.inputField.text = "sethunger";
            Assert.False(Program.Action("Jump").enabled);
            // Clicking an unrelated button, the hotbar popup's Close, must also release it, which
            // the jump then proves.
            Program.Click(Object.FindObjectOfType<Hotbar>().popupMenu.transform.Find("Close").gameObject);
            float ground = Player.Instance.transform.position.y;
            Program.Press("Jump");
            Program.Run(0.3f);
            // In 0.3 s the jump must lift the player more than 0.5 above the starting height.
            Assert.True(Player.Instance.transform.position.y > ground + 0.5f);
            Program.Press("DebugConsole");
            // A second console press hides the field and leaves Jump enabled.
            Assert.False(console.inputField.gameObject.activeSelf);
            Assert.True(Program.Action("Jump").enabled);
            Assert.Equal("", errors);
        }
    }
}
