/*
 * Plants and harvests farm plots by the route a player takes: Interact at a plot opens a radial
 * menu, and its buttons are clicked. Plot builds a plot from BuildingManager's Farm entry,
 * InteractWith walks up to the plot and presses Interact, and Menu fetches the shared radial menu
 * of a given type. SecondUseTests reuses Plot and InteractWith. PlayWithWheat sets the wheat
 * field, which the tests read to check the pouch count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>Farm plots on the island: the Interact action opens a plot's Plant menu, whose seed buttons plant; a grown crop opens the Harvest menu, whose button harvests it.</summary>
    public class PlotTests : IslandTest
    {
        private Scriptable_Resource wheat;

        /// <summary>The island with 3 wheat in the pouch.</summary>
        private void PlayWithWheat()
        {
            Play();
            wheat = Resources.Load<Scriptable_Resource>("BuildParts/Wheat");
            Player_ResourceManager.Instance.AddResource(wheat, 3, false);
        }

        /// <summary>The game's farm plot placed at the spot; returns its plant zone.</summary>
        internal static PlantZone Plot(Vector3 spot)
        {
            // The Farm entry is cast to FarmTerrain, so any other type there throws an
            // InvalidCastException.
            FarmTerrain plot = Object.Instantiate((FarmTerrain)BuildingManager.constructLibrary["Farm"], spot, Quaternion.identity);
            // A style has to be chosen before PlaceDown, which is given it.
            plot.currentStyle = plot.styleLibrary.styles[0];
            plot.PlaceDown(plot.currentStyle, false);
            return plot.GetComponentInChildren<PlantZone>();
        }

        /// <summary>The player steps up to the plot, facing it, and presses Interact.</summary>
        internal static void InteractWith(PlantZone zone)
        {
            // The player is set 0.5 m behind the zone along its own forward, so the zone lies just
            // ahead.
            PlayerInfo.motor.SetPosition(zone.transform.position - Player.Instance.transform.forward * 0.5f);
            Program.Run(0.3f);
            Program.Press("Interact");
        }

        /// <summary>
        /// The menus are shared instances, looked up by type and cast without any check.
        /// </summary>
        private static RadialPlantingMenu Menu(RadialMenuType type) => (RadialPlantingMenu)RadialMenu_Base.radialMenus[type];

        [Fact]
        public void APlotIsPlantedFromThePlantMenuAndTheGrownCropHarvestedFromTheHarvestMenu()
        {
            PlayWithWheat();
            Transform player = Player.Instance.transform;
            PlantZone zone = Plot(player.position + player.forward * 0.5f);
            InteractWith(zone);
            Assert.True(Menu(RadialMenuType.Plant).gameObject.activeSelf);
            Program.Click(Menu(RadialMenuType.Plant).plantButtonGroup.transform.Find("Wheat").gameObject);
            Assert.Equal("Wheat(Clone)", zone.plant.name);
            // Planting costs one wheat: 3 − 1 = 2.
            Assert.Equal(2, Player_ResourceManager.Instance.GetResourceAmount(wheat));

            // The soil is watered through the event, and the day is shortened to 0.1 minutes so
            // the crop grows within a second.
            EventHandler.OnWaterSoil(zone.farmPlot.soil.gameObject);
            GameManager.Instance.skyTime.DayLengthInMinutes = 0.1f;
            // Moving 10 m away means no interaction is current when growth is checked.
            PlayerInfo.motor.SetPosition(player.position + new Vector3(10f, 0f, 0f));
            Program.Run(1f);
            Assert.True(zone.plant.fullGrown);
            Assert.Null(InteractionManager.currentInteraction);

            InteractWith(zone);
            RadialPlantingMenu harvest = Menu(RadialMenuType.Harvest);
            Assert.True(harvest.gameObject.activeSelf);
            Assert.Equal("Ready to harvest.", harvest.infoText.text);
            Program.Click(harvest.GetComponentInChildren<HarvestButton>().gameObject);
            Assert.Null(zone.plant);
            // Harvesting drops two wheat pickups.
            Assert.Equal(new[] { "WheatPickup(Clone)", "WheatPickup(Clone)" }, Object.FindObjectsOfType<Item_Pickup>().Select(p => p.name));
            // Afterwards the plot asks for the Plant menu again.
            Assert.Equal(RadialMenuType.Plant, zone.interactObj.requestedMenu);
            Assert.Equal("", errors);
        }

        [Fact]
        public void APlantAllButtonPlantsThePlotAndThePlantLastButtonDoesSoAgainOnTheNextPlot()
        {
            PlayWithWheat();
            Transform player = Player.Instance.transform;
            PlantZone first = Plot(player.position + player.forward * 0.5f);
            PlantZone next = Plot(player.position + new Vector3(5f, 0f, 0f));
            InteractWith(first);
            Program.Click(Menu(RadialMenuType.Plant).plantAllButtonGroup.transform.Find("Wheat").gameObject);
            Assert.Equal("Wheat(Clone)", first.plant.name);

            InteractWith(next);
            // The quick button repeats the last planting on the next plot.
            Program.Click(Menu(RadialMenuType.Plant).quickButton);
            Assert.Equal("Wheat(Clone)", next.plant.name);
            // Two plots use one wheat each: 3 − 1 − 1 = 1.
            Assert.Equal(1, Player_ResourceManager.Instance.GetResourceAmount(wheat));
            Assert.Equal("", errors);
        }
    }
}
