/*
 * Checks buying the next backpack from a vendor. The player holds 300 gold, and the added level
 * costs 250 gold for a cap of 100 and 5 hotbar items. Pressing buy is expected to raise the level,
 * leave 50 gold, attach the new pack model, post an "Unlocked" notice and empty the vendor's
 * preview holder.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class BackpackTests : EconomyTest
    {
        [Fact]
        public void BuyingNextBackpackChargesAndRaisesCapAndHotbar()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(20, C(gold, 300), C(wood, 20));
            // This keeps the world's first level and adds one costing 250 gold, so the purchase
            // leaves 300 − 250 = 50.
            db.backPackLevels = new[] { db.backPackLevels[0], Pack(100, 5, C(gold, 250)) };
            BackpackVendor vendor = null;
            Engine.Build(() =>
            {
                vendor = Scenes.Wire(Ui<BackpackVendor>("BackpackVendor"));
                vendor.highlight = vendor.gameObject.AddComponent<CheddarHighlight>();
                vendor.interactor = vendor.gameObject.AddComponent<InteractableObject>();
                // The button is wired to PurchaseBackpack here, so invoking onClick below takes
                // the same path a click would.
                vendor.buyButton.onClick.AddListener(vendor.PurchaseBackpack);
                vendor.costSlots = new[] { Slot() };
            });
            Engine.Step(0.02f);
            vendor.OpenUI();
            Assert.True(vendor.buyButton.interactable);

            vendor.buyButton.onClick.Invoke();
            Engine.Step(0.02f);

            Assert.Equal(1, player.backPackLvl);
            Assert.Equal(50, Amount(gold));
            Assert.Equal(100, inventory.maxAmount);
            Assert.Equal(5, player.items.Count);
            Assert.Contains("Backpack100(Clone)", player.backPackHolder.GetChild(0).name);
            Assert.Contains(" Unlocked", Notices()[0]);
            Assert.Equal(0, vendor.prefabHolder.childCount);
        }
    }
}
