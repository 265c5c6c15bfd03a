/*
 * Tests for food and item storage UIs. The pantry test checks that foods used up while the pantry
 * was inactive are dropped from its list on the next refresh. The chest test checks that only
 * unlocked shields get slots, and that clicking a slot opens the item popup. The last test buys a
 * world item for gold, then takes a discovered item for free, and expects a second copy of the
 * discovered item to remove itself. The helpers build resources linked to Food equipables,
 * inactive slot prefabs, and a popup over a fresh weapon database.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class StorageTests : EconomyTest
    {
        /// <summary>A food resource whose item profile holds a Food equipable, as the food assets are linked.</summary>
        private static Scriptable_Resource FoodRes(ResourceTypes type)
        {
            Scriptable_Resource r = Res(type);
            GameObject go = new GameObject(type + "Food");
            // The holder is inactive, so the Food component exists only as a linked reference and
            // is not live in the scene.
            go.SetActive(false);
            Food food = go.AddComponent<Food>();
            food.resource = r;
            r.itemProfile = ScriptableObject.CreateInstance<ItemProfile>();
            r.itemProfile.item = food;
            return r;
        }

        /// <summary>
        /// Slot prefabs are deactivated so that only the instances made from them count as listed
        /// entries.
        /// </summary>
        private static ItemSlot SlotPrefab()
        {
            ItemSlot slot = Scenes.Wire(Ui<ItemSlot>("Slot"));
            slot.gameObject.SetActive(false);
            return slot;
        }

        [Fact]
        public void PantryDropsEveryFoodThatRanOutWhileItWasAway()
        {
            Scriptable_Resource bread = FoodRes(ResourceTypes.Bread), banana = FoodRes(ResourceTypes.Banana), pumpkin = FoodRes(ResourceTypes.Pumpkin);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(bread, 2), C(banana, 1), C(pumpkin, 1), C(wood, 0));
            PantryController pantry = null;
            Engine.Build(() =>
            {
                pantry = Scenes.Wire(Ui<PantryController>("Pantry"));
                pantry.foodItems = new List<Scriptable_Resource> { bread, banana, pumpkin };
                pantry.slotPrefab = SlotPrefab();
            });
            Engine.Step(0.02f);
            pantry.OpenUI();
            Engine.Step(0.02f);
            // Bread, banana and pumpkin all start above zero, so three slots are listed.
            Assert.Equal(3, pantry.foodListParent.childCount);

            // Banana and pumpkin are both used up to 0 while the pantry is inactive. The wood
            // added after reactivation is the inventory change made while it is active again.
            pantry.gameObject.SetActive(false);
            inventory.RemoveResource(banana, 1);
            inventory.RemoveResource(pumpkin, 1);
            pantry.gameObject.SetActive(true);
            inventory.AddResource(wood, 5);
            Engine.Step(0.02f);

            Assert.Equal(new[] { bread.itemProfile }, pantry.foodList.ConvertAll(s => s.item));
            Assert.Equal(1, pantry.foodListParent.childCount);
        }

        private static ItemProfile Shield(string name, ItemEquipType type, params Cost[] cost)
        {
            ItemProfile item = ScriptableObject.CreateInstance<ItemProfile>();
            item.name = item.description = name;
            item.itemGroup = ItemGroup.Shield;
            item.equipType = type;
            item.craftingCost = cost;
            return item;
        }

        /// <summary>
        /// Replaces db.weaponDB with a fresh database holding each item under its unlocked flag,
        /// using WeaponDBInfo(unlocked, false). It wires the popup's buy button to UnlockWeapon.
        /// </summary>
        private ItemPopupMenu Popup(params (ItemProfile item, bool unlocked)[] items)
        {
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            foreach ((ItemProfile item, bool unlocked) in items)
            {
                db.weaponDB.weapons.Add(item, new WeaponDBInfo(unlocked, false));
            }
            ItemPopupMenu popup = Scenes.Wire(Ui<ItemPopupMenu>("ItemPopup"));
            Set(popup, "menuType", RadialMenuType.ItemPopup);
            popup.slotPrefab = SlotPrefab();
            popup.costSlots = new[] { Slot() };
            popup.buyButton.onClick.AddListener(popup.UnlockWeapon);
            return popup;
        }

        [Fact]
        public void StorageChestListsUnlockedItemsAndClickOpensTheirPopup()
        {
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            ItemStorageController chest = null;
            Engine.Build(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                chest = Scenes.Wire(Ui<ItemStorageController>("Chest"));
                // Only the Buckler is unlocked, so the chest should list a single slot for it.
                chest.popupMenu = Popup((Shield("Buckler", ItemEquipType.Combat), true), (Shield("Tower Shield", ItemEquipType.Combat), false));
                chest.storagePages = new[] { new ItemPage { includedItems = new[] { ItemGroup.Shield } } };
                chest.pageParents = new[] { new GameObject("Page").transform };
                chest.slotPrefab = SlotPrefab();
                chest.dataBase = db.weaponDB;
            });

            chest.OpenUI();
            Assert.Single(chest.itemSlots);
            // A left-button click on the slot is expected to open the popup for that item and show
            // its display button.
            chest.itemSlots[0].OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

            Assert.True(chest.popupMenu.gameObject.activeSelf);
            Assert.Equal("Buckler", chest.popupMenu.title.text);
            Assert.True(chest.popupMenu.displayButton.activeSelf);
        }

        [Fact]
        public void BuyingWorldItemUnlocksItAndDiscoveredItemIsTakenForFree()
        {
            LoadIsland(10f, 30f);
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            MakeWorld(50, C(gold, 100));
            // The shield costs 60 of the 100 gold. The relic has no cost and uses the Disover
            // equip type.
            ItemProfile shield = Shield("Tower Shield", ItemEquipType.Combat, C(gold, 60)), relic = Shield("Relic", ItemEquipType.Disover);
            List<ItemProfile> unlocked = new List<ItemProfile>();
            // Unlocked items are collected in event order, so the expected order is the shield and
            // then the relic.
            EventHandler.UnlockItem += i => unlocked.Add(i);
            ItemPopupMenu popup = null;
            InteractableObject stand = null;
            DiscoverItem found = null;
            Engine.Build(() =>
            {
                popup = Popup((shield, false), (relic, false));
                stand = Ui<InteractableObject>("Stand");
                stand.requestedMenu = RadialMenuType.ItemPopup;
                WorldItem shown = stand.gameObject.AddComponent<WorldItem>();
                shown.thisItem = shield;
                stand.beginEvents.AddListener(shown.Selectitem);
                found = Ui<DiscoverItem>("Relic");
                found.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
                found.thisItem = relic;
            });
            Engine.Step(0.02f);

            stand.BeginInteraction();
            Assert.True(popup.buyButton.interactable);
            popup.buyButton.onClick.Invoke();
            found.Selectitem();

            // 100 − 60 = 40, which confirms that the relic took no gold.
            Assert.Equal(40, Amount(gold));
            Assert.Equal(new[] { shield, relic }, unlocked);
            Assert.Contains("Tower Shield Unlocked", Notices());
            Assert.True(popup.dragText.activeSelf);
            // The relic is already unlocked, so a new DiscoverItem for it is expected to be
            // destroyed within one step. Unity's overloaded == makes a destroyed object compare
            // equal to null.
            DiscoverItem again = Ui<DiscoverItem>("Relic again");
            again.thisItem = relic;
            Engine.Step(0.02f);
            Assert.True(again == null);
        }
    }
}
