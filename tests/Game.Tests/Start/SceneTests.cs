/*
 * Plays the host's scenes from the start screen onward, as a player would: choosing and deleting
 * save slots, walking, jumping, pausing, leaving to the menu, the clothing shop, the input scheme
 * setting and the gamepad hotbar. The tests go through Program's Start, Play and ToMenu, so each
 * scene loads and switches the way the menus do it. They then check the save data and singletons
 * that carry across the switches.
 */
using Game.Tests.SavesJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>What every scene of the host holds, driven as a player would from the start.</summary>
    public class SceneTests : IslandTest
    {
        /// <summary>Drops a wood pickup at the player's feet and runs until it is picked up.</summary>
        private static void PickUpWood()
        {
            Object.Instantiate(Resources.Load<GameObject>("Pickups/WoodPickup"), Player.Instance.transform.position, Quaternion.identity);
            // Two seconds let the pickup at the player's feet be collected.
            Program.Run(2f);
        }

        [Fact]
        public void ANewWorldAfterTheMenuStartsFreshAndTheSlotsActOnTheWorldTheyShow()
        {
            Assert.True(Program.Play(Start(), "Alpha"));
            PickUpWood();
            Assert.Equal(10, Wood);
            Assert.True(Program.Play(Program.ToMenu(), "Beta"));
            // A new world named Beta must start with no wood.
            Assert.Equal(0, Wood);
            Program.Run(1f);
            Assert.True(Program.Play(Program.ToMenu(), "Alpha"));
            Assert.Equal("Alpha", SaveManager.activeSave.worldName);
            // Going back to Alpha must restore its 10 wood.
            Assert.Equal(10, Wood);
            // After the reload, the player must point at the current resource manager.
            Assert.Same(Player_ResourceManager.Instance, Player.Instance.playerRecources);
            PickUpWood();

            SaveFileUIManager saves = Program.ToMenu();
            // On returning to the menu, Alpha's save must hold 10 + 10 = 20 wood.
            Assert.Equal(20, SaveManager.saveFiles.Find(f => f.worldName == "Alpha").playerData.resources["Wood"]);
            // The ?. skips empty slots, which have no file.
            Program.Click(saves.slots.Find(s => s.file?.worldName == "Beta").deleteButton.gameObject);
            // Only Alpha may remain.
            Assert.Equal(new[] { "Alpha" }, SaveManager.saveFiles.ConvertAll(f => f.worldName));
            Assert.Equal("", errors);
        }
    
        [Fact]
        public void ThePlayerWalksJumpsAndPausesThroughItsActionsAndTheWayToTheMenuPrintsNoException()
        {
            Assert.True(Program.Play(Start(), "Alpha"));
            Vector3 start = Player.Instance.transform.position;
            Program.Walk(1f);
            // One second of walking must cover more than 3 m.
            Assert.True(Vector3.Distance(start, Player.Instance.transform.position) > 3f);
            Program.Press("Jump");
            Program.Run(0.3f);
            Assert.True(Player.Instance.transform.position.y > 1f);
            Program.Run(2f);

            Program.Press("Pause");
            Assert.True(PauseMenu.Instance.pauseMenuActive);
            // Pausing must stop time.
            Assert.Equal(0f, Time.timeScale);
            UnityEngine.InputSystem.InputAction escape = Player.Instance.playerInput.actions.FindAction("UI/Escape");
            // A press and a release of UI/Escape must close the pause menu.
            escape.Raise(1f);
            escape.Raise(0f);
            Assert.False(PauseMenu.Instance.pauseMenuActive);
            Program.Press("Pause");
            Program.Click(PauseMenu.Instance.SaveToMenuButton);
            // Steps frames of 1/30 s until build index 1 is active, for at most 300 frames (10 s).
            for (int i = 0; i < 300 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 1; i++)
            {
                Engine.Step(1f / 30f);
            }
            Program.Run(1f);
            Assert.Equal("", errors);
        }
    
        [Fact]
        public void TheClothingShopOfALevelDressesTheIslandsPlayer()
        {
            Island();
            CharacterCustomizer shop = null;
            // The shop is built inside Engine.Build and wired through Scenes.Wire.
            Engine.Build(() => shop = Scenes.Wire(new GameObject("Clothing Shop").AddComponent<CharacterCustomizer>()));
            // The shop must dress the same clothing object the player uses.
            Assert.Same(Player.Instance.clothing, shop.clothing);
        }
    
        [Fact]
        public void ChoosingWasdInTheSettingsSwitchesTheControlsAndTheLevelMusicAndSkyPlayOn()
        {
            KeepStatics(typeof(Settings));
            Island();
            PauseMenu pause = PauseMenu.Instance;
            Program.Press("Pause");
            pause.SettingsOpen();
            // Dropdown entry 1 is expected to select the WASD map once both panels are closed.
            pause.inputDropdown.value = 1;
            Program.Click(pause.settingsCloseButton.gameObject);
            Program.Click(pause.pauseCloseButton.gameObject);
            Assert.Equal(GameInputManager.WASD_ACTION_MAP, Player.Instance.playerInput.currentActionMap.name);

            Transform clouds = Object.FindObjectOfType<TOD_Components>().BillboardTransform;
            // After 12 s the level's music must be playing and the clouds must have turned.
            Program.Run(12f);
            Assert.Equal("Level Track", GarneZo.Audio.MusicPlayer.Current.Player.PrimarySource.track.name);
            Assert.NotEqual(Quaternion.identity, clouds.localRotation);
            Assert.Equal("", errors);
        }
    
        [Fact]
        public void AGamepadShowsTheHotbarSelectorOnTheFirstSlotAndTheVirtualCursorsIconOverIt()
        {
            Island();
            Player.Instance.playerInput.SwitchCurrentControlScheme(GameInputManager.GAMEPAD_SCHEME, UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Gamepad>());
            Assert.True(Hotbar.instance.selector.gameObject.activeSelf);
            // The selector must sit exactly on the first slot's border.
            Assert.True(Hotbar.instance.itemSlots[0].boarder.rectTransform.position == Hotbar.instance.selector.rectTransform.position);
            Hotbar.instance.itemSlots[0].OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            // Hovering the first slot must show the first virtual cursor sprite.
            Assert.Same(Cursor_Manager.Instance.virtualCursorSprites[0], Cursor_Manager.Instance.virtualCursorImage.sprite);
            Assert.NotNull(Cursor_Manager.Instance.virtualCursorImage.sprite);
            Program.Run(1f);
            Assert.Equal("", errors);
        }
    }
}
