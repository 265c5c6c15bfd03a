/*
 * Tests for the workbench. A helper builds the bench with its item popup, its pages and bubbles,
 * and fresh construct and weapon databases. One test upgrades from level 0 to 1. It checks the
 * wood charge, the mesh and occluder swap, the title and sprite group for the new level, and how
 * the unlocked blueprints are sorted into pages and counted in the bubbles. The other test learns
 * two blueprints in turn through the popup. It checks that each learn charges wood, unlocks the
 * construct, moves the popup to the next blueprint on the page, and closes the popup once the page
 * is empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class WorkbenchTests : EconomyTest
    {
        /// <summary>
        /// Builds a construct with one style, whose description is the name followed by " piece",
        /// and the given blueprint cost.
        /// </summary>
        private static StyleLibrary Piece(string name, ConstructGroupType group, params Cost[] blueprintCost)
        {
            StyleLibrary s = ScriptableObject.CreateInstance<StyleLibrary>();
            s.name = s.constructName = name;
            s.groupType = group;
            s.styles = new[] { new Style { description = name + " piece" } };
            s.blueprintCost = blueprintCost;
            return s;
        }

        /// <summary>
        /// Tools get an empty crafting cost array.
        /// </summary>
        private static ItemProfile Tool(string name, ItemGroup group)
        {
            ItemProfile item = ScriptableObject.CreateInstance<ItemProfile>();
            item.name = name;
            item.itemGroup = group;
            item.craftingCost = new Cost[0];
            return item;
        }

        /// <summary>
        /// Each level loads the same FoundationMesh from Resources as its mesh. The cost is the
        /// price of reaching that level.
        /// </summary>
        private static WorkBenchLevel Level(string name, StyleLibrary[] pieces, ItemProfile[] recipes, params Cost[] cost) => new WorkBenchLevel
        {
            levelName = name,
            mesh = Resources.Load<GameObject>("BuildParts/FoundationMesh"),
            cost = cost,
            blueprintsUnlocked = new WorkbenchBlueprints { buildingPieces = pieces, itemProfiles = recipes },
        };

        private static BlueprintPage Page() => new BlueprintPage
        {
            pageGroup = new GameObject("Page").transform,
            bubble = Bubble(),
            constructList = new List<StyleLibrary>(),
            itemList = new List<ItemProfile>(),
        };

        private static NumberBubble Bubble() => new NumberBubble { bubble = new GameObject("Bubble"), text = Ui<TextMeshProUGUI>("Count") };

        /// <summary>
        /// Gives a crafting slot RectTransform, Image and TextMeshProUGUI children, each named
        /// after its type.
        /// </summary>
        private static GameObject CraftingSlot()
        {
            GameObject slot = new GameObject("CraftingSlot");
            foreach (System.Type part in new[] { typeof(RectTransform), typeof(Image), typeof(TextMeshProUGUI) })
            {
                new GameObject(part.Name, part).transform.SetParent(slot.transform);
            }
            return slot;
        }

        /// <summary>The bench as the island scene holds it, at level 0, with its popup and the given constructs and weapon flags in the databases.</summary>
        private WorkbenchController Bench(Dictionary<StyleLibrary, bool> constructs, Dictionary<ItemProfile, WeaponDBInfo> weapons, params WorkBenchLevel[] levels)
        {
            // WorkbenchController.level is static, so it is reset here so that a level set by
            // another test does not carry over.
            WorkbenchController.level = 0;
            db.constructDB = ScriptableObject.CreateInstance<ConstructDatabase>();
            db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
            foreach (KeyValuePair<StyleLibrary, bool> c in constructs)
            {
                db.constructDB.constructs.Add(c.Key, c.Value);
            }
            foreach (KeyValuePair<ItemProfile, WeaponDBInfo> w in weapons)
            {
                db.weaponDB.weapons.Add(w.Key, w.Value);
            }
            WorkbenchController bench = null;
            Engine.Build(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                bench = Scenes.Wire(Ui<WorkbenchController>("Workbench"));
                bench.upgradeLevels = levels;
                bench.weaponDatabase = db.weaponDB;
                bench.upgradeButton.gameObject.AddComponent<Image>();
                Ui<TextMeshProUGUI>("Label").transform.SetParent(bench.upgradeButton.transform);
                bench.placeableMesh = bench.gameObject.AddComponent<PlaceableMesh>();
                bench.placeableMesh.contextualManager = new ContextualPartManager { contextualMeshes = new ContextualMesh[0] };
                bench.placeableMesh.colliders = new List<Collider>();
                bench.chestHighlight = bench.chest.AddComponent<CheddarHighlight>();
                // There are three sprite groups, one for each level passed in by the tests.
                bench.spriteGroups = new[] { new GameObject("Sprites0"), new GameObject("Sprites1"), new GameObject("Sprites2") };
                bench.craftingSlots = new[] { CraftingSlot() };
                bench.upgradeParticles = new ParticleSystem[0];
                // There are two weapon pages and four construct pages. Building constructs are
                // expected on construct page 0 and Storage constructs on page 1.
                bench.weaponPages = new[] { Page(), Page() };
                bench.constructPages = new[] { Page(), Page(), Page(), Page() };
                bench.PageBlueprintBubble = Bubble();
                bench.PageWeaponBubble = Bubble();
                bench.slotPrefab = Scenes.Wire(Ui<ItemSlot>("SlotPrefab"));
                bench.blueprintSlotPrefab = Scenes.Wire(Ui<UI_BlueprintSlot>("BlueprintPrefab"));
                bench.slotPrefab.gameObject.SetActive(false);
                bench.blueprintSlotPrefab.gameObject.SetActive(false);

                ItemPopupMenu popup = Scenes.Wire(Ui<ItemPopupMenu>("ItemPopup"));
                Set(popup, "menuType", RadialMenuType.ItemPopup);
                popup.workbenchController = bench;
                popup.slotPrefab = bench.slotPrefab;
                popup.costSlots = new[] { Slot() };
                popup.colorBanners = new Image[0];
                // These three fields share a single empty array.
                popup.abilitySlots = popup.unlockedAbilitySlots = popup.statSlots = new GameObject[0];
                popup.learnButton.onClick.AddListener(popup.UnlockConstruct);
                bench.popupMenu = popup;
                bench.upgradeButton.onClick.AddListener(bench.UpgradeBench);
            });
            return bench;
        }

        [Fact]
        public void UpgradeChargesTheNextLevelSwapsTheMeshAndListsItsBlueprints()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            // Wood starts at 40. Level 1 costs 30, which leaves 10, less than the 90 that level 2
            // costs.
            MakeWorld(100, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 40));
            StyleLibrary fence = Piece("Fence", ConstructGroupType.Building), crate = Piece("Crate", ConstructGroupType.Storage);
            StyleLibrary floor = Piece("Foundation", ConstructGroupType.Building);
            ItemProfile sword = Tool("Sword", ItemGroup.Shield), axe = Tool("Axe", ItemGroup.Axe), pick = Tool("Pickaxe", ItemGroup.Pickaxe);
            // Floor starts learned, while fence and crate are not.
            WorkbenchController bench = Bench(
                new Dictionary<StyleLibrary, bool> { [fence] = false, [crate] = false, [floor] = true },
                new Dictionary<ItemProfile, WeaponDBInfo> { [sword] = new WeaponDBInfo(false, true), [axe] = new WeaponDBInfo(false, false), [pick] = new WeaponDBInfo(true, false) },
                Level("Rickety Bench", new[] { fence }, new ItemProfile[0]),
                Level("Sturdy Bench", new[] { crate, floor }, new[] { axe }, C(wood, 30)),
                Level("Master Bench", new StyleLibrary[0], new ItemProfile[0], C(wood, 90)));
            Engine.Step(0.02f);
            Occluder oldMesh = bench.curMeshOccluder;

            bench.OpenUI();
            Assert.Equal("1/3 Collected", bench.collectedText.text);
            Assert.True(bench.upgradeButton.interactable);
            bench.upgradeButton.onClick.Invoke();
            // The old occluder is expected to be destroyed and replaced by a new one that the
            // PlaceableMesh also holds, with one mesh under meshParent.
            Engine.Step(0.02f);

            Assert.Equal(1, WorkbenchController.level);
            Assert.Equal(10, Amount(wood));
            Assert.True(oldMesh == null);
            Assert.Same(bench.curMeshOccluder, bench.placeableMesh.occluder);
            Assert.Equal(1, bench.meshParent.childCount);
            Assert.Equal("Sturdy Bench", bench.titleText.text);
            // Only the sprite group at index 1, the new level, is active.
            Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(bench.spriteGroups, g => g.activeSelf));
            // The already-learned floor does not appear. The Building page lists the fence from
            // level 0, and the Storage page lists the crate from level 1.
            Assert.Equal(new[] { fence }, bench.constructPages[0].constructList);
            Assert.Equal(new[] { crate }, bench.constructPages[1].constructList);
            Assert.Equal(new[] { axe }, bench.weaponPages[1].itemList);
            Assert.Equal(2, bench.PageBlueprintBubble.curAmount);
            Assert.Equal(2, bench.PageWeaponBubble.curAmount);
            // The button is off because 10 wood can't pay the 90 needed for Master Bench.
            Assert.False(bench.upgradeButton.interactable);
            NoExceptions();
        }

        [Fact]
        public void LearningABlueprintUnlocksTheConstructAndMovesToTheNextOnThePage()
        {
            LoadIsland(10f, 30f);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(100, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 12));
            // Each blueprint costs 5 wood out of 12, so both can be learned: 12 − 5 = 7, then 7 −
            // 5 = 2.
            StyleLibrary fence = Piece("Fence", ConstructGroupType.Building, C(wood, 5)), gate = Piece("Gate", ConstructGroupType.Building, C(wood, 5));
            WorkbenchController bench = Bench(new Dictionary<StyleLibrary, bool> { [fence] = false, [gate] = false }, new Dictionary<ItemProfile, WeaponDBInfo>(),
                Level("Rickety Bench", new[] { fence, gate }, new ItemProfile[0]), Level("Sturdy Bench", new StyleLibrary[0], new ItemProfile[0], C(wood, 30)));
            ItemPopupMenu popup = bench.popupMenu;
            Engine.Step(0.02f);
            bench.OpenUI();
            Engine.Step(0.02f);

            // Pressing the first blueprint slot on page 0 opens the popup for Fence.
            bench.constructPages[0].pageGroup.GetChild(0).GetComponent<UI_BlueprintSlot>().OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.Equal("Fence", popup.title.text);
            Assert.True(popup.learnButton.interactable);
            popup.learnButton.onClick.Invoke();
            Engine.Step(0.02f);

            Assert.True(DataBase_Manager.ConstructDataBase[fence]);
            Assert.Equal(7, Amount(wood));
            Assert.Contains("Fence Unlocked", Notices());
            Assert.Equal("Gate", popup.title.text);
            // The learned fence is taken off the page, so only Gate is left in the list and as a
            // child slot.
            Assert.Equal(new[] { gate }, bench.constructPages[0].constructList);
            Assert.Equal(1, bench.constructPages[0].pageGroup.childCount);

            popup.learnButton.onClick.Invoke();
            Engine.Step(0.02f);
            Assert.True(DataBase_Manager.ConstructDataBase[gate]);
            // With no blueprints left on the page, the popup closes and the page blueprint bubble
            // is hidden.
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(bench.PageBlueprintBubble.bubble.activeSelf);
            NoExceptions();
        }
    }
}
