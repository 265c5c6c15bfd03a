/*
 * Exercises the farming loop on a single plot. The zone's interaction opens a radial planting
 * menu, and a seed button spends a seed and plants a crop. The crop grows with the game clock
 * while the soil is watered, and a harvest button drops the produce and returns the zone to
 * planting. Saving and loading plants, and the seed hover preview, are checked on the same setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class FarmTests : EconomyTest
    {
        private FarmPlot plot;
        private PlantZone zone;
        private PlantButton seedButton;
        private HarvestButton harvestButton;
        private Scriptable_Resource seeds;
        private Scriptable_Resource wheat;

        /// <summary>A watered-by-hand plot with one zone at (5, 0, 5), the planting and harvest menus, and 3 seeds.</summary>
        private void MakeFarm()
        {
            // A game day lasting one real minute runs 0.4 game hours per real second, so the 4 s
            // runs below cover 1.6 game hours.
            LoadIsland(8f, 1f);
            // Seeds use the Wheat resource asset and the harvest uses the Flour asset; the crop's
            // drop prefab is pointed at the latter.
            seeds = Res(ResourceTypes.Wheat);
            wheat = Res(ResourceTypes.Flour);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(seeds, 3), C(wheat, 0));
            Plant crop = Resources.Load<Plant>("Farm/Crops/Wheat");
            Set(crop.growthStages[1].drops[0].itemPrefab.GetComponent<Item_Pickup>(), "item", wheat);
            // PlantManager.crops is static, so it is emptied before the one crop is added, leaving
            // that crop as the only one listed.
            PlantManager.crops.Clear();
            PlantManager.crops.Add(crop);
            Engine.Build(() =>
            {
                GameObject plotGo = new GameObject("FarmPlot");
                plotGo.transform.position = new Vector3(5, 0, 5);
                plot = plotGo.AddComponent<FarmPlot>();
                plot.soil = plotGo.AddComponent<MeshRenderer>();
                GameObject zoneGo = new GameObject("Zone");
                zoneGo.transform.SetParent(plotGo.transform, false);
                zoneGo.AddComponent<MeshRenderer>();
                InteractableObject interact = zoneGo.AddComponent<InteractableObject>();
                interact.interactionColliders = new List<Collider> { null };
                zone = zoneGo.AddComponent<PlantZone>();
                zone.emptyZoneCollider = zoneGo.AddComponent<BoxCollider>();
                // Beginning the zone's interaction is what opens the planting inspection.
                interact.beginEvents.AddListener(zone.InspectPlantZone);
                // plantZones is private, so it is set by reflection.
                Set(plot, "plantZones", new[] { zone });

                RadialPlantingMenu plantMenu = Menu(RadialMenuType.Plant);
                seedButton = Button(plantMenu, crop);
                plantMenu.plantLastButton = Button(plantMenu, crop);
                RadialPlantingMenu harvestMenu = Menu(RadialMenuType.Harvest);
                harvestButton = Ui<HarvestButton>("Harvest");
                harvestButton.transform.SetParent(harvestMenu.transform);
                harvestButton.radialMenu = harvestMenu;
            });
            // One step so the plot, zone and menus run their start-up before the tests act.
            Engine.Step(0.02f);
        }

        private static RadialPlantingMenu Menu(RadialMenuType type)
        {
            RadialPlantingMenu menu = Ui<RadialPlantingMenu>(type + "Menu");
            // menuType is private. The tests look the menu up by this type in
            // RadialMenu_Base.radialMenus.
            Set(menu, "menuType", type);
            return menu;
        }

        private PlantButton Button(RadialPlantingMenu menu, Plant crop)
        {
            PlantButton button = Ui<PlantButton>("Seed");
            button.transform.SetParent(menu.transform);
            button.radialMenu = menu;
            button.plant = seeds;
            button.prefab = crop;
            button.anim = button.gameObject.AddComponent<Animator>();
            button.canPlantHover = new GameObject("Hover");
            return button;
        }

        [Fact]
        public void PlantedSeedGrowsWhileWateredAndHarvestDropsAtThePlot()
        {
            MakeFarm();
            zone.interactObj.BeginInteraction();
            Assert.True(RadialMenu_Base.radialMenus[RadialMenuType.Plant].gameObject.activeSelf);

            seedButton.Plant();
            // One of the 3 seeds is spent.
            Assert.Equal(2, Amount(seeds));
            Plant plant = zone.plant;
            Assert.NotNull(plant);
            Assert.Equal(RadialMenuType.Harvest, zone.interactObj.requestedMenu);
            // The burden hour is 2 while a crop stands; harvesting resets it to 0 below.
            Assert.Equal(2f, plot.burden.hour);

            EventHandler.OnWaterSoil(plot.soil.gameObject);
            Engine.Run(4f, 0.05f);
            Assert.True(plant.fullGrown);
            Assert.True(plant.growthStages[1].obj.activeSelf);
            Assert.False(plant.growthStages[0].obj.activeSelf);

            // Ending and beginning the interaction again reopens the zone with the harvest menu it
            // now requests.
            zone.interactObj.EndInteraction();
            zone.interactObj.BeginInteraction();
            harvestButton.Harvest();
            Engine.Step(0.02f);

            Assert.Null(zone.plant);
            Assert.Equal(RadialMenuType.Plant, zone.interactObj.requestedMenu);
            Assert.Equal(0f, plot.burden.hour);
            Item_Pickup[] drops = Object.FindObjectsOfType<Item_Pickup>();
            // Two drops, both at the plot's position (5, 0, 5).
            Assert.Equal(2, drops.Length);
            Assert.All(drops, d => Assert.Equal(new Vector3(5, 0, 5), d.transform.position));
        }

        [Fact]
        public void DryPlotStopsGrowthAndSavedCropIsReplantedOnLoad()
        {
            MakeFarm();
            zone.interactObj.BeginInteraction();
            seedButton.Plant();
            // Without watering, the 4 s (1.6 game hours) leave the crop at stage 0.
            Engine.Run(4f, 0.05f);
            Assert.Equal(0, zone.plant.stageNum);

            EventHandler.OnSavePlants();
            PlantSaveData saved = SaveManager.playerCrops.crops.Find(c => c.zoneName == "Zone");
            Assert.Equal("Wheat", saved.plantName);
            // The saved stage is raised to 1 and the zone is cleared by harvesting, so loading
            // must replant a full-grown crop.
            saved.stage = 1;
            zone.HarvestCrop(zone.transform);
            EventHandler.OnLoadPlants(saved);
            Engine.Step(0.02f);

            Assert.True(zone.plant.fullGrown);
            Assert.Equal(RadialMenuType.Harvest, zone.interactObj.requestedMenu);
        }

        [Fact]
        public void HoveringASeedHeldInThePouchPreviewsTheCropAtTheZone()
        {
            MakeFarm();
            zone.interactObj.BeginInteraction();
            // The hover comes after the zone's interaction began, so the preview is placed at that
            // zone.
            seedButton.OnPointerEnter(new PointerEventData(EventSystem.current));

            Assert.NotNull(seedButton.previewObject);
            Assert.Equal(new Vector3(5, 0, 5), seedButton.previewObject.transform.position);
        }
    }
}
