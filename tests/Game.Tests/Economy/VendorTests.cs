/*
 * Tests for vendors that show item displays at spawn spots and make a remark when an item is
 * bought. The vendor test loads level data and shows the first group's item. It buys that item,
 * then expects the next group to show only after that group's unlock time has passed, with one
 * display at the spot at all times. The trade boat test expects every scroll and weapon position
 * to be filled and the trader to remark on a sale. The Trader helper gives a single purchase
 * sentence, so the remark text is fixed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class VendorTests : EconomyTest
    {
        /// <summary>
        /// Creates an item profile whose world display is an inactive WorldItem, so spawned copies
        /// are named "&lt;name&gt;Display(Clone)".
        /// </summary>
        private static ItemProfile Stock(string name)
        {
            ItemProfile item = ScriptableObject.CreateInstance<ItemProfile>();
            item.name = name;
            GameObject shown = new GameObject(name + "Display");
            shown.SetActive(false);
            item.worldItem = shown.AddComponent<WorldItem>();
            return item;
        }

        /// <summary>An NPC with its remark UI, not in a conversation.</summary>
        private static NPC Trader()
        {
            NPC npc = Ui<NPC>("Trader");
            npc.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
            // With a single sentence, "[item]" is replaced by the bought item's name, giving for
            // example "Enjoy the Axe!".
            npc.npcProfile.purchaseSentences = new[] { "Enjoy the [item]!" };
            npc.npcUI = Scenes.Wire(Ui<NPCUI>("TraderUI"));
            npc.npcUI.uiDialogueGroup.SetActive(false);
            return npc;
        }

        [Fact]
        public void VendorShowsNextGroupOnceItsTimePassesAfterAPurchase()
        {
            LoadIsland(10.1f, 1f);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            ItemProfile axe = Stock("Axe"), pick = Stock("Pick"), elsewhere = Stock("Rod");
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            // All three items start locked. "Rod" is not in any vendor group.
            db.weaponDB.weapons = new ItemEntry { { axe, new WeaponDBInfo(false, false) }, { pick, new WeaponDBInfo(false, false) }, { elsewhere, new WeaponDBInfo(false, false) } };
            Transform spot = new GameObject("Spot").transform;
            Vendor vendor = null;
            Engine.Build(() =>
            {
                vendor = Ui<Vendor>("Vendor");
                vendor.vendorItems = new VendorItemGroups();
                vendor.vendorItems.Add(VendorItemType.Weapon, new ItemGroupWrapper
                {
                    spawnLocations = new[] { spot },
                    groups = new[]
                    {
                        new ItemVendorGroup { items = new[] { axe } },
                        new ItemVendorGroup { items = new[] { pick }, timeToUnlock = new TimeData(0, 0, 0, 1f) }
                    }
                });
                vendor.npcScript = Trader();
            });

            // Unlocking an item that is not in any group before the level data loads should leave
            // the Axe as the shown item.
            DataBase_Manager.UnlockWeapon(elsewhere);
            SaveManager.activeSave.CreateLevelDataForScene("IslandScene");
            EventHandler.OnLoadMiscLevelInfo();
            Assert.Equal("AxeDisplay(Clone)", spot.GetChild(0).name);

            DataBase_Manager.UnlockWeapon(axe);
            Assert.Equal("Enjoy the Axe!", vendor.npcScript.npcUI.remarkSentence.text);
            // After 1.5 s the Pick group is not yet shown. By 3.5 s in total its time has passed,
            // and the Pick display replaces the Axe display rather than being added next to it.
            Engine.Run(1.5f, 0.05f);
            Assert.Equal("AxeDisplay(Clone)", spot.GetChild(0).name);
            Engine.Run(2f, 0.05f);
            Assert.Equal("PickDisplay(Clone)", spot.GetChild(0).name);
            Assert.Equal(1, spot.childCount);
        }
    
        [Fact]
        public void TradeBoatLaysOutAllItsScrollsAndWeaponsAndRemarksOnASale()
        {
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            ItemProfile map = Stock("Map"), chart = Stock("Chart"), spear = Stock("Spear"), net = Stock("Net");
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            db.weaponDB.weapons.Add(spear, new WeaponDBInfo(false, false));
            ItemScroll scroll = Scenes.Wire(Ui<ItemScroll>("Scroll"));
            scroll.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
            scroll.scrollMeshes = new[] { new GameObject("Rolled") };
            // setMaterials gets one slot for each ItemSet value.
            scroll.setMaterials = new Material[System.Enum.GetValues(typeof(ItemSet)).Length];
            scroll.gameObject.SetActive(false);
            TradeBoat boat = null;
            Engine.Build(() =>
            {
                boat = Ui<TradeBoat>("Boat");
                boat.npcScript = Trader();
                boat.scrollPrefab = scroll.gameObject;
                boat.scrollList = new[] { map, chart };
                boat.scrollPositions = new[] { new GameObject("S0").transform, new GameObject("S1").transform };
                boat.weaponList = new[] { spear, net };
                boat.weaponPositions = new[] { new GameObject("W0").transform, new GameObject("W1").transform };
            });
            Engine.Step(0.02f);

            Assert.All(boat.scrollPositions, p => Assert.Equal(1, p.childCount));
            // Names are sorted because the test does not fix which position gets which scroll.
            Assert.Equal(new[] { "Chart", "Map" }, boat.scrollPositions.Select(p => p.GetComponentInChildren<ItemScroll>(true).thisItem.name).OrderBy(n => n));
            // Only the spear is in the weapon database, yet both weapon positions are expected to
            // hold one child.
            Assert.All(boat.weaponPositions, p => Assert.Equal(1, p.childCount));
            DataBase_Manager.UnlockWeapon(spear);
            Assert.Equal("Enjoy the Spear!", boat.npcScript.npcUI.remarkSentence.text);
        }
    }
}
