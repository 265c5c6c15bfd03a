/*
 * Exercises the main menu's save-slot list, built by SavesKit.Slots inside the menu scene.
 * OpenMenu enters the menu scene twice: the first load rescans saves, the second runs the builder
 * that stores the slot list in ui. One test creates, names and plays a new save; the other shows,
 * opens and deletes a save found on disk.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>J3: the save-slot list of the main menu.</summary>
    public class SaveSlotTests : SavesTest
    {
        private SaveFileUIManager ui;

        /// <summary>
        /// Rehook restores the scene hooks before the first load. The builder is set only after
        /// that load, so only the second entry builds the list.
        /// </summary>
        private void OpenMenu()
        {
            SavesKit.Rehook();
            SceneManager.LoadScene(1);
            Engine.Step(0.1f);
            Engine.SceneBuilder = s =>
            {
                if (s.buildIndex == 1)
                {
                    ui = SavesKit.Slots();
                }
            };
            SceneManager.LoadScene(1);
            Engine.Step(0.1f);
        }

        [Fact]
        public void NewNameIsValidatedThenCreatedAndPlayed()
        {
            OpenMenu();
            SaveSlot slot = ui.slots[0];
            Assert.True(slot.gameObject.activeSelf);
            Assert.False(ui.slots[1].gameObject.activeSelf);

            // "#" is rejected, while "_", space and "-" pass.
            slot.input.text = "Isle #1";
            slot.ValidateName();
            Assert.Equal("Invalid Character(s)", slot.nameWarning.text);
            Assert.False(slot.createButton.interactable);
            slot.input.text = "Isle_1 -b";
            slot.ValidateName();
            Assert.True(slot.createButton.interactable);

            slot.CreateNewSave();
            Assert.Equal("Isle_1 -b", slot.saveName.text);
            Assert.Contains("Day 1, Month 1, Year 1", slot.saveInfo.text);
            ui.slots[1].input.text = "Isle_1 -b";
            ui.slots[1].ValidateName();
            // A second slot may not reuse a name that is already taken.
            Assert.Equal("Name Taken", ui.slots[1].nameWarning.text);

            slot.PlaySave();
            Engine.Run(1f);
            Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
            Assert.Equal("IslandScene", LoadingScreen.targetLevelName);
        }

        [Fact]
        public void FoundSaveIsShownDeletedAndItsFolderOpened()
        {
            // Scene 3 picks banner 0. TimeData(1, 2, 3, 13f) shows as Day 4, Month 3, Year 2: each
            // value one higher, in reverse order.
            SaveFile old = new SaveFile(0, "1.1", "Old") { scene = 3, time = new TimeData(1, 2, 3, 13f) };
            old.playerData.resources["Gold Coins"] = 42;
            SaveManager.WriteSaveToFile(old, "Old_MAIN");
            OpenMenu();
            SaveSlot slot = ui.slots[0];
            Assert.Equal("Old", slot.saveName.text);
            Assert.Contains("Day 4, Month 3, Year 2", slot.saveInfo.text);
            Assert.Equal("42", slot.coins.text);
            Assert.Same(ui.levelSpriteBanners[0], slot.levelBanner.sprite);

            ui.OpenFilesLocation();
            // Opening the folder is seen only as the OpenURL line in the engine log, pointing at
            // the save folder.
            Assert.Contains("Log: OpenURL: file:///" + SavesKit.SaveFolder(), Engine.Log);
            slot.DeleteSave();
            Assert.Empty(SaveManager.saveFiles);
            Assert.False(Directory.Exists(Path.Combine(SavesKit.SaveFolder(), "Save_Old")));
            // Deleting removes the entry from saveFiles and the Save_Old folder from disk, and
            // shows the slot as empty.
            Assert.True(slot.emptySlot.activeSelf);
        }
    }
}
