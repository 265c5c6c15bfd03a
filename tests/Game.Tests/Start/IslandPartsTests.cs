/*
 * Drives small pieces of the island's UI and world through their event triggers and frames: radial
 * menu and cost slot hovers, the inventory's resource popup, the camera occlusion check after a
 * second play from the menu, and crops struck by the sword. InteractWithPlot places the game's
 * plot half a unit ahead of the player and interacts with it. SwingAt moves the player 1.5 units
 * back from that plot along the player's facing and attacks. The two share the plot's PlantZone,
 * so SwingAt needs a zone that InteractWithPlot produced.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's hovers, resource popup, camera occlusion and crops cut by the sword's swing, driven from `play`'s island.</summary>
    public class IslandPartsTests : IslandTest
    {
        /// <summary>A pointer event of the scene's EventSystem, as a hover sends it.</summary>
        private static PointerEventData Pointer => new PointerEventData(EventSystem.current);

        /// <summary>The game's farm plot half a step ahead of the player, who presses Interact at it; returns its plant zone.</summary>
        private static PlantZone InteractWithPlot()
        {
            Transform player = Player.Instance.transform;
            PlantZone zone = PlotTests.Plot(player.position + player.forward * 0.5f);
            PlotTests.InteractWith(zone);
            return zone;
        }

        /// <summary>The player steps back from the plot, out of its interaction's reach, and swings what is in hand at its crop.</summary>
        private static void SwingAt(PlantZone zone)
        {
            // The player is moved through the motor, frames run for 0.3 seconds before the attack,
            // and 1.5 seconds run after it before the caller checks the crop.
            PlayerInfo.motor.SetPosition(zone.transform.position - Player.Instance.transform.forward * 1.5f);
            Program.Run(0.3f);
            Program.Press("Attack");
            Program.Run(1.5f);
        }

        [Fact]
        public void ThePlantMenusBackButtonAndThePopupsCostSlotsAnswerTheHoverAndThePopupsCloseShutsIt()
        {
            Play();
            Player_ResourceManager.Instance.AddResource(Resources.Load<Scriptable_Resource>("BuildParts/Wheat"), 1, false);
            InteractWithPlot();
            RadialPlantingMenu plant = (RadialPlantingMenu)RadialMenu_Base.radialMenus[RadialMenuType.Plant];
            EventTrigger back = plant.transform.Find("Back").GetComponent<EventTrigger>();
            // The hover state of Back is read from the menu animator's hover bool, which must be
            // true on enter and false on exit.
            back.OnPointerEnter(Pointer);
            Assert.True(plant.anim.GetBool("hover"));
            back.OnPointerExit(Pointer);
            Assert.False(plant.anim.GetBool("hover"));
            plant.CloseMenu();

            Hotbar hotbar = Object.FindObjectOfType<Hotbar>();
            // The sword's popup is opened through the ItemPopupTests helpers; the first cost
            // slot's label is the parent of its hover text, hidden until entered and hidden again
            // on exit.
            ItemPopupTests.Shown(Resources.Load<ItemProfile>("Items/Sword"));
            CostSlot cost = ItemPopupTests.Open().costSlots[0];
            GameObject label = cost.hoverText.transform.parent.gameObject;
            Assert.False(label.activeSelf);
            cost.GetComponent<EventTrigger>().OnPointerEnter(Pointer);
            Assert.True(label.activeSelf);
            cost.GetComponent<EventTrigger>().OnPointerExit(Pointer);
            Assert.False(label.activeSelf);
            // Close is looked up as a direct child of the hotbar's popup menu, and clicking it
            // must deactivate the popup itself.
            Program.Click(hotbar.popupMenu.transform.Find("Close").gameObject);
            Assert.False(hotbar.popupMenu.gameObject.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void HoveringAResourceCountShowsItsPopup()
        {
            Play();
            InventoryUI inventory = InventoryUI.Instance;
            // Single requires exactly one wood entry; entering its container must show the popup
            // with the name Wood and the resource's description, and exiting must hide it.
            Cost wood = inventory.resources.Single(c => c.resource.itemName == ResourceTypes.Wood);
            Assert.False(inventory.resourcePopUp.activeSelf);
            wood.container.GetComponent<EventTrigger>().OnPointerEnter(Pointer);
            Assert.True(inventory.resourcePopUp.activeSelf);
            Assert.Equal("Wood", inventory.popUpName.text);
            Assert.Equal(wood.resource.description, inventory.popUpDescription.text);
            wood.container.GetComponent<EventTrigger>().OnPointerExit(Pointer);
            Assert.False(inventory.resourcePopUp.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void ScenerySeenBetweenTheCameraAndTheNewPlayerIsFoundAfterMainMenuThenPlayAndTheIntroAgainThrowsNothing()
        {
            Play();
            // Playing again through the menu makes the player checked below a new one, which the
            // motor then moves 10 along x and -10 along z.
            Assert.True(Program.Play(Program.ToMenu(), "Alpha"));
            // Away from where the first, destroyed player stood.
            PlayerInfo.motor.SetPosition(Player.Instance.transform.position + new Vector3(10f, 0f, -10f));
            Program.Run(0.3f);
            GameObject tree = new GameObject("Tree");
            // The tree is placed 30% of the way from the player to the camera, as a 2 by 4 by 2
            // box that is the occluder's only collider, so it stands between the two.
            tree.transform.position = Vector3.Lerp(Player.Instance.transform.position, Camera.main.transform.position, 0.3f);
            tree.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            Occluder occluder = tree.AddComponent<Occluder>();
            occluder.occlusionColliders = new Collider[] { tree.GetComponent<BoxCollider>() };
            Program.Run(0.5f);
            Assert.True(occluder.detected);

            // Moving it 30 units along x and -30 along z must clear the detection within half a
            // second.
            tree.transform.position += new Vector3(30f, 0f, -30f);
            Program.Run(0.5f);
            Assert.False(occluder.detected);

            // Returning to the menu and loading scene 0 replays the start, which must log no
            // exception in the following second.
            Program.ToMenu();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            Program.Run(1f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheSwordFromTheHotbarLeavesASproutButCutsTheRipeCropWhoseHarvestIsWalkedIntoThePouch()
        {
            Play();
            Scriptable_Resource wheat = Resources.Load<Scriptable_Resource>("BuildParts/Wheat");
            Player_ResourceManager.Instance.AddResource(wheat, 1, false);
            PlantZone zone = InteractWithPlot();
            RadialPlantingMenu menu = (RadialPlantingMenu)RadialMenu_Base.radialMenus[RadialMenuType.Plant];
            // Wheat is planted from the menu's button group, then the sword is equipped in slot 0
            // and selected; a swing at the young plant must leave it in place and not full grown.
            Program.Click(menu.plantButtonGroup.transform.Find("Wheat").gameObject);
            menu.CloseMenu();
            Player.Instance.EquipItem(DataBase_Manager.WeaponDB.GetItemByTrueName("Sword"), false, 0);
            Program.Press("Item1");
            SwingAt(zone);
            Assert.False(zone.plant.fullGrown);

            // Watering the soil and cutting the day to 0.1 minutes for one second of frames grows
            // the plant; the day length is set back to 24 before the checks.
            EventHandler.OnWaterSoil(zone.farmPlot.soil.gameObject);
            GameManager.Instance.skyTime.DayLengthInMinutes = 0.1f;
            Program.Run(1f);
            GameManager.Instance.skyTime.DayLengthInMinutes = 24f;
            Assert.True(zone.plant.fullGrown);
            // A swing at the ripe crop must clear the zone's plant, and half a second of walking
            // must leave the player with 20 wheat.
            SwingAt(zone);
            Assert.Null(zone.plant);
            Program.Walk(0.5f);
            Assert.Equal(20, Player_ResourceManager.Instance.GetResourceAmount(wheat));
            Assert.Equal("", errors);
        }
    }
}
