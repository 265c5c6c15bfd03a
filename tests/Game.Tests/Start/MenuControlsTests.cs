/*
 * Each test opens a menu, through Start for the save list and main menu or through Play for the
 * pause menu and in-game labels, and presses its buttons with Program.Click on objects found by
 * name. Effects outside the game are read from the engine's log and quit flag: opened links show
 * as OpenURL log lines, and Quit sets QuitRequested. The SavesJobs import supplies SavesKit for
 * the save folder path.
 */
using Game.Tests.SavesJobs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The menus' buttons and fields reached through their controls, and the name labels that face the camera.</summary>
    public class MenuControlsTests : IslandTest
    {
        [Fact]
        public void TheSaveListsFolderAndBackButtonsThenTheMainMenusSocialAndQuitButtons()
        {
            SaveFileUIManager saves = Start();
            MainMenu menu = saves.menu;
            // Open Folder logs an OpenURL for a file URL to the save folder.
            Program.Click(saves.slotParent.Find("Open Folder").gameObject);
            Assert.Contains("Log: OpenURL: file:///" + SavesKit.SaveFolder(), Engine.Log);
            Program.Click(saves.slotParent.Find("Back").gameObject);
            // 3.5 s for the return to the main menu, after which the slot group is hidden and Play
            // is shown.
            Program.Run(3.5f);
            Assert.False(menu.saveSlotGroup.activeSelf);
            Assert.True(menu.playButton.activeSelf);

            // Social buttons are named Social 0 to Social 3; each click logs one https OpenURL,
            // four in all.
            for (int i = 0; i < 4; i++)
            {
                Program.Click(menu.socialButtons.transform.Find("Social " + i).gameObject);
            }
            Assert.Equal(4, Engine.Log.FindAll(l => l.StartsWith("Log: OpenURL: https://")).Count);
            // Quit is checked false first, so the flag can only come from the click.
            Assert.False(Engine.QuitRequested);
            Program.Click(menu.transform.Find("Quit").gameObject);
            Assert.True(Engine.QuitRequested);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TypingAWorldsNameChecksItAndTheCustomizersButtonsChangeTheLook()
        {
            SaveFileUIManager saves = Start();
            SaveSlot slot = saves.slots[0];
            // A name with # draws a warning and disables the create button; plain Isle enables it.
            slot.input.text = "Isle #1";
            Assert.Equal("Invalid Character(s)", slot.nameWarning.text);
            Assert.False(slot.createButton.interactable);
            slot.input.text = "Isle";
            Assert.True(slot.createButton.interactable);
            Program.Click(slot.createButton.gameObject);
            Program.Run(3f);

            Transform group = saves.menu.customizerGroup.transform;
            PlayerClothing clothing = saves.menu.customizer.clothing;
            // Seven clicks in this order, Reset last; the asserted values are the state after all
            // of them.
            foreach (string button in new[] { "Race 1", "Gender 1", "Hair -1", "Jacket +1", "Shirt -1", "Pants +1", "Reset" })
            {
                Program.Click(group.Find(button).gameObject);
            }
            Assert.Equal(1, clothing.body.skin);
            Assert.Equal(1, clothing.head.style);
            Assert.Equal(0, clothing.hair.style);
            Assert.Equal(1, clothing.jacket.style);
            Assert.Equal(1, clothing.shirt.style);
            Assert.Equal(1, clothing.pants.style);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ThePauseMenusBugReportAndItsButtonsThatLeaveWithoutSaving()
        {
            Play();
            PauseMenu pause = PauseMenu.Instance;
            Program.Press("Pause");
            Program.Click(pause.pauseGroup.transform.Find("Bug Report").gameObject);
            Assert.Contains(Engine.Log, l => l.StartsWith("Log: OpenURL: https://bugreports."));
            // The test goes on after Quit sets the flag, so Main Menu in the same group can be
            // clicked next.
            Program.Click(pause.saveCancelGroup.transform.Find("Quit").gameObject);
            Assert.True(Engine.QuitRequested);

            Program.Click(pause.saveCancelGroup.transform.Find("Main Menu").gameObject);
            Program.Run(5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // No save line from the pause menu may appear in the log, which shows it left without
            // saving.
            Assert.DoesNotContain(Engine.Log, l => l.Contains("Saving from PauseMenu"));
            Assert.Equal("", errors);
        }

        [Fact]
        public void NameLabelsFaceTheMainCameraAndThePauseMenusScreenshotButtonEntersScreenshotMode()
        {
            Play();
            Transform label = new GameObject("Label").AddComponent<UIBillboardBehaviour>().transform;
            Program.Run(0.1f);
            // Within 0.1 s the label turns to share the camera's forward direction, to under 0.1
            // degrees.
            Assert.True(Vector3.Angle(Camera.main.transform.forward, label.forward) < 0.1f);

            Program.Press("Pause");
            Program.Click(PauseMenu.Instance.pauseGroup.transform.Find("Screenshot").gameObject);
            // The screenshot button enters screenshot mode and closes the pause menu.
            Assert.True(ScreenshotMode.Instance.screenshotModeActive);
            Assert.False(PauseMenu.Instance.pauseMenuActive);
            Assert.Equal("", errors);
        }
    }
}
