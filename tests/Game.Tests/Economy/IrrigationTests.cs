/*
 * Builds farm plots, a water tower, a well, a windmill and a watering can in an island scene. It
 * checks how water moves between them, both on the game clock and through direct calls. Plot
 * builds one plot with a single plant zone inside Engine.Build.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class IrrigationTests : EconomyTest
    {
        private static T At<T>(string name, Vector3 pos) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.position = pos;
            return go.AddComponent<T>();
        }

        private static FarmPlot Plot(Vector3 pos)
        {
            FarmPlot plot = null;
            Engine.Build(() =>
            {
                plot = At<FarmPlot>("Plot", pos);
                plot.soil = plot.gameObject.AddComponent<MeshRenderer>();
                plot.rangeHandler = plot.gameObject.AddComponent<RangeIndicatorHandler>();
                PlantZone zone = At<PlantZone>("Zone", pos);
                zone.interactObj = zone.gameObject.AddComponent<InteractableObject>();
                zone.interactObj.interactionColliders.Add(null);
                zone.emptyZoneCollider = zone.gameObject.AddComponent<BoxCollider>();
                Set(plot, "plantZones", new[] { zone });
            });
            return plot;
        }

        [Fact]
        public void TowerWatersPlotsInRangeHourlyAndWellWithWindmillKeepsItFull()
        {
            LoadIsland(8.5f, 1f);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            // The plots stand 10 and 40 units from the tower, and only the near one is inside its
            // range.
            FarmPlot near = Plot(new Vector3(0, 0, 10));
            FarmPlot far = Plot(new Vector3(0, 0, 40));
            WaterTower tower = At<WaterTower>("Tower", Vector3.zero);
            tower._waterLevel = 2;
            tower.waterCycle = new TimeData(0, 0, 0, 1f);

            // With a one-minute day, 1.5 s takes the clock from 8:30 to about 9:06, past one hour
            // mark. One water is spent and the near plot is watered.
            Engine.Run(1.5f, 0.05f);
            Assert.Equal(1, tower.waterLevel);
            Assert.False(near.isDry);
            Assert.True(far.isDry);

            // 2.5 s is one more game hour, to about 10:06, which spends the last water.
            Engine.Run(2.5f, 0.05f);
            Assert.Equal(0, tower.waterLevel);

            // Once a well and a windmill stand near the tower, it reads full at once, with no time
            // run.
            At<WaterSource>("Well", new Vector3(5, 0, 0));
            At<Windmill>("Windmill", new Vector3(-5, 0, 0));
            Assert.Equal(tower.maxWater, tower.waterLevel);
            NoExceptions();
        }
    
        [Fact]
        public void CanFilledAtWellWatersSoilItTouchesAndEmptiesIntoTower()
        {
            LoadIsland(8.5f, 30f);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0));
            FarmPlot plot = Plot(new Vector3(0, 0, 50));
            // The box collider gives the plot a body for the can's trigger to touch.
            plot.gameObject.AddComponent<BoxCollider>();
            WateringCan can = At<WateringCan>("Can", new Vector3(0, 0, 100));
            can.maxWater = 5;
            can.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            WaterSource well = At<WaterSource>("Well", new Vector3(0, 0, 200));
            Engine.Step(0.02f);
            Assert.True(plot.isDry);

            // The well fills the can to its maximum of 5, even though it stands 100 units away.
            well.RefillContainer();
            Assert.Equal(5, can.currentWater);
            can.transform.position = plot.transform.position;
            Engine.Run(0.1f);
            Assert.False(plot.isDry);

            WaterTower tower = At<WaterTower>("Tower", new Vector3(0, 0, 300));
            tower._waterLevel = 0;
            // The tank takes all 5 from the can, so watering the soil had used none of it.
            tower.RefillTank();
            Assert.Equal(5, tower.waterLevel);
            Assert.Equal(0, can.currentWater);
        }
    }
}
