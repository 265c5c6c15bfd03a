/*
 * Runs a wind-driven refinery and a campfire through their UI calls and the game loop. It checks
 * what each takes from the pouch, what it produces and what it saves. Slot builds one fuel or
 * input slot with its own image and text parts. Campfire builds a fire that adds wood in steps of
 * 2 up to 10, and steps one frame so the fire has started before use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class MachineTests : EconomyTest
    {
        private static Fuel Slot(Scriptable_Resource type)
        {
            return new Fuel { fuelType = type, imageFill = Ui<Image>("Fill"), icon = Ui<Image>("Icon"), text = Ui<TextMeshProUGUI>("Text") };
        }

        [Fact]
        public void WindRefineryTurnsLoadedStackIntoOutput()
        {
            Scriptable_Resource stone = Res(ResourceTypes.Stone);
            Scriptable_Resource lime = Res(ResourceTypes.Limestone);
            stone.burnStackAmount = 10;
            stone.burnTime = 1f;
            stone.refinesTo = lime;
            stone.refiningOutputAmount = 4;
            // With no bonus chance, one burnt stack yields exactly the 4 lime set above.
            lime.refiningBonusChance = 0;
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(stone, 25), C(lime, 0));
            RefineryController refinery = null;
            Engine.Build(() =>
            {
                refinery = Scenes.Wire(Ui<RefineryController>("Refinery"));
                refinery.fuelType = PowerSource.Wind;
                refinery.windFuel = new AutoFuel { burnSpeed = 1f };
                refinery.inputs = new[] { Slot(stone) };
                refinery.outputs = new[] { new Output { icon = Ui<Image>("OutIcon"), text = Ui<TextMeshProUGUI>("OutText"), hoverEffect = new GameObject("Hover"), outline = Ui<Image>("Outline") } };
                refinery.anims = new[] { refinery.gameObject.AddComponent<Animator>() };
            });
            Engine.Step(0.02f);
            refinery.OpenUI();

            // Loading input 0 takes one burn stack of 10 from the 25 stone, lights the refinery
            // and sets the animator's On flag.
            refinery.AddResource(0);
            Assert.True(refinery.lit);
            Assert.Equal(15, Amount(stone));
            Assert.True(refinery.anims[0].GetBool("On"));
            // 1.5 s passes the 1 s burn time at wind burn speed 1, so the stack is used up and the
            // output holds 4.
            Engine.Run(1.5f, 0.05f);

            Assert.False(refinery.lit);
            Assert.Equal(0, refinery.inputs[0].amount);
            Assert.Equal(4, refinery.outputs[0].curAmount);
            // Taking the output moves the 4 lime into the pouch, which held none before.
            refinery.TakeOutput(0);
            Assert.Equal(4, Amount(lime));
            NoExceptions();
        }
    
        private Interactable_Campfire Campfire(Scriptable_Resource wood)
        {
            Interactable_Campfire fire = null;
            Engine.Build(() =>
            {
                fire = Scenes.Wire(Ui<Interactable_Campfire>("Campfire"));
                fire.fuel = Slot(wood);
                fire.stepAmount = 2;
                fire.maxAmount = 10;
                fire.burnTime = 1;
                fire.fireLight = new[] { new GameObject("Flames") };
            });
            Engine.Step(0.02f);
            return fire;
        }

        [Fact]
        public void CampfireBurnsAddedFuelOutAndSavesItsState()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            wood.burnTime = 30f;
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 5));
            Interactable_Campfire fire = Campfire(wood);
            fire.Select();

            // One step adds 2 wood, leaving 3 of the 5 in the pouch.
            fire.AddCount();
            fire.ToggleOn();
            Assert.Equal(3, Amount(wood));
            Assert.True(fire.fireLight[0].activeSelf);
            // 32.5 s in 0.1 s steps is long enough for the loaded wood to burn out under these
            // settings.
            Engine.Run(32.5f, 0.1f);

            Assert.False(fire.lit);
            Assert.Equal(0, fire.fuel.amount);
            Assert.False(fire.fireLight[0].activeSelf);
            Assert.False(fire.lightButton.interactable);
            // Saving stores each fire's state under its position, so the entry is read back by
            // that same position.
            EventHandler.OnSaveRefineries();
            Assert.False(SaveManager.refineries[new SerializableVector3(fire.transform.position)].active);
        }

        [Fact]
        public void CampfireWithoutFuelDoesNotLight()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 0));
            Interactable_Campfire fire = Campfire(wood);

            // With no wood loaded, toggling on leaves the fire unlit, and the saved entry is
            // inactive too.
            fire.ToggleOn();
            EventHandler.OnSaveRefineries();

            Assert.False(fire.lit);
            Assert.False(SaveManager.refineries[new SerializableVector3(fire.transform.position)].active);
        }
    }
}
