/*
 * Checks that weapon, construct and cosmetic unlocks and shown tutorial prompts survive a save to
 * disk and a reload, and that a new-game load clears them. Databases loads scene 3 and fills each
 * database with exactly one entry, all locked at the start. The test unlocks them, writes a save
 * file, resets the assets, and reads the files back in. It then loads the save with the Databases
 * mask, and finally runs a NEW_GAME_LOAD. The static save list and the active index are cleared at
 * the end so later tests don't see this save.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Unlocks and shown tutorial prompts kept across save and load (J8); the prompts themselves (J7) are HudPartsTests' on the island.</summary>
    public class DatabaseTests : MinigameTest
    {
        private DataBase_Manager db;
        private ItemProfile sword;
        private StyleLibrary wall;
        private Cosmetic hat;

        /// <summary>The island scene's database holder: one weapon, one wall, one locked hat, the host's tutorial prompts.</summary>
        private void Databases()
        {
            SceneManager.LoadScene(3);
            Engine.Step(0.02f);
            sword = ScriptableObject.CreateInstance<ItemProfile>();
            sword.name = "Sword";
            wall = ScriptableObject.CreateInstance<StyleLibrary>();
            wall.name = "Wall";
            hat = ScriptableObject.CreateInstance<Cosmetic>();
            // The hat starts locked and not default, so unlocking it is a visible change.
            hat.defaultStyle = hat.unlocked = false;
            hat.skins = new[] { new CosmeticSkin() };
            db = MakeDatabases();
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            db.weaponDB.weapons = new ItemEntry { { sword, new WeaponDBInfo(false, false) } };
            db.constructDB = ScriptableObject.CreateInstance<ConstructDatabase>();
            db.constructDB.constructs.Add(wall, false);
            db.cosmeticsDB = ScriptableObject.CreateInstance<CosmeticDatabase>();
            db.cosmeticsDB.cosmetics[CosmeticType.Head].cosmetics = new[] { hat };
            // The inventory scene provides the notification parent that the unlock message is read
            // from.
            Engine.Build(() => Scenes.Inventory(null));
        }

        [Fact]
        public void UnlocksSurviveASaveAndLoadAndANewGameResetsThem()
        {
            Databases();
            DataBase_Manager.UnlockWeapon(sword);
            EventHandler.OnUnlockConstruct("Wall");
            DataBase_Manager.UnlockCosmetic(CosmeticType.Head, 0);
            db.tutorialDB.prompts["Fishing"] = true;
            // Unlocking cosmetic 0 of the head type unlocks the hat asset itself.
            Assert.True(hat.unlocked && db.cosmeticsDB.CosmeticIsUnlocked(CosmeticType.Head, 0));
            Assert.Equal("Cosmetic Unlocked!", InventoryUI.Instance.notificationParent.GetComponentInChildren<NotificationController>().textFull.text);

            SaveManager.CreateNewSave(0, "Unlocks");
            SaveManager.Save(SaveLoadMask.Databases, writeToFile: true);
            // A new session: the assets hold their defaults and the saves are read from disk.
            db.weaponDB.SetToStartingValues();
            db.constructDB.SetToStartingValues();
            db.cosmeticsDB.SetToStartingValues();
            db.tutorialDB.Reset();
            // The save manager's private static LoadAllFiles is called by reflection; the next
            // assert shows that reading the files alone unlocks nothing.
            typeof(SaveManager).GetMethod("LoadAllFiles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Assert.False(db.weaponDB.weapons[sword].unlocked || db.constructDB.constructs[wall] || hat.unlocked);

            SaveManager.loadMask = SaveLoadMask.All;
            // The save is found again by its world name among the files read from disk.
            SaveManager.SetActiveSaveFile(SaveManager.saveFiles.FindIndex(f => f.worldName == "Unlocks"));
            SaveManager.LoadSaveFile(SaveManager.currentFileIndex, SaveLoadMask.Databases);
            // Only loading the save with the Databases mask brings back each unlock, the hat's
            // skin and the shown prompt.
            Assert.True(db.weaponDB.weapons[sword].unlocked);
            Assert.True(db.constructDB.constructs[wall]);
            Assert.True(hat.unlocked && hat.skins[0].unlocked);
            Assert.True(db.tutorialDB.prompts["Fishing"]);

            // With NEW_GAME_LOAD as the mask, the database load resets every unlock and the
            // prompt.
            SaveManager.loadMask = SaveLoadMask.NEW_GAME_LOAD;
            EventHandler.OnLoadDataBase();
            Assert.False(db.weaponDB.weapons[sword].unlocked || db.constructDB.constructs[wall] || hat.unlocked || db.tutorialDB.prompts["Fishing"]);
            SaveManager.saveFiles.Clear();
            SaveManager.SetActiveSaveFile(-1);
        }
    }
}
