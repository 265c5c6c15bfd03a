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
            go.SetActive(false);
            Food food = go.AddComponent<Food>();
            food.resource = r;
            r.itemProfile = ScriptableObject.CreateInstance<ItemProfile>();
            r.itemProfile.item = food;
            return r;
        }

        private static ItemSlot SlotPrefab()
        {
            GameObject go = new GameObject("Slot");
            go.SetActive(false);
            ItemSlot slot = go.AddComponent<ItemSlot>();
            slot.icon = go.AddComponent<Image>();
            return slot;
        }

        [Fact]
        public void PantryDropsEveryFoodThatRanOutWhileItWasAway()
        {
            Scriptable_Resource bread = FoodRes(ResourceTypes.Bread);
            Scriptable_Resource banana = FoodRes(ResourceTypes.Banana);
            Scriptable_Resource pumpkin = FoodRes(ResourceTypes.Pumpkin);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(bread, 2), C(banana, 1), C(pumpkin, 1), C(wood, 0));
            PantryController pantry = null;
            Engine.Build(() =>
            {
                pantry = Ui<PantryController>("Pantry");
                pantry.foodItems = new List<Scriptable_Resource> { bread, banana, pumpkin };
                pantry.foodList = new List<ItemSlot>();
                pantry.uiParent = new GameObject("UI");
                pantry.emptyText = new GameObject("Empty");
                pantry.slotPrefab = SlotPrefab();
                pantry.foodListParent = new GameObject("List").transform;
                pantry.anim = pantry.gameObject.AddComponent<Animator>();
            });
            Engine.Step(0.02f);
            pantry.OpenUI();
            Engine.Step(0.02f);
            Assert.Equal(3, pantry.foodListParent.childCount);

            pantry.gameObject.SetActive(false);
            inventory.RemoveResource(banana, 1);
            inventory.RemoveResource(pumpkin, 1);
            pantry.gameObject.SetActive(true);
            inventory.AddResource(wood, 5);
            Engine.Step(0.02f);

            Assert.Equal(new[] { bread.itemProfile }, pantry.foodList.ConvertAll(s => s.item));
            Assert.Equal(1, pantry.foodListParent.childCount);
            Assert.False(pantry.emptyText.activeSelf);
        }
    
        private static ItemProfile Shield(string name, ItemEquipType type, params Cost[] cost)
        {
            ItemProfile item = ScriptableObject.CreateInstance<ItemProfile>();
            item.name = name;
            item.description = name;
            item.itemGroup = ItemGroup.Shield;
            item.equipType = type;
            item.craftingCost = cost;
            item.stats = new Stat[0];
            return item;
        }

        private ItemPopupMenu Popup()
        {
            ItemPopupMenu popup = Ui<ItemPopupMenu>("ItemPopup");
            Set(popup, "menuType", RadialMenuType.ItemPopup);
            popup.slotPrefab = SlotPrefab();
            popup.slotParent = new GameObject("Slots").transform;
            popup.title = Ui<TMPro.TextMeshProUGUI>("Title");
            popup.description = Ui<TMPro.TextMeshProUGUI>("Description");
            popup.colorBanners = new Image[0];
            popup.statSlots = new GameObject[0];
            popup.abilitySlots = new GameObject[0];
            popup.unlockedAbilitySlots = new GameObject[0];
            popup.costSlots = new[] { Slot() };
            popup.costSlotsParent = new GameObject("Costs");
            popup.buyButton = Ui<Button>("Buy");
            popup.buyButton.onClick.AddListener(popup.UnlockWeapon);
            popup.takeButton = Ui<Button>("Take");
            popup.displayButton = new GameObject("Display");
            popup.dragText = new GameObject("DragText");
            popup.unlockEffect = Ui<ParticleSystem>("UnlockEffect");
            return popup;
        }

        private WeaponDataBase Weapons(params (ItemProfile item, bool unlocked)[] items)
        {
            WeaponDataBase weapons = ScriptableObject.CreateInstance<WeaponDataBase>();
            weapons.weapons = new ItemEntry();
            foreach ((ItemProfile item, bool unlocked) in items)
            {
                weapons.weapons.Add(item, new WeaponDBInfo(unlocked, false));
            }
            db.weaponDB = weapons;
            return weapons;
        }

        [Fact]
        public void StorageChestListsUnlockedItemsAndClickOpensTheirPopup()
        {
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            ItemProfile owned = Shield("Buckler", ItemEquipType.Combat);
            WeaponDataBase weapons = Weapons((owned, true), (Shield("Tower Shield", ItemEquipType.Combat), false));
            ItemStorageController chest = null;
            ItemPopupMenu popup = null;
            Engine.Build(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                popup = Popup();
                chest = Ui<ItemStorageController>("Chest");
                chest.popupMenu = popup;
                chest.storagePages = new[] { new ItemPage { includedItems = new[] { ItemGroup.Shield } } };
                chest.pageParents = new[] { new GameObject("Page").transform };
                chest.slotPrefab = SlotPrefab();
                chest.dataBase = weapons;
                chest.canvasParentGroup = new GameObject("Canvas");
            });

            chest.OpenUI();
            Assert.Single(chest.itemSlots);
            chest.itemSlots[0].OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Buckler", popup.title.text);
            Assert.True(popup.displayButton.activeSelf);
            Assert.True(popup.dragText.activeSelf);
        }

        [Fact]
        public void BuyingWorldItemUnlocksItAndDiscoveredItemIsTakenForFree()
        {
            LoadIsland(10f, 30f);
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            MakeWorld(50, C(gold, 100));
            ItemProfile sword = Shield("Tower Shield", ItemEquipType.Combat, C(gold, 60));
            ItemProfile relic = Shield("Relic", ItemEquipType.Disover);
            Weapons((sword, false), (relic, false));
            List<ItemProfile> unlocked = new List<ItemProfile>();
            EventHandler.UnlockItem += i => unlocked.Add(i);
            ItemPopupMenu popup = null;
            InteractableObject stand = null;
            DiscoverItem found = null;
            Engine.Build(() =>
            {
                popup = Popup();
                stand = Ui<InteractableObject>("Stand");
                stand.requestedMenu = RadialMenuType.ItemPopup;
                WorldItem shown = stand.gameObject.AddComponent<WorldItem>();
                shown.thisItem = sword;
                stand.beginEvents.AddListener(shown.Selectitem);
                found = Ui<DiscoverItem>("Relic");
                found.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
                found.thisItem = relic;
                found.destroyOnLoad = new GameObject[0];
            });
            Engine.Step(0.02f);

            stand.BeginInteraction();
            Assert.True(popup.buyButton.gameObject.activeSelf);
            Assert.True(popup.buyButton.interactable);
            popup.buyButton.onClick.Invoke();
            found.Selectitem();

            Assert.Equal(40, Amount(gold));
            Assert.Equal(new[] { sword, relic }, unlocked);
            Assert.Contains("Tower Shield Unlocked", Notices());
            Assert.True(popup.dragText.activeSelf);
            DiscoverItem again = Ui<DiscoverItem>("Relic again");
            again.thisItem = relic;
            again.destroyOnLoad = new GameObject[0];
            Engine.Step(0.02f);
            Assert.True(again == null);
        }
    }
}
