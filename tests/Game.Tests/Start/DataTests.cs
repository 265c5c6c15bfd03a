/*
 * Tests that start the island with Play, feed it pickups, key presses or direct game calls,
 * advance game time with Program.Run, and then check the data the island's jobs keep: pouch
 * amounts and cap, hotbar items, backpack upgrades, stats and achievements, and the weapon,
 * construct and cosmetic unlock databases. Resource loads a resource asset and Drop spawns that
 * asset's pickup prefab at the player's feet, so a pile is collected as soon as time runs. Every
 * test ends by asserting that the collected errors text is empty, so any logged error fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The data the island's jobs read: the pouch's resources, the backpacks, the databases and the stats.</summary>
    public class DataTests : IslandTest
    {
        /// <summary>
        /// Resources.Load returns null for a missing asset, so a misspelled name shows up later as
        /// a null reference at spawnPrefab rather than here.
        /// </summary>
        private static Scriptable_Resource Resource(string name) => Resources.Load<Scriptable_Resource>("BuildParts/" + name);

        /// <summary>A pile of the resource (its asset's pickup) at the player's feet, holding the given amount.</summary>
        private static void Drop(string name, int amount)
        {
            GameObject pile = Object.Instantiate(Resource(name).spawnPrefab, Player.Instance.transform.position, Quaternion.identity);
            // The amount is written after Instantiate, so it replaces whatever quantity the prefab
            // carries.
            pile.GetComponent<Item_Pickup>().ItemQuantity = amount;
        }

        [Fact]
        public void GoldIsTheHudsMoneyAndARefundPastAFullPouchSpillsAsAPickup()
        {
            Play();
            Player_ResourceManager pouch = Player_ResourceManager.Instance;
            Scriptable_Resource wood = Resource("Wood"), gold = Resource("GoldCoins");
            // Gold must be the same asset as the pouch's first slot.
            Assert.Same(gold, pouch.resources[0].resource);
            Assert.Contains(pouch.resources, c => c.resource == Resource("Bread"));
            Drop("Wood", 50);
            Drop("GoldCoins", 80);
            Program.Run(3f);
            // 50 wood reaches the cap of 50 exactly, while the gold total of 80 is already past
            // that cap.
            Assert.Equal(50, pouch.maxAmount);

            DroppedBackpack pack = null;
            Engine.Build(() =>
            {
                // The backpack is built inside Engine.Build and given a trigger collider at the
                // player's position, so the player already stands in it.
                pack = new GameObject("Dropped Backpack").AddComponent<DroppedBackpack>();
                pack.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                pack.transform.position = Player.Instance.transform.position;
            });
            // The resources are set after the backpack exists, and the 0.5 s run that follows lets
            // the pickup happen.
            pack.SetResources(new[] { new Cost { resource = wood, amount = 15 }, new Cost { resource = gold, amount = 20 } });
            Program.Run(0.5f);

            // Wood was already at the cap of 50, so the extra 15 cannot go in; gold rises from 80
            // to 100 past the same cap.
            Assert.Equal(50, pouch.GetResourceAmount(wood));
            Assert.Equal(100, pouch.GetResourceAmount(gold));
            // Single fails if there is no pile or more than one pile named WoodPickup, so the
            // first wood pile must be gone and only the spilled one left.
            Item_Pickup spilled = Object.FindObjectsOfType<Item_Pickup>().Single(p => p.name.StartsWith("WoodPickup"));
            Assert.Equal(15, spilled.ItemQuantity);
            Assert.Equal("", errors);
        }

        [Fact]
        public void BuyingTheNextBackpackGivesItsSlotsCapacityAndLook()
        {
            Play();
            Player player = Player.Instance;
            // The player starts with three item slots, and the rucksack should add a fourth.
            Assert.Equal(3, player.items.Count);
            Drop("GoldCoins", 300);
            Program.Run(2f);
            BackpackVendor vendor = null;
            Engine.Build(() =>
            {
                vendor = Scenes.Wire(new GameObject("Backpack Vendor").AddComponent<BackpackVendor>());
                vendor.highlight = vendor.gameObject.AddComponent<CheddarHighlight>();
                vendor.interactor = vendor.gameObject.AddComponent<InteractableObject>();
                // Buying goes through the button's onClick, so the click below exercises the same
                // path a player uses.
                vendor.buyButton.onClick.AddListener(vendor.PurchaseBackpack);
                // A single cost slot is built for the vendor's cost display.
                vendor.costSlots = new[] { Scenes.Wire(new GameObject("Cost").AddComponent<CostSlot>()) };
            });
            Program.Run(0.1f);
            vendor.OpenUI();
            Assert.Equal("Rucksack", vendor.title.text);
            Assert.Equal(300, Player_ResourceManager.Instance.GetResourceAmount(Resource("GoldCoins")));
            // 300 gold is enough to make the buy button interactable.
            Assert.True(vendor.buyButton.interactable);

            Program.Click(vendor.buyButton.gameObject);
            Program.Run(0.1f);

            Assert.Equal(4, player.items.Count);
            // The rucksack raises the pouch cap from 50 to 100 and costs 250 gold, leaving 300 −
            // 250 = 50.
            Assert.Equal(100, Player_ResourceManager.Instance.maxAmount);
            Assert.Equal(50, Player_ResourceManager.Instance.GetResourceAmount(Resource("GoldCoins")));
            // The backpack model is instantiated as the first child of the holder, hence the
            // "(Clone)" suffix.
            Assert.Equal("Rucksack(Clone)", player.backPackHolder.GetChild(0).name);
            Assert.Equal("", errors);
        }

        [Fact]
        public void WoodGatheredAndRollsAreCountedAndFiveRollsUnlockTheirAchievement()
        {
            Play();
            Drop("Wood", 10);
            Program.Run(2f);
            for (int i = 0; i < 5; i++)
            {
                Program.Press("Roll");
                // Each press is followed by a second of play before the next one.
                Program.Run(1f);
            }

            StatsManager stats = StatsManager._instance;
            // The wood stat counts every unit picked up (10 here), and it is found under the
            // resource prefix with the tag "Resource: Wood".
            Assert.Equal(10, stats.SortedStatsList(stats.ResourcePrefix).Single(s => s.statTag == "Resource: Wood").statAmount);
            Assert.Equal(5, stats.SortedStatsList("Other").Single(s => s.statTag == "Rolls").statAmount);
            Assert.True(stats.AchievementDatabase.m_AchievementDatabase.Single(a => a.StatTag == "Rolls").Unlocked);
            // GetAchievement reports whether the query itself worked and writes the achievement's
            // state to the out flag; both have to be true.
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_ROLLS", out bool unlocked) && unlocked);
            Assert.Equal("", errors);
        }

        [Fact]
        public void AnUnlockedSwordIsTheLastBonusItemAndIsEquippedDrawnSwungAndKeptOnContinue()
        {
            Play();
            WeaponDataBase weapons = DataBase_Manager.WeaponDB;
            ItemProfile sword = weapons.GetItemByTrueName("Sword");
            // The axe is unlocked from the start and the sword is not, so the unlock below is what
            // changes the sword's entry.
            Assert.True(weapons.weapons[weapons.GetItemByTrueName("Axe")].unlocked);
            Assert.False(weapons.weapons[sword].unlocked);

            DataBase_Manager.UnlockWeapon(sword);
            Player player = Player.Instance;
            // Equipping with slot 0 puts the sword first on the hotbar, which Item1 then draws.
            player.EquipItem(sword, false, 0);
            Program.Press("Item1");
            Program.Run(0.2f);
            Program.Press("Attack");
            Program.Run(0.1f);

            Assert.True(weapons.weapons[sword].unlocked);
            // The bonus-items stat list must hold exactly two entries, each with a count of 1.
            Assert.Equal(new[] { 1, 1 }, StatsManager._instance.SortedStatsList("Bonus Items Unlocked").Select(s => s.statAmount));
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_ALL_BONUS_ITEMS", out bool all) && all);
            // The drawn item's world object becomes the primary weapon, and the attack press puts
            // the player in the Attack state.
            Assert.Same(player.items[0].worldItem, PlayerInfo.primaryWeapon);
            Assert.Equal(States.Attack, player.currentState.state);

            Program.Run(2f);
            // Going back to the menu and replaying the "Alpha" save reloads the world; the sword
            // must still fill slot 0 and stay unlocked.
            Assert.True(Program.Play(Program.ToMenu(), "Alpha"));
            Assert.Same(sword, Player.Instance.items[0].profile);
            Assert.True(DataBase_Manager.WeaponDataBase[sword].unlocked);
            Assert.Equal("", errors);
        }

        [Fact]
        public void PickedBerriesGoToTheHotbarAndEatingOneFillsHungerAndIsCounted()
        {
            Play();
            Player player = Player.Instance;
            // Hunger starts low at 10 so the rise from eating is measurable.
            player.hunger = 10f;
            Drop("BlueBerry", 5);
            Program.Run(2f);
            // Picked berries go straight to the first hotbar slot, found by the food database
            // under that profile name.
            Assert.Same(DataBase_Manager.ConsumablesDataBase.GetFoodByName("Berries (ItemProfile)"), player.items[0].profile);

            Program.Press("Item1");
            Program.Run(0.2f);

            Assert.Equal(4, player.items[0].worldItem.curStack);
            // Eating one berry takes the stack from 5 to 4 and hunger from 10 to 30; precision 0
            // compares the values rounded to whole numbers.
            Assert.Equal(30f, player.hunger, 0);
            Assert.Equal(1, StatsManager._instance.SortedStatsList("Food: BlueBerry").Single().statAmount);
            Assert.Equal("", errors);
        }

        [Fact]
        public void BerriesPickedPastAFullHotbarStackStayInThePouch()
        {
            Play();
            Drop("BlueBerry", 15);
            Program.Run(2f);
            // A hotbar stack holds 10, so of the 15 berries picked, 10 − the stack limit here −
            // stay on the hotbar and the other 5 remain in the pouch.
            Assert.Equal(10, Player.Instance.items[0].worldItem.curStack);
            // The pouch is read with the flag set to false.
            Assert.Equal(5, Player_ResourceManager.Instance.GetResourceAmount(Resource("BlueBerry"), false));
            Assert.Equal("", errors);
        }

        [Fact]
        public void AnUnlockerOpensTheFarmPlotAndARewardUnlocksTheSecondHairStyle()
        {
            Play();
            StyleLibrary farm = DataBase_Manager.ConstructDB.GetConstructByName("FarmStyles");
            // Fence styles are open from the start, while farm styles and the second hair style
            // (index 1) are still locked.
            Assert.True(DataBase_Manager.ConstructDataBase[DataBase_Manager.ConstructDB.GetConstructByName("FenceStyles")]);
            Assert.False(DataBase_Manager.ConstructDataBase[farm]);
            Assert.False(DataBase_Manager.CosmeticDataBase.CosmeticIsUnlocked(CosmeticType.Hair, 1));
            DatabaseItemUnlocker unlocker = null;
            Engine.Build(() => (unlocker = new GameObject("Blueprint").AddComponent<DatabaseItemUnlocker>()).unlockedConstructs = new[] { farm });

            unlocker.UnlockAll();
            // The hair unlock is raised as an event instead of through the unlocker.
            EventHandler.OnUnlockCosmetic(CosmeticType.Hair, 1);

            Assert.True(DataBase_Manager.ConstructDataBase[farm]);
            Assert.True(DataBase_Manager.CosmeticDataBase.CosmeticIsUnlocked(CosmeticType.Hair, 1));
            Assert.Equal("", errors);
        }

        [Fact]
        public void AnUnlockerPastAnAlreadyOpenConstructStillOpensTheNextOne()
        {
            Play();
            StyleLibrary fence = DataBase_Manager.ConstructDB.GetConstructByName("FenceStyles");
            StyleLibrary farm = DataBase_Manager.ConstructDB.GetConstructByName("FarmStyles");
            DatabaseItemUnlocker unlocker = null;
            // The already-open fence comes first in the list, so the farm entry is only reached if
            // UnlockAll carries on past it.
            Engine.Build(() => (unlocker = new GameObject("Blueprint").AddComponent<DatabaseItemUnlocker>()).unlockedConstructs = new[] { fence, farm });

            unlocker.UnlockAll();

            Assert.True(DataBase_Manager.ConstructDataBase[farm]);
            Assert.Equal("", errors);
        }
    }
}
