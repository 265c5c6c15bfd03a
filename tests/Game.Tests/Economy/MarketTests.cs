/*
 * Checks two shops paid in gold. One is a resource box that buys and sells wood in counted steps.
 * The other is a vendor panel that sells an item once and equips it. Prices and stack sizes are
 * set on the loaded resource assets before the world is built.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class MarketTests : EconomyTest
    {
        [Fact]
        public void MarketBoxBuysAndSellsInStackSteps()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            // Counts move in steps of 10 wood, bought at 2 gold and sold at 1 each.
            wood.stackAmount = 10;
            wood.maxStackAmount = 50;
            wood.buyPrice = 2f;
            wood.sellPrice = 1f;
            MakeWorld(50, C(gold, 70), C(wood, 5));
            ResourceBox box = null;
            Engine.Build(() =>
            {
                box = Scenes.Wire(Ui<ResourceBox>("WoodBox"));
                box.thisResource = wood;
                box.currency = gold;
                box.buyButton.onClick.AddListener(box.Buy);
                box.sellButton.onClick.AddListener(box.Sell);
            });
            Engine.Step(0.02f);
            box.Select();

            box.AddCount();
            box.AddCount();
            // After two steps the count is 30, and with only 5 wood held, selling that many is not
            // offered.
            box.StopCounting();
            Assert.False(box.sellButton.interactable);
            // Buying 30 wood costs 60 gold. Wood goes from 5 to 35 and gold from 70 to 10, which
            // is too little for another 60.
            box.buyButton.onClick.Invoke();
            Assert.Equal(35, Amount(wood));
            Assert.Equal(10, Amount(gold));
            Assert.False(box.buyButton.interactable);

            // One step down brings the count to 20. Selling 20 at 1 gold each leaves 15 wood and
            // raises gold to 30.
            box.RemoveCount();
            box.StopCounting();
            box.sellButton.onClick.Invoke();
            Assert.Equal(15, Amount(wood));
            Assert.Equal(30, Amount(gold));
            Assert.Equal("Sell for 20 <sprite index=0>", box.sellText.text);
        }
    
        [Fact]
        public void OldVendorPanelChargesOnceAndHandsTheItemOver()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            MakeWorld(50, C(gold, 100));
            EquipItem_Base offer = ScriptableObject.CreateInstance<EquipItem_Base>();
            // A buy-type offer that costs 30 of the 100 gold held.
            offer.equipType = ItemEquipType.Buy;
            offer.craftingCost = new[] { C(gold, 30) };
            GameObject model = new GameObject("Lantern");
            // The model stays inactive, and the player is handed a clone of it.
            model.SetActive(false);
            Equipable lantern = model.AddComponent<Equipable>();
            lantern.activationSource = ActivationType.None;
            ItemProfile profile = ScriptableObject.CreateInstance<ItemProfile>();
            profile.item = lantern;
            Set(player, "snapPoints", new[] { new ItemSnapPoint { holdType = lantern.holder, follower = new GameObject("Hand").transform } });
            GameObject stand = new GameObject("Stand");
            Vendor_Item panel = null;
            Engine.Build(() =>
            {
                panel = Scenes.Wire(Ui<Vendor_Item>("Panel"));
                panel.transform.SetParent(stand.transform);
                panel.thisItem = offer;
                panel.newEquipObject = profile;
                panel.equipButtons = new[] { Ui<Button>("Buy").gameObject, Ui<Button>("Craft").gameObject, Ui<Button>("Equip").gameObject };
                GameObject cost = new GameObject("Cost");
                new GameObject("Frame").transform.SetParent(cost.transform);
                Ui<Image>("Icon").transform.SetParent(cost.transform);
                Ui<TextMeshProUGUI>("Amount").transform.SetParent(cost.transform);
                panel.costSlots = new[] { cost };
            });
            Engine.Step(0.02f);

            // With 100 gold held, the buy button is enabled.
            panel.TurnOnItem();
            Assert.True(panel.equipButtons[0].GetComponent<Button>().interactable);
            panel.EquipItem();
            Engine.Step(0.02f);

            Assert.Equal(70, Amount(gold));
            Assert.True(offer.unlocked);
            // The third held item is the clone of the lantern model.
            Assert.Equal("Lantern(Clone)", player.items[2].worldItem.name);
            // Unity's == reports a destroyed object as null, so this checks that the stand holding
            // the panel was destroyed.
            Assert.True(stand == null);
        }
    }
}
