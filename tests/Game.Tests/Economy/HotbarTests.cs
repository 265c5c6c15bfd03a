/*
 * Moves bread from the pouch onto the first hotbar slot, then eats it through the hotbar input
 * action. It checks the pouch count, the slot's stack text, health and hunger. The hotbar and its
 * three wired slots are built before EquipFood is called.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class HotbarTests : EconomyTest
    {
        [Fact]
        public void FoodPutOnHotbarIsEatenFromItsSlot()
        {
            Scriptable_Resource bread = Res(ResourceTypes.Bread);
            bread.slotStackAmount = 10;
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(bread, 3));
            GameObject template = new GameObject("BreadItem");
            template.SetActive(false);
            Food food = template.AddComponent<Food>();
            food.resource = bread;
            food.activationSource = ActivationType.UseOnSelect;
            food.instantHeal = 20;
            food.hungerFill = 30;
            ItemProfile profile = ScriptableObject.CreateInstance<ItemProfile>();
            profile.item = food;
            food.item = profile;
            Transform hand = new GameObject("Hand").transform;
            // The snap point's hold type matches the food's holder, which gives the equipped bread
            // a hand to follow.
            Set(player, "snapPoints", new[] { new ItemSnapPoint { holdType = food.holder, follower = hand } });
            player.health.HP = 50;
            player.hunger = 0;
            Hotbar hotbar = null;
            Engine.Build(() =>
            {
                hotbar = Scenes.Wire(Ui<Hotbar>("Hotbar"));
                hotbar.gameObject.AddComponent<AudioSource>();
                hotbar.colorOverHP = new Gradient();
                hotbar.popupMenu = Ui<ItemPopupMenu>("Popup");
                hotbar.roll = Ui<AbilitySlot>("Roll");
                for (int i = 0; i < 3; i++)
                {
                    ItemSlot slot = Scenes.Wire(Ui<ItemSlot>("Slot" + i));
                    slot.transform.SetParent(hotbar.slotHolder.transform);
                }
            });

            // Two of the three breads go to the slot, leaving one in the pouch when the hotbar is
            // left out of the count.
            player.EquipFood(profile, 2);
            Assert.Equal(1, Amount(bread, false));
            Assert.Same(profile, hotbar.itemSlots[0].item);
            Assert.Equal("2", hotbar.itemSlots[0].stackCountText.text);

            InputAction use = new InputAction("UseHotbarSelection", InputActionType.Button);
            use.started += player.OnUseHotbarSelection;
            use.Enable();
            use.Raise(1f);

            // Eating one bread adds its 20 heal to the 50 HP and its 30 fill to the zero hunger.
            // It also drops the slot count from 2 to 1.
            Assert.Equal(70, player.health.HP);
            Assert.Equal(30, player.hunger);
            Assert.Equal("1", hotbar.itemSlots[0].stackCountText.text);
            Assert.Equal("70", hotbar.healthHoverText.text);
        }
    }
}
