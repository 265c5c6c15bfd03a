using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests.EconomyJobs
{
    /// <summary>Base of the economy tests: clears the game's static hubs and builds the player's backpack as a scene holds it.</summary>
    public abstract class EconomyTest : EngineTest
    {
        protected Player player;
        protected Player_ResourceManager inventory;
        protected StatsDatabase stats;
        protected DataBase_Manager db;

        protected EconomyTest()
        {
            RadialMenu_Base.radialMenus.Clear();
            InteractionManager.possibleAutoInteractions.Clear();
            InteractionManager.currentInteraction = InteractionManager.lastInteraction = InteractionManager.manuallySetInteractable = null;
            GarbageManager.m_ListOfDestructibleObjs.Clear();
            SaveManager.refineries.Clear();
            SaveManager.restoredStrucures = new RestoredStructureData();
            IrrigationManager.activeFarms.Clear();
            IrrigationManager.activeWells.Clear();
            IrrigationManager.activeTowers.Clear();
            IrrigationManager.activeWindmills.Clear();
        }

        /// <summary>The host's asset of the resource.</summary>
        protected static Scriptable_Resource Res(ResourceTypes type) => Resources.Load<Scriptable_Resource>("BuildParts/" + type);

        /// <summary>
        /// A standing player (the host's, its Update and motor off), the host's databases and stats, a HUD and a backpack of the given
        /// capacity, the player's pouch holding the given resources.
        /// </summary>
        protected void MakeWorld(int capacity, params Cost[] held)
        {
            Engine.Build(() =>
            {
                db = Scenes.Databases(true);
                db.backPackLevels = new[] { Pack(capacity, 3) };
                stats = Resources.Load<StatsDatabase>("DataBases/Stats");
                Scenes.Stats();

                player = Scenes.BuildPlayer(Vector3.zero);

                InventoryUI ui = Scenes.Inventory(null);
                inventory = player.playerRecources;
                inventory.InventoryUI = ui;
                inventory.resources = held;
            });
            player.SetBackPack();
            player.enabled = player.motor.enabled = false;
        }


        /// <summary>Loads a gameplay scene holding the tagged sky dome (a game day lasting the given real minutes) and the GameManager.</summary>
        protected static TOD_Sky LoadIsland(float hour, float dayMinutes)
        {
            TOD_Sky sky = null;
            Engine.SceneBuilder = scene =>
            {
                GameObject dome = new GameObject("Sky Dome");
                dome.tag = "SkyDome";
                sky = dome.AddComponent<TOD_Sky>();
                dome.AddComponent<TOD_Time>().DayLengthInMinutes = dayMinutes;
                dome.AddComponent<TOD_Components>().Light = new GameObject("Light");
                dome.GetComponent<TOD_Components>().Light.AddComponent<NGSS_Directional>();
                new GameObject("GameManager").AddComponent<GameManager>();
            };
            UnityEngine.SceneManagement.SceneManager.LoadScene("IslandScene");
            Engine.Step(0f);
            // Loading restores the clock the last level left; the test's time is set once the scene is in.
            sky.Cycle.DateTime = new DateTime(1, 4, 10).AddHours(hour);
            // What other parts log on a scene load is theirs; NoExceptions looks at the job only.
            Engine.Log.Clear();
            return sky;
        }

        protected static T Ui<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        /// <summary>A cost slot whose hover label sits in its own hover panel.</summary>
        protected static CostSlot Slot()
        {
            CostSlot slot = Scenes.Wire(Ui<CostSlot>("CostSlot"));
            slot.hoverText.transform.SetParent(new GameObject("Hover").transform);
            return slot;
        }

        protected static BackpackProfile Pack(int capacity, int slots, params Cost[] cost)
        {
            BackpackProfile bp = ScriptableObject.CreateInstance<BackpackProfile>();
            bp.resourceCapcity = capacity;
            bp.hotbarSlots = slots;
            bp.cost = cost;
            bp.prefab = new GameObject("Backpack" + capacity);
            bp.prefab.SetActive(false);
            return bp;
        }

        protected static Cost C(Scriptable_Resource r, int amount) => new Cost { resource = r, amount = amount };

        protected int Amount(Scriptable_Resource r, bool withHotbar = true) => inventory.GetResourceAmount(r, withHotbar);

        /// <summary>The texts of the HUD's text notices now showing.</summary>
        protected static List<string> Notices() =>
            InventoryUI.Instance.notificationParent.GetComponentsInChildren<NotificationController>().Select(n => n.textFull.text).ToList();

        protected static void NoExceptions() => Xunit.Assert.Equal("", string.Join("\n", Engine.Log.FindAll(l => l.Contains("Exception"))));
    }
}
