/*
 * Checks what a save writes, what entering a scene loads back, how saves on disk are found,
 * migrated and recovered, how object states survive a round trip, what goes into the session log,
 * and how play time is counted. Files are written through SaveManager and read back by starting a
 * new session with SavesKit.Fresh, whose entry into the menu rescans the save folder.
 * SaveManager's static fields are set directly to stage each case, and SavesTest.Dispose resets
 * them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>J11-J16: saving, loading, finding old saves, per-object state, the session log, play time.</summary>
    public class SaveFlowTests : SavesTest
    {
        /// <summary>
        /// For world "W" this gives SaveFolder/Save_W/W_MAIN.len, the same file
        /// SavesKit.Saved("W_MAIN") checks.
        /// </summary>
        private static string MainFile(string world) => Path.Combine(SavesKit.SaveFolder(), "Save_" + world, world + "_MAIN.len");

        /// <summary>
        /// A Global save writes the MAIN and BACKUP files and adds timeSinceLastSave to
        /// TotalPlayTime: 0 + 30 = 30. It then resets timeSinceLastSave to 0 and leaves out the
        /// gate's state, because LEVEL_INFO is not in the mask.
        /// </summary>
        [Fact]
        public void SaveWritesOnlyItsMaskToMainAndBackupAndLockStopsLaterSaves()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            BoolSaveStateObject gate = null;
            SavesKit.Enter("IslandScene", () => gate = new GameObject("Gate").AddComponent<BoolSaveStateObject>());
            gate.state = true;
            SaveManager.timeSinceLastSave = 30;
            SaveManager.playTime = TimeSpan.FromSeconds(90);

            SaveManager.Save(SaveLoadMask.Global);
            Assert.True(File.Exists(MainFile("W")));
            Assert.True(SavesKit.Saved("W_BACKUP"));
            Assert.Equal(30, PlayerPrefs.GetInt("TotalPlayTime"));
            Assert.Equal(0, SaveManager.timeSinceLastSave);
            Assert.Empty(SaveManager.activeLevelData.boolSaveStateObjects);

            // This LEVEL_INFO save records the gate. Going by the test's name and the last assert,
            // it also blocks later saves: the 500 s set next never reaches activeSave, which keeps
            // 90 s.
            SaveManager.Save(SaveLoadMask.LEVEL_INFO, false, false, true);
            Assert.Single(SaveManager.activeLevelData.boolSaveStateObjects);
            SaveManager.playTime = TimeSpan.FromSeconds(500);
            SaveManager.Save(SaveLoadMask.Global);
            Assert.Equal(TimeSpan.FromSeconds(90), SaveManager.activeSave.playTime);
        }

        [Fact]
        public void EnteringTheSceneLoadsTheActiveSave()
        {
            // The save is written before Fresh so that the menu's scan lists it at index 0.
            SavesKit.Write("W", f =>
            {
                f.playTime = TimeSpan.FromHours(2);
                f.workBenchLevel = 3;
            });
            SavesKit.Fresh();
            int loaded = 0;
            EventHandler.LevelLoaded += () => loaded++;
            SaveManager.SetActiveSaveFile(0);
            SaveManager.loadMask = SaveLoadMask.All;
            SavesKit.Enter("IslandScene");
            Assert.Equal(TimeSpan.FromHours(2), SaveManager.playTime);
            Assert.Equal(3, WorkbenchController.level);
            // The load must raise LevelLoaded exactly once per scene entry.
            Assert.Equal(1, loaded);
        }

        [Fact]
        public void OldSavesAreMigratedUpgradedAndABadMainFallsBackToBackup()
        {
            SavesKit.Write("Old", f =>
            {
                f.version = "1.0";
                f.time = new TimeData(2, 3, 4, 10f);
            });
            // Moves Old into the legacy layout, DataPath/Save01/Save01.len, with version "1.0".
            Directory.Move(Path.Combine(SavesKit.SaveFolder(), "Save_Old"), Path.Combine(DataPath, "Save01"));
            File.Move(Path.Combine(DataPath, "Save01", "Old_MAIN.len"), Path.Combine(DataPath, "Save01", "Save01.len"));
            // Ancient, at version "0.1", must not appear in the scan, which lists only Old and
            // Torn.
            SavesKit.Write("Ancient", f => f.version = "0.1");
            SavesKit.Write("Torn");
            // Torn's good file is copied to BACKUP before its main file is overwritten with
            // "torn", so the scan can only read it from the backup.
            File.Copy(MainFile("Torn"), Path.Combine(SavesKit.SaveFolder(), "Save_Torn", "Torn_BACKUP.len"));
            File.WriteAllText(MainFile("Torn"), "torn");

            SavesKit.Fresh();
            Assert.Equal(new[] { "Old", "Torn" }, SaveManager.saveFiles.Select(f => f.worldName).OrderBy(n => n));
            SaveFile old = SaveManager.saveFiles.Find(f => f.worldName == "Old");
            // Written as TimeData(2, 3, 4, 10f), the upgraded time prints Y:1, M:2, D:3, each of
            // the first three values one lower.
            Assert.Equal("[Y:1, M:2, D:3, H:10.00]", old.time.ToString());
            Assert.False(Directory.Exists(Path.Combine(DataPath, "Save01")));
            Assert.True(File.Exists(MainFile("Old")));
        }

        [Fact]
        public void ObjectStatesAndSignTextComeBackFromTheFile()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            BoolSaveStateObject gate = null;
            InterSceneSaveObject bridge = null;
            Signpost sign = null;
            // Build runs in both sessions, so the restored state lands on new objects with the
            // same position and key.
            void Build()
            {
                gate = new GameObject("Gate").AddComponent<BoolSaveStateObject>();
                gate.transform.position = new Vector3(1f, 2f, 3f);
                bridge = new GameObject("Bridge").AddComponent<InterSceneSaveObject>();
                bridge.key = "bridge";
                sign = SavesKit.Wired<Signpost>(p => p.textMesh = new[] { new GameObject("Text").AddComponent<TMPro.TextMeshPro>() });
            }
            SavesKit.Enter("IslandScene", Build);
            gate.SetState(true);
            bridge.SetState(true);
            sign.inputField.text = "Hi";
            sign.SetText();
            SaveManager.Save(SaveLoadMask.Global | SaveLoadMask.LEVEL_INFO);

            SavesKit.Fresh();
            SaveManager.SetActiveSaveFile(0);
            // Only LEVEL_INFO is loaded, so the check covers level state alone.
            SaveManager.loadMask = SaveLoadMask.LEVEL_INFO;
            SavesKit.Enter("IslandScene", Build);
            int delayed = 0;
            // The listener is added after the scene has loaded, so the single delayed activation
            // must come during the 0.6 s run that follows.
            gate.OnDelayActive.AddListener(() => delayed++);
            Engine.Run(0.6f);
            Assert.True(gate.state);
            Assert.Equal(1, delayed);
            Assert.True(bridge.state);
            Assert.Equal("Hi", sign.textMesh[0].text);
        }

        [Fact]
        public void SessionLogRecordsSceneEntryAndSaveSteps()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Enter("IslandScene");
            SaveManager.Save(SaveLoadMask.Global);
            // The log is read from ErrorLogger.FILENAME under DataPath, the session log that scene
            // entry and save both write to.
            string log = File.ReadAllText(Path.Combine(DataPath, ErrorLogger.FILENAME));
            Assert.Contains("Player entered scene 'IslandScene'", log);
            Assert.Contains("- Writing BACKUP to File", log);
        }

        [Fact]
        public void PlayTimeTicksWithScaledTimeAndGoesIntoTheSave()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SaveManager.playTime = TimeSpan.Zero;
            SaveManager.timeSinceLastSave = 0;
            SavesKit.Enter("IslandScene", () => SavesKit.Sky(13f));
            // 3 s run at normal time scale and 2 s at time scale 0, so only 3 s count toward play
            // time.
            Engine.Run(3f);
            Time.timeScale = 0f;
            Engine.Run(2f);
            Assert.Equal(TimeSpan.FromSeconds(3), SaveManager.playTime);
            SaveManager.Save(SaveLoadMask.Global);
            Assert.Equal(3, PlayerPrefs.GetInt("TotalPlayTime"));
            Assert.Equal(TimeSpan.FromSeconds(3), SaveManager.activeSave.playTime);
            // The hour is compared with the dome's current value rather than the 13 it started at,
            // since the 30-minute day can move the clock during the run.
            Assert.Equal(GameManager.Instance.skyDome.Cycle.Hour, SaveManager.globalData.timeHour);
        }
    }
}
