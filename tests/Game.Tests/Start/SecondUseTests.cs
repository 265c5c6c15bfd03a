/*
 * Uses the island's items and menus a second time, after a first use, a reload or a menu switch,
 * and checks that they still work. Several tests assemble level objects in code inside
 * Engine.Build, among them a weapon rack and a vendor with its trader. Others reuse helpers from
 * ItemKindsTests, PlotTests and BuildingJobs.BuildWorld. OpenSwordOnShow is called twice by the
 * reload test and checks that the popup it opens is the hotbar's own.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's items and menus at their second use: the hammer's next charge, the rack, the vendor, the popup after a reload, plant-all, the soil, a stale target.</summary>
    public class SecondUseTests : IslandTest
    {
        [Fact]
        public void TheHammerChargesItsSwingAgainAfterTheFirst()
        {
            Play();
            Program.Run(0.5f);
            Health enemy = ItemKindsTests.Enemy(1.5f);
            Player.Instance.EquipItem(Resources.Load<ItemProfile>("Items/Hammer"), false, 0);
            Program.Press("Item1");
            // hp takes the values 70 and then 40 before 10 fails the test, so exactly two swings
            // happen, each expected to take 30 HP.
            for (int hp = 70; hp >= 40; hp -= 30)
            {
                Program.Action("Attack").Raise(1f);
                // Attack is held for 1.5 s, which charges the swing before release.
                Program.Run(1.5f);
                Program.Action("Attack").Raise(0f);
                Assert.Equal(hp, enemy.HP);
                Program.Run(1f);
                // The player must be grounded again before the next charge starts.
                Assert.Equal(States.Grounded, PlayerInfo.playerState);
            }
            Assert.Equal("", errors);
        }

        [Fact]
        public void ARackHangsEachOfTheNewWeaponsPickedFromItsList()
        {
            Play();
            // The five profiles are loaded by name from Items/.
            ItemProfile[] weapons = new[] { "Bow", "Hammer", "Shield", "FishingRod", "WateringCan" }.Select(n => Resources.Load<ItemProfile>("Items/" + n)).ToArray();
            foreach (ItemProfile weapon in weapons)
            {
                // Each weapon is unlocked, so the rack can list it.
                DataBase_Manager.UnlockWeapon(weapon);
            }
            ItemPopupMenu popup = (ItemPopupMenu)RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup];
            WeaponRackController rack = null;
            Engine.Build(() =>
            {
                rack = new GameObject("Rack").AddComponent<WeaponRackController>();
                rack.dataBase = DataBase_Manager.WeaponDB;
                rack.canvasParentGroup = new GameObject("Canvas");
                rack.popupMenu = popup;
                rack.occluder = new GameObject("House").AddComponent<Occluder>();
                rack.slotPrefab = popup.slotPrefab;
                // Pages and their parent transforms are paired by index.
                rack.storagePages = new[] { ItemGroup.Misc, ItemGroup.Shield };
                rack.pageParents = new[] { new GameObject("Misc").transform, new GameObject("Shields").transform };
                // There is one hook per weapon, in the same order, and displayItems has the same
                // length, so DisplayItem(i) fills slot i.
                rack.displayPoints = weapons.Select(w => new GameObject(w.name + " Hook").transform).ToArray();
                rack.displayItems = new WorldItem[weapons.Length];
            });
            rack.OpenUI();
            for (int i = 0; i < weapons.Length; i++)
            {
                // A left click on the slot holding weapon i must open the popup.
                rack.itemSlots.First(s => s.item == weapons[i]).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
                Assert.True(popup.gameObject.activeSelf);
                rack.DisplayItem(i);
                Assert.Same(weapons[i], rack.displayItems[i].thisItem);
                // The shown item must hang from hook i.
                Assert.Same(rack.displayPoints[i], rack.displayItems[i].transform.parent);
            }
            Assert.Equal("", errors);
        }

        [Fact]
        public void AVendorsSwordOpensThePopupThatBuysIt()
        {
            Play();
            ItemProfile sword = Resources.Load<ItemProfile>("Items/Sword");
            // The pouch gets 10 iron shards and 5 wood. The wood check at the end expects buying
            // the sword to use up all 5.
            Player_ResourceManager.Instance.AddResource(Resources.Load<Scriptable_Resource>("BuildParts/IronShards"), 10, false);
            Player_ResourceManager.Instance.AddResource(Resources.Load<Scriptable_Resource>("BuildParts/Wood"), 5, false);
            Transform player = Player.Instance.transform;
            Transform spot = new GameObject("Spot").transform;
            spot.position = player.position + player.forward * 0.5f;
            Vendor vendor = null;
            Engine.Build(() =>
            {
                vendor = new GameObject("Vendor").AddComponent<Vendor>();
                // One weapon group spawns at the spot and offers only the sword.
                vendor.vendorItems = new VendorItemGroups { { VendorItemType.Weapon, new ItemGroupWrapper { spawnLocations = new[] { spot }, groups = new[] { new ItemVendorGroup { items = new[] { sword } } } } } };
                vendor.npcScript = new GameObject("Trader").AddComponent<NPC>();
                vendor.npcScript.npcProfile = ScriptableObject.CreateInstance<NPCProfile>();
                // "[item]" in the sentence is replaced by the item's name, giving "Enjoy the
                // Sword!".
                vendor.npcScript.npcProfile.purchaseSentences = new[] { "Enjoy the [item]!" };
                vendor.npcScript.npcUI = Scenes.Wire(new GameObject("TraderUI").AddComponent<NPCUI>());
                // The trader's dialogue starts hidden.
                vendor.npcScript.npcUI.uiDialogueGroup.SetActive(false);
            });
            // The level-info load event is raised directly, after the vendor exists, and before
            // Interact reaches the spot.
            EventHandler.OnLoadMiscLevelInfo();
            Program.Run(0.3f);
            Program.Press("Interact");

            ItemPopupMenu popup = (ItemPopupMenu)RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup];
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("Sword", popup.title.text);
            Program.Click(popup.buyButton.gameObject);
            Assert.True(DataBase_Manager.WeaponDataBase[sword].unlocked);
            Assert.Equal(0, Wood);
            Assert.Equal("Enjoy the Sword!", vendor.npcScript.npcUI.remarkSentence.text);
            Assert.Equal("", errors);
        }

        /// <summary>A sword on show a step ahead of the player, Interact at it, and the item popup it opens, the hotbar's own.</summary>
        private static ItemPopupMenu OpenSwordOnShow()
        {
            Transform player = Player.Instance.transform;
            // The display is placed 0.5 m ahead, within reach of the Interact press.
            Object.Instantiate(Resources.Load<GameObject>("Items/SwordDisplay"), player.position + player.forward * 0.5f, Quaternion.identity);
            Program.Run(0.3f);
            Program.Press("Interact");
            ItemPopupMenu popup = (ItemPopupMenu)RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup];
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("Sword", popup.title.text);
            Assert.Same(popup, Object.FindObjectOfType<Hotbar>().popupMenu);
            return popup;
        }

        [Fact]
        public void TheItemPopupOpensAfterADeathReloadAndAfterMainMenuThenPlay()
        {
            Play();
            Player.Instance.health.TakeDamage(new HitInformation { DMG = 1000f, ratios = new DamageRatios { slash = 1f } });
            // Nine seconds after the fatal hit, the reloaded player must be grounded.
            Program.Run(9f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // The popup is closed, so the next opening starts from a closed menu.
            OpenSwordOnShow().CloseMenu();

            // Going through the menu back into Alpha must leave the popup openable again.
            Assert.True(Program.Play(Program.ToMenu(), "Alpha"));
            OpenSwordOnShow();
            Assert.Equal("", errors);
        }

        [Fact]
        public void APlantAllButtonShowsAgainOnItsSeedsHoverWhenThePlantMenuReopens()
        {
            Play();
            Player_ResourceManager.Instance.AddResource(Resources.Load<Scriptable_Resource>("BuildParts/Wheat"), 3, false);
            Transform player = Player.Instance.transform;
            PlantZone zone = PlotTests.Plot(player.position + player.forward * 0.5f);
            RadialPlantingMenu menu = (RadialPlantingMenu)RadialMenu_Base.radialMenus[RadialMenuType.Plant];
            // The plant-all button is fetched before the menu first opens and is compared with
            // later.
            GameObject plantAll = menu.plantAllButtonGroup.transform.Find("Wheat").gameObject;
            PlotTests.InteractWith(zone);
            Assert.True(plantAll.activeInHierarchy);
            // Stepping 5 m away must close the menu.
            PlayerInfo.motor.SetPosition(player.position + new Vector3(5f, 0f, 0f));
            Program.Run(0.3f);
            Assert.False(menu.gameObject.activeSelf);

            PlotTests.InteractWith(zone);
            Assert.True(menu.gameObject.activeSelf);
            // When the menu reopens, no plant-all button may show until its seed is hovered.
            Assert.Empty(menu.plantAllButtons.Where(b => b.activeInHierarchy));
            // Every pointer-enter handler on the wheat seed button is called, as a real hover
            // would do.
            foreach (IPointerEnterHandler handler in menu.plantButtonGroup.transform.Find("Wheat").GetComponents<IPointerEnterHandler>())
            {
                handler.OnPointerEnter(new PointerEventData(EventSystem.current));
            }
            // Only wheat's plant-all button may show afterwards.
            Assert.Equal(new[] { plantAll }, menu.plantAllButtons.Where(b => b.activeInHierarchy));
            Program.Click(plantAll);
            Assert.Equal("Wheat(Clone)", zone.plant.name);
            Assert.Equal("", errors);
        }

        [Fact]
        public void SoilWateredByTheCanTurnsToTheWetSoilsColour()
        {
            Play();
            GameManager.Instance.skyDome.Cycle.Day = 3;
            Transform player = Player.Instance.transform;
            FarmPlot plot = PlotTests.Plot(player.position + player.forward * 1.5f).farmPlot;
            Player.Instance.EquipItem(Resources.Load<ItemProfile>("Items/WateringCan"), false, 0);
            Program.Press("Item1");
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            Program.Run(1f);
            // The colour is read from the soil's first material.
            plot.soil.GetPropertyBlock(block, 0);
            // Before watering, the soil must have the unwatered colour.
            Assert.Equal(plot.unWatered.color, block.GetColor("_Color"));

            Program.Press("Attack");
            Program.Run(42f);
            plot.soil.GetPropertyBlock(block, 0);
            // After one Attack and 42 s, the colour must be within 0.01 of the watered colour,
            // measured as an RGBA vector distance.
            Assert.InRange(((Vector4)(block.GetColor("_Color") - plot.watered.color)).magnitude, 0f, 0.01f);
            Assert.Equal("", errors);
        }

        [Fact]
        public void AHornRingsOnInteractAfterAFoundationWasSelectedInEditMode()
        {
            Play();
            BuildingJobs.BuildWorld.IslandWood(20);
            Transform player = Player.Instance.transform;
            // A foundation is placed 0.5 m ahead at height 0.7, paid for with the 20 wood added
            // just before.
            BuildingJobs.BuildWorld.Place(new Vector3(player.position.x, 0.7f, player.position.z) + player.forward * 0.5f);
            // Level content: a horn 40 m ahead whose call plays when Interact begins it.
            GameObject horn = new GameObject("Horn");
            horn.transform.position = player.position + player.forward * 40f;
            horn.AddComponent<MeshRenderer>();
            InteractableObject interactable = horn.AddComponent<InteractableObject>();
            // The horn asks for the OneShot menu type.
            interactable.requestedMenu = RadialMenuType.OneShot;
            AudioSource call = horn.AddComponent<AudioSource>();
            call.clip = new AudioClip { length = 3f };
            interactable.beginEvents.AddListener(call.Play);
            Program.Press("Edit");
            Program.Run(0.3f);
            // Select in edit mode must open the Edit menu, and Back must return the player to
            // Grounded.
            Program.Press("Select");
            Assert.True(RadialMenu_Base.radialMenus[RadialMenuType.Edit].gameObject.activeSelf);
            Program.Press("Back");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // The player stands 0.5 m in front of the horn and 0.5 m to the right, so the horn is
            // within reach.
            PlayerInfo.motor.SetPosition(horn.transform.position - player.forward * 0.5f + player.right * 0.5f);
            Program.Run(0.3f);
            Program.Press("Interact");
            Assert.True(call.isPlaying);
            Assert.Equal("", errors);
        }
    }
}
