/*
 * Holds the shared test base and the quest scene builder. On construction, ClockTest clears
 * SaveManager's static save state. It also offers Restart, a component factory, and Own, which
 * fills a component's null component-typed fields from its own object before setting named fields.
 * QuestWorld.Load first builds the menu player and deactivates it, then loads the clock world at
 * the given hour. Inside that load it builds the databases, the HUD, a pouch with 2 gold, a stats
 * manager, the agent, the log, a board with ten notes and the quest manager, and only then hands
 * itself to the caller's quest setup. Quest turns arrays of tasks into numbered steps of one
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

using static Game.Tests.ClockJobs.ClockTest;

namespace Game.Tests.ClockJobs
{
    /// <summary>Base of this folder's tests, with the helpers they share.</summary>
    public abstract class ClockTest : EngineTest
    {
        // The game's statics outlive a test as they outlive a scene: start each test with no save chosen or loading.
        protected ClockTest()
        {
            SaveManager.saveFiles.Clear();
            SaveManager.currentFileIndex = -1;
            SaveManager.loadMask = SaveLoadMask.None;
            SaveManager.saveLock = false;
        }

        protected void Restart()
        {
            // The reset comes first. The log flag, data path and scene list are set after it so
            // they apply to the fresh engine, and files saved before the restart are still found
            // under DataPath.
            Engine.Reset();
            Engine.LogToConsole = false;
            Engine.PersistentDataPath = DataPath;
            Engine.SetScenes(Program.SceneList);
        }

        internal static T New<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        // Points the component's unset references at its object's own components (as its prefab does), then sets the fields given.
        internal static T Own<T>(T c, params (string Field, object Value)[] values) where T : Component
        {
            // Reflection on typeof(T), the static type, returns its public and non-public instance
            // fields, but base classes contribute only their public ones.
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only component-typed fields that are still null get filled, so references the
                // caller already set are kept. If the object has no such component, the field
                // stays null.
                if (typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                {
                    f.SetValue(c, c.GetComponent(f.FieldType));
                }
            }
            // Named values are applied after the wiring, so they override any reference it has
            // just filled.
            foreach ((string field, object value) in values)
            {
                Set(c, field, value);
            }
            return c;
        }
    }

    /// <summary>
    /// The quest scene: manager, board, log, HUD notifications, the player's pouch and a quest agent. The player (the host's)
    /// comes from the menu (Awake run, kept across the load) and stays inactive, so only its state and its pouch are read.
    /// </summary>
    internal sealed class QuestWorld
    {
        public Quest_Manager Manager;
        public Quest_Board Board;
        public Quest_Log Log;
        public InventoryUI Hud;
        public Player_ResourceManager Pouch;
        public DataBase_Manager Db;
        public NPC Agent;
        public Scriptable_Resource Gold;
        public readonly List<Quest_Note> Notes = new List<Quest_Note>();

        public static QuestWorld Load(float hour, Action<QuestWorld> quests)
        {
            QuestWorld w = new QuestWorld();
            // The player is built before the world because Build later reads the pouch through
            // Player.Instance.
            MenuPlayer();
            ClockWorld.Load(hour, more: sky => w.Build(quests));
            return w;
        }

        public static Player MenuPlayer()
        {
            Player p = null;
            Engine.Build(() => p = Scenes.BuildPlayer(Vector3.zero));
            p.gameObject.SetActive(false);
            return p;
        }

        private void Build(Action<QuestWorld> quests)
        {
            Gold = Resources.Load<Scriptable_Resource>("BuildParts/GoldCoins");

            Db = Scenes.Databases(true);

            Hud = Scenes.Inventory(null);
            // The HUD starts with no resource rows and no notification slots.
            Hud.resources = new Cost[0];
            Hud.notifications = new NotificationController[0];

            Pouch = Player.Instance.playerRecources;
            Pouch.InventoryUI = Hud;
            // The pouch starts with 2 gold. QuestSaveTests adds 1 to reach its gather target of 3.
            Pouch.resources = new[] { new Cost { resource = Gold, amount = 2 } };

            GameObject stats = new GameObject("Stats");
            // The object is made inactive before StatsManager is added, so the component's Awake
            // does not run when it is added.
            stats.SetActive(false);
            StatsManager._instance = stats.AddComponent<StatsManager>();

            Agent = New<NPC>("Mara");
            Agent.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
            Agent.npcProfile.m_NPCName = "Mara";

            Log = Scenes.Wire(New<Quest_Log>("Quest_Log"));
            Board = Scenes.Wire(New<Quest_Board>("Quest_Board"));
            // These ten notes are what board slot numbers index into, as in QuestSaveTests'
            // Notes[slot].
            for (int i = 0; i < 10; i++)
            {
                Quest_Note note = New<Quest_Note>("Note " + i);
                note.m_NPCName = note.gameObject.AddComponent<TextMeshProUGUI>();
                note.m_QuestDescription = New<TextMeshProUGUI>("Text");
                note.m_NPCImage = note.gameObject.AddComponent<UnityEngine.UI.Image>();
                Notes.Add(note);
            }
            EngineTest.Set(Board, "m_Notes", Notes);
            EngineTest.Set(Board, "m_QuestTitle", New<TextMeshProUGUI>("Title"));
            EngineTest.Set(Board, "m_QuestDescription", New<TextMeshProUGUI>("Description"));

            Manager = Scenes.Quests();
            Manager.m_StandaloneQuestChance = 100;
            Manager.m_SequencedQuestChance = 100;
            // The quest callback runs last, once the agent, gold and manager it relies on exist.
            quests?.Invoke(this);
        }

        /// <summary>
        /// Passing true includes inactive notifications, so hidden notices are read too.
        /// </summary>
        public string[] Notices => Hud.notificationParent.GetComponentsInChildren<NotificationController>(true).Select(n => n.textFull.text).ToArray();

        public Quest_Template Quest(string title, params Quest_Task[][] steps)
        {
            Quest_Template q = ScriptableObject.CreateInstance<Quest_Template>();
            q.m_Title = title;
            q.m_QuestAgent = Agent.gameObject;
            q.m_Ready = true;
            // Step numbers and each task's step owner follow the array index. For example,
            // Quest("Crab hunt", [hunt], [talk]) puts hunt in step 0 and talk in step 1.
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
    }
}
