/*
 * Drives the quest system end to end in a world from QuestWorld.Load. Each test builds its tasks
 * and templates in the load callback, where the world's agent, gold resource and database are at
 * hand. It then fires game events (activation, resource gain, interaction, weapon unlock, talking)
 * and reads the quest's state and step, its log container texts, the HUD notices and the pouch. In
 * every test the pouch starts with 2 gold, and the gathered and rewarded amounts below are traced
 * from that.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Quest_Task;
using static Quest_Template;
using static Quest_Reward;
using static Quest_Requirement;

namespace Game.Tests.ClockJobs
{
    /// <summary>J26-J27: the quest board, quest progress by task type, the log, notices and rewards.</summary>
    public class QuestTests : ClockTest
    {
        [Fact]
        public void ANewDayPinsAQuestWhoseDateHasComeAndAcceptingItOpensItsLog()
        {
            // Assigned inside the load callback, so it is only set once QuestWorld.Load has run
            // the setup.
            Quest_Template fetch = null;
            // 23.99 puts the clock just before midnight. The one-second run below, in 0.1 s steps,
            // is expected to cross into the next day, and the new day is what pins the quest to
            // the board.
            QuestWorld w = QuestWorld.Load(23.99f, q =>
            {
                fetch = q.Quest("Fetch water", new[] { new Quest_Task { m_TypeOfTask = TypeOfTask.TalkTo, m_NPC = q.Agent.gameObject, m_TaskTitle = "Talk to Mara" } });
                // A Time requirement on the template. The test expects it to be met on the loaded
                // date, so the quest can be pinned when the day turns.
                fetch.m_QuestRequirements.Add(new Quest_Requirement { m_Type = RequirementType.Time, m_Year = 0, m_Month = 6 });
                q.Manager.m_StandaloneQuests.Add(fetch);
            });
            Engine.Run(1f, 0.1f);

            // The board picks the slot, so the note is looked up by the slot written back into the
            // template rather than by a fixed index.
            Quest_Note note = w.Notes[fetch.m_BoardSlot];
            Assert.Same(fetch, w.Manager.m_BoardQuests[fetch.m_BoardSlot]);
            Assert.Equal(("Mara", "Fetch water", true), (note.m_NPCName.text, note.m_QuestDescription.text, note.gameObject.activeSelf));

            // AcceptQuest takes no argument and acts on the note opened just before, so these two
            // calls must stay in this order.
            w.Board.OpenNote(note);
            w.Board.AcceptQuest();

            Assert.Equal(QuestState.Active, fetch.m_QuestState);
            Assert.False(note.gameObject.activeSelf);
            // The log entry is reached through the template's m_LogContainer, which the test
            // expects accepting to fill.
            Quest_Log_Container log = fetch.m_LogContainer.GetComponent<Quest_Log_Container>();
            Assert.Equal(("Fetch water", "Mara", "Talk to Mara"), (log.questTitle.text, log.npcName.text, log.task1Txt.text));
            // The count text keeps its plural form even for one quest.
            Assert.Equal("1 active quests", w.Log.logSizeTxt.text);
            Assert.Contains("New Quest Unlocked", w.Notices);
        }

        [Fact]
        public void GatherAndInteractTasksAdvanceTheStepAndTalkingCompletesTheQuestWithItsReward()
        {
            GameObject lever = new GameObject("Lever");
            // The title placeholders are filled from the pouch: with 2 gold held and 5 needed, the
            // log reads "2/5 GoldCoins". m_StoreRes makes finishing the task take the gold out of
            // the pouch.
            Quest_Task gather = new Quest_Task { m_TypeOfTask = TypeOfTask.GatherResource, m_ResAmount = 5, m_StoreRes = true, m_TaskTitle = "[Have]/[Need] [Resource]" };
            Quest_Task pull = new Quest_Task { m_TypeOfTask = TypeOfTask.Interact, m_Interactable = lever, m_TaskTitle = "Pull the lever" };
            // The talk task sits in a second step, so it only counts once both tasks of the first
            // step are done.
            Quest_Task talk = new Quest_Task { m_TypeOfTask = TypeOfTask.TalkTo, m_TaskTitle = "Report back" };
            Quest_Template quest = null;
            QuestWorld w = QuestWorld.Load(12f, q =>
            {
                gather.m_Resource = q.Gold;
                talk.m_NPC = q.Agent.gameObject;
                talk.m_TaskRewards.Add(new Quest_Reward { m_TypeOfReward = TypeOfReward.Resource, m_RewardResource = q.Gold, m_RewardResAmount = 3 });
                quest = q.Quest("Open the gate", new[] { gather, pull }, new[] { talk });
            });
            // Wraps the world's agent as the quest NPC whose marker and talk completion the test
            // checks.
            Quest_NPC mara = QuestObjects.QuestNpc(w.Agent);
            // The handle is a different object from the task's lever; the test expects interacting
            // with it to count for the pull task.
            InteractableObject handle = QuestObjects.Interactable("Lever_2");

            EventHandler.OnActivateQuest(quest, 0);
            Quest_Log_Container log = quest.m_LogContainer.GetComponent<Quest_Log_Container>();
            Assert.Equal(("2/5 GoldCoins", "Pull the lever"), (log.task1Txt.text, log.task2Txt.text));

            // 2 held + 4 added = 6, which reaches the 5 needed. The 5 are stored, leaving 1 in the
            // pouch.
            w.Pouch.AddResource(w.Gold, 4, false);
            Assert.Equal(("5/5 GoldCoins", 1), (log.task1Txt.text, w.Pouch.GetResourceAmount(w.Gold)));
            Assert.Contains("5 GoldCoins stored", w.Notices);

            InteractionManager.manuallySetInteractable = handle;
            InteractionManager.StartInteraction();
            // With both first-step tasks done, the quest moves to step 1. The NPC's marker shows
            // because the talk task in that step needs her.
            Assert.Equal((1, true), (quest.m_CurrentStep, w.Notices.Contains("Quest Updated")));
            Assert.True(mara.GetComponent<NPCUI>().questMarker.activeSelf);

            // Talking completes the last step: the 3 gold reward gives 1 + 3 = 4, and the log
            // count drops to 0.
            mara.CompleteTalkToTask();

            Assert.Equal(QuestState.Completed, quest.m_QuestState);
            Assert.Equal((4, "0 active quests"), (w.Pouch.GetResourceAmount(w.Gold), w.Log.logSizeTxt.text));
            Assert.Contains("Quest Completed!", w.Notices);
            Assert.False(mara.GetComponent<NPCUI>().questMarker.activeSelf);
        }

        [Fact]
        public void AFinishedInteractOrWeaponTaskPaysItsRewardOnceWhileItsStepWaits()
        {
            GameObject lever = new GameObject("Lever");
            ItemProfile sword = ScriptableObject.CreateInstance<ItemProfile>();
            Quest_Task pull = new Quest_Task { m_TypeOfTask = TypeOfTask.Interact, m_Interactable = lever, m_TaskTitle = "Pull the lever" };
            Quest_Task wield = new Quest_Task { m_TypeOfTask = TypeOfTask.GatherWeapon, m_Weapon = sword };
            Quest_Template gate = null, armoury = null;
            QuestWorld w = QuestWorld.Load(12f, q =>
            {
                // The sword goes into the weapon database so that UnlockWeapon has an entry for
                // it.
                q.Db.weaponDB.weapons.Add(sword, new WeaponDBInfo(false, false));
                pull.m_TaskRewards.Add(new Quest_Reward { m_TypeOfReward = TypeOfReward.Resource, m_RewardResource = q.Gold, m_RewardResAmount = 3 });
                wield.m_TaskRewards.Add(new Quest_Reward { m_TypeOfReward = TypeOfReward.Resource, m_RewardResource = q.Gold, m_RewardResAmount = 10 });
                // A local function, so each quest gets its own 50-gold task. That task holds step
                // 0 open in both quests, since the pouch never gets near 50.
                Quest_Task Hoard() => new Quest_Task { m_TypeOfTask = TypeOfTask.GatherResource, m_Resource = q.Gold, m_ResAmount = 50, m_TaskTitle = "Hoard gold" };
                gate = q.Quest("Open the gate", new[] { pull, Hoard() });
                armoury = q.Quest("Arm yourself", new[] { wield, Hoard() });
            });
            InteractableObject handle = QuestObjects.Interactable("Lever_2");
            EventHandler.OnActivateQuest(gate, 0);
            EventHandler.OnActivateQuest(armoury, 0);

            // The interaction is started twice with an end between, and the weapon is unlocked
            // twice, to show a finished task pays its reward only once.
            InteractionManager.manuallySetInteractable = handle;
            InteractionManager.StartInteraction();
            handle.EndInteraction();
            InteractionManager.StartInteraction();
            DataBase_Manager.UnlockWeapon(sword);
            DataBase_Manager.UnlockWeapon(sword);

            // 15 = 2 held + 3 from the lever task + 10 from the weapon task, each paid a single
            // time. Both steps stay at 0 because the hoard tasks are not done.
            Assert.Equal((0, 0, 15), (gate.m_CurrentStep, armoury.m_CurrentStep, w.Pouch.GetResourceAmount(w.Gold)));
        }

        [Fact]
        public void WorldObjectsOfAQuestWakeWithTheirTasksAndCompleteThemUpToTheRewardWeapon()
        {
            ItemProfile sword = ScriptableObject.CreateInstance<ItemProfile>();
            // The world objects built after loading carry the same item, location and object names
            // as these tasks.
            Quest_Task shell = new Quest_Task { m_TypeOfTask = TypeOfTask.GatherItem, m_Item = "Shell" };
            Quest_Task cove = new Quest_Task { m_TypeOfTask = TypeOfTask.ReachLocation, m_LocationName = "Cove" };
            Quest_Task bridge = new Quest_Task { m_TypeOfTask = TypeOfTask.Repair, m_ReparableObjName = "Bridge" };
            Quest_Task wield = new Quest_Task { m_TypeOfTask = TypeOfTask.GatherWeapon, m_Weapon = sword };
            Quest_Template quest = null;
            QuestWorld w = QuestWorld.Load(12f, q =>
            {
                q.Db.weaponDB.weapons.Add(sword, new WeaponDBInfo(false, false));
                bridge.m_TaskRewards.Add(new Quest_Reward { m_TypeOfReward = TypeOfReward.Item, m_RewardItem = new GameObject("Sword") });
                // Three steps: the shell and the cove together, then the bridge, then the weapon.
                quest = q.Quest("Sword of the cove", new[] { shell, cove }, new[] { bridge }, new[] { wield });
            });
            Quest_Item item = QuestObjects.Item("Shell", quest);
            Quest_Location zone = QuestObjects.Location("Cove", quest, new Vector3(20f, 0f, 0f));
            Interactable_UpgradeObject broken = QuestObjects.Reparable("Bridge", quest);
            InteractableObject display = QuestObjects.RewardItem("Sword (display)", quest, sword);
            // One frame so the world objects can set themselves up before they are checked.
            Engine.Step(0.02f);
            // Before activation, the item and the reward display are forced off and the location's
            // trigger is disabled.
            Assert.Equal((true, false, true), (item.GetComponent<InteractableObject>().forceOff, zone.GetComponent<BoxCollider>().enabled, display.forceOff));

            EventHandler.OnActivateQuest(quest, 0);
            Assert.Equal((false, true), (item.GetComponent<InteractableObject>().forceOff, zone.GetComponent<BoxCollider>().enabled));

            item.TakeItem();
            // A Player-tagged object placed at the Cove zone's position. The kinematic Rigidbody
            // is needed for Unity to report its trigger contact with the zone's BoxCollider.
            GameObject walker = new GameObject("Walker");
            walker.tag = "Player";
            walker.transform.position = new Vector3(20f, 0f, 0f);
            walker.AddComponent<SphereCollider>();
            walker.AddComponent<Rigidbody>().isKinematic = true;
            // Several 0.02 s physics steps let the trigger entry register, which finishes step 0
            // together with the taken shell.
            Engine.Run(0.1f, 0.02f);
            Assert.Equal(1, quest.m_CurrentStep);
            Assert.False(broken.GetComponent<InteractableObject>().forceOff);

            // Repairing finishes step 1. The test expects this to unlock the sword and hand the
            // interaction to the reward display, which completes the last step.
            broken.UpgradeObject();

            Assert.True(DataBase_Manager.WeaponDataBase[sword].unlocked);
            Assert.Same(display, InteractionManager.currentInteraction);
            Assert.Equal(QuestState.Completed, quest.m_QuestState);
        }
    }
}
