/*
 * Checks that quest progress and the quest board survive a save and a restart. The first world
 * activates a two-step standalone quest, puts an immediate sequenced quest on the board, adds one
 * gold, and then saves only the quest data. After Restart, the test reads the save file back with
 * BinaryFormatter into the current slot. It also hooks sceneLoaded so the quest data is loaded
 * while the second world's scene comes up, before the same quests are set up again. Finally it
 * checks the log texts, the active count, the board slot and its note.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using Xunit;
using static Quest_Task;
using static Quest_Template;

namespace Game.Tests.ClockJobs
{
    /// <summary>J29: quest progress and the board go into the save file and come back on load.</summary>
    public class QuestSaveTests : ClockTest
    {
        [Fact]
        public void SavedQuestProgressAndBoardComeBackAfterARestart()
        {
            QuestWorld w = QuestWorld.Load(12f, q => Quests(q, q.Manager));
            Quest_Template firewood = w.Manager.m_StandaloneQuests[0];
            EventHandler.OnActivateQuest(firewood, 0);
            w.Manager.m_SequencedQuests[0].InstantlyAddToBoard();
            int slot = w.Manager.m_SequencedQuests[0].m_BoardSlot;
            // QuestWorld starts the pouch at 2 gold, so this brings it to 3, matching the gather
            // task's m_ResAmount and the expected text "3/3 GoldCoins".
            w.Pouch.AddResource(w.Gold, 1, false);
            SaveManager.CreateNewSave(0, "Isle");
            SaveManager.Save(SaveLoadMask.Quests, true, false, false, "test");

            Restart();
            // The save can land anywhere under DataPath, so the whole tree is searched and the
            // first match is used.
            string file = Directory.GetFiles(DataPath, "Isle_MAIN.len", SearchOption.AllDirectories)[0];
            using (FileStream read = File.OpenRead(file))
            {
                SaveManager.saveFiles[SaveManager.currentFileIndex] = (SaveFile)new BinaryFormatter().Deserialize(read);
            }
            System.Action<Scene, LoadSceneMode> load = (s, m) => SaveManager.LoadSaveFile(SaveManager.currentFileIndex, SaveLoadMask.Quests);
            SceneManager.sceneLoaded += load;
            w = QuestWorld.Load(12f, q => Quests(q, q.Manager));
            // The handler is removed right after the load so it cannot fire on any later scene
            // load.
            SceneManager.sceneLoaded -= load;

            // This is fetched again because the second Load ran Quests anew, so the earlier
            // reference points at the first world's template.
            firewood = w.Manager.m_StandaloneQuests[0];
            Quest_Log_Container log = firewood.m_LogContainer.GetComponent<Quest_Log_Container>();
            Assert.Equal(QuestState.Active, firewood.m_QuestState);
            Assert.Equal(("3/3 GoldCoins", "Report to Mara"), (log.task1Txt.text, log.task2Txt.text));
            Assert.Equal("1 active quests", w.Log.logSizeTxt.text);
            Assert.Same(w.Manager.m_SequencedQuests[0], w.Manager.m_BoardQuests[slot]);
            Assert.True(w.Notes[slot].gameObject.activeSelf);
        }

        private static void Quests(QuestWorld q, Quest_Manager manager)
        {
            Quest_Task gather = new Quest_Task { m_TypeOfTask = TypeOfTask.GatherResource, m_Resource = q.Gold, m_ResAmount = 3, m_StoreRes = true, m_TaskTitle = "[Have]/[Need] [Resource]" };
            Quest_Task report = new Quest_Task { m_TypeOfTask = TypeOfTask.TalkTo, m_NPC = q.Agent.gameObject, m_TaskTitle = "Report to Mara" };
            manager.m_StandaloneQuests.Add(q.Quest("Firewood", new[] { gather, report }));
            Quest_Template shells = q.Quest("Shells", new[] { new Quest_Task { m_TypeOfTask = TypeOfTask.TalkTo, m_NPC = q.Agent.gameObject } });
            shells.m_QuestType = QuestType.Sequenced;
            shells.m_Immediate = true;
            manager.m_SequencedQuests.Add(shells);
        }
    }
}
