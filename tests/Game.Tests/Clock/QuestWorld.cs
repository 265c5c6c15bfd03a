using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace Game.Tests.ClockJobs
{
    /// <summary>
    /// Base of this folder's tests: destroys what a test built before the engine resets, so the game's handlers on its
    /// static events (unsubscribed in OnDestroy/OnDisable) do not outlive the test.
    /// </summary>
    public abstract class ClockTest : EngineTest, IDisposable
    {
        void IDisposable.Dispose()
        {
            DestroyAll();
            Dispose();
        }

        /// <summary>Quits and starts the game again: nothing of the session is left but files and the game's statics.</summary>
        protected void Restart()
        {
            DestroyAll();
            Engine.Reset();
            Engine.LogToConsole = false;
            Engine.PersistentDataPath = DataPath;
            Engine.SetScenes(Program.SceneList);
        }

        private static void DestroyAll()
        {
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        /// <summary>Sets a serialized field, as the scene file does.</summary>
        protected static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }

    /// <summary>
    /// The quest scene: manager, board, log, HUD notifications, the player's pouch and a quest agent. The player comes from
    /// the menu (Awake run, kept across the load) and stays inactive, so only its state and backpack are read.
    /// </summary>
    internal sealed class QuestWorld
    {
        public Quest_Manager Manager;
        public Quest_Board Board;
        public Quest_Log Log;
        public InventoryUI Hud;
        public Player_ResourceManager Pouch;
        public DataBase_Manager Databases;
        public NPC Agent;
        public Scriptable_Resource Gold;
        public readonly List<Quest_Note> Notes = new List<Quest_Note>();

        /// <summary>Loads the island scene at the hour with the quest objects; `quests` fills the manager's lists before Awake.</summary>
        public static QuestWorld Load(float hour, Action<QuestWorld> quests)
        {
            QuestWorld w = new QuestWorld();
            MenuPlayer();
            ClockWorld.Load(hour, more: sky => w.Build(quests));
            return w;
        }

        /// <summary>The player, woken in the menu and kept inactive (grounded, nothing of its frame work runs).</summary>
        public static Player MenuPlayer()
        {
            GameObject player = new GameObject("Player");
            player.tag = "Player";
            player.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
            player.AddComponent<Health>();
            player.AddComponent<UnderTerrainChecker>();
            player.AddComponent<UnityEngine.InputSystem.PlayerInput>();
            Player p = Scenes.Wire(player.AddComponent<Player>());
            player.SetActive(false);
            return p;
        }

        private void Build(Action<QuestWorld> quests)
        {
            Gold = ScriptableObject.CreateInstance<Scriptable_Resource>();
            Gold.itemName = ResourceTypes.GoldCoins;

            Databases = new GameObject("DataBase_Manager").AddComponent<DataBase_Manager>();
            Databases.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            Databases.weaponDB.weapons = new ItemEntry();
            Databases.backPackLevels = new[] { ScriptableObject.CreateInstance<BackpackProfile>() };

            Hud = Scenes.Wire(new GameObject("InventoryUI").AddComponent<InventoryUI>());
            Hud.resources = new Cost[0];
            Hud.notifications = new NotificationController[0];
            GameObject notice = new GameObject("Notice");
            notice.SetActive(false);
            Hud.notificationPrefab = Scenes.Wire(notice.AddComponent<NotificationController>());

            Pouch = new GameObject("Resources").AddComponent<Player_ResourceManager>();
            Pouch.InventoryUI = Hud;
            Pouch.resources = new[] { new Cost { resource = Gold, amount = 2 } };

            GameObject stats = new GameObject("Stats");
            stats.SetActive(false);
            StatsManager._instance = stats.AddComponent<StatsManager>();

            Agent = new GameObject("Mara").AddComponent<NPC>();
            Agent.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
            Agent.npcProfile.m_NPCName = "Mara";

            Log = Scenes.Wire(new GameObject("Quest_Log").AddComponent<Quest_Log>());
            Board = Scenes.Wire(new GameObject("Quest_Board").AddComponent<Quest_Board>());
            for (int i = 0; i < 10; i++)
            {
                Quest_Note note = new GameObject("Note " + i).AddComponent<Quest_Note>();
                note.m_NPCName = note.gameObject.AddComponent<TextMeshProUGUI>();
                note.m_QuestDescription = new GameObject("Text").AddComponent<TextMeshProUGUI>();
                note.m_NPCImage = note.gameObject.AddComponent<UnityEngine.UI.Image>();
                Notes.Add(note);
            }
            Set(Board, "m_Notes", Notes);
            Set(Board, "m_QuestTitle", new GameObject("Title").AddComponent<TextMeshProUGUI>());
            Set(Board, "m_QuestDescription", new GameObject("Description").AddComponent<TextMeshProUGUI>());

            Manager = new GameObject("Quest_Manager").AddComponent<Quest_Manager>();
            GameObject container = new GameObject("Log Container");
            container.SetActive(false);
            Scenes.Wire(container.AddComponent<Quest_Log_Container>());
            Manager.m_QuestLogContainer = container;
            Manager.m_StandaloneQuestChance = 100;
            Manager.m_SequencedQuestChance = 100;
            quests?.Invoke(this);
        }

        /// <summary>The texts of the notices the HUD shows now.</summary>
        public string[] Notices => Hud.notificationParent.GetComponentsInChildren<NotificationController>(true).Select(n => n.textFull.text).ToArray();

        /// <summary>A quest given by the agent, its steps' tasks owned as the quest editor sets them.</summary>
        public Quest_Template Quest(string title, params Quest_Task[][] steps)
        {
            Quest_Template q = ScriptableObject.CreateInstance<Quest_Template>();
            q.m_Title = title;
            q.m_QuestAgent = Agent.gameObject;
            q.m_Ready = true;
            for (int i = 0; i < steps.Length; i++)
            {
                Quest_Step step = new Quest_Step { m_StepQuestOwner = q, m_StepNr = i };
                foreach (Quest_Task t in steps[i])
                {
                    t.m_TaskQuestOwner = q;
                    t.m_TaskStepOwner = i;
                    step.m_QuestStepTasks.Add(t);
                }
                q.m_QuestSteps.Add(step);
            }
            return q;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
