/*
 * Checks HUD parts that run without a full scene: floating combat numbers, the weapon-set panel,
 * tabs and panels that follow the player's state, a held repeat button with the scale and version
 * widgets, item drag and drop, and the build button's cost colours. Each test builds only the
 * objects it needs with New and Scenes.Wire, then drives them through pointer events, state
 * changes and engine steps. Several objects start inactive, or under an inactive parent, so their
 * fields can be filled before they start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J38-J41: floating numbers, the weapon-set panel, toggles, tabs and state-driven UI.</summary>
    public class HudTests : ClockTest
    {
        /// <summary>
        /// One shared left-button pointer event with no event system, reused for every click,
        /// enter, drag and release in these tests.
        /// </summary>
        private static readonly PointerEventData LeftClick = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        [Fact]
        public void DamageHealAndBlockNumbersFloatOverTheirTargetThenGo()
        {
            GameObject cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            RectTransform canvas = New<RectTransform>("Canvas");
            canvas.sizeDelta = new Vector2(1920f, 1080f);
            UI_HitDamageDisplay display = New<UI_HitDamageDisplay>("Numbers");
            display.transform.SetParent(canvas);
            display.numberPrefab = NumberPrefab();
            display.blockPrefab = NumberPrefab();
            GameObject target = new GameObject("Crab");
            target.transform.position = new Vector3(0f, 2.5f, 10f);

            // A heal of 12.7 shows as +12, without the fraction, in the heal colour, while the
            // block number puts a sprite tag before its value.
            display.ListenForDamageEvent(target, null, 12.7f, Vector3.zero, DamageColor.Heal);
            display.CreateBlockNumber(5, target.transform, DamageColor.Normal);
            Engine.Step(0.1f);

            TextMeshProUGUI[] texts = display.GetComponentsInChildren<TextMeshProUGUI>();
            Assert.Equal(("+12", "  <sprite index=0> 5"), (texts[0].text, texts[1].text));
            Assert.Equal(UIColorLibrary.damageColor[DamageColor.Heal], texts[0].color);
            // The asserts place the number's holder 270 units up on the 1080-high canvas for a
            // target 2.5 units above the camera's axis.
            Assert.Equal(270f, texts[0].transform.parent.GetComponent<RectTransform>().anchoredPosition.y, 2);
            // After three more seconds every number has removed itself.
            Engine.Run(3f, 0.1f);
            Assert.Empty(display.GetComponentsInChildren<UI_DamageNumberDisplay>());
        }

        [Fact]
        public void WeaponSetPanelCountsUnlockedWeaponsAndOpensTheBonusSlotWhenComplete()
        {
            DataBase_Manager db = Scenes.Databases(true);
            ItemProfile[] items = { ScriptableObject.CreateInstance<ItemProfile>(), ScriptableObject.CreateInstance<ItemProfile>() };
            // The first weapon counts as unlocked and the second does not.
            db.weaponDB.weapons.Add(items[0], new WeaponDBInfo(true, true));
            db.weaponDB.weapons.Add(items[1], new WeaponDBInfo(false, false));
            GameObject panel = new GameObject("Set Panel");
            // The panel is built inactive so it fills itself only when switched on, after all its
            // fields are set.
            panel.SetActive(false);
            UI_WeaponSet set = Scenes.Wire(panel.AddComponent<UI_WeaponSet>());
            set.items = items;
            set.setBonusItem = ScriptableObject.CreateInstance<ItemProfile>();
            set.setBonusSlot = Scenes.Wire(New<ItemSlot>("Bonus"));
            set.setBonusSlot.gameObject.AddComponent<Image>();
            set.weaponIconPrefab = new GameObject("Icon");
            new GameObject("Frame").transform.SetParent(set.weaponIconPrefab.transform);
            New<Image>("Picture").transform.SetParent(set.weaponIconPrefab.transform);

            panel.SetActive(true);
            // With one of two weapons unlocked, the panel reads 1/2, the bonus slot takes no
            // clicks, and the locked weapon's picture is tinted near-black at alpha 116.
            Assert.Equal("1/2 Collected", set.collectedText.text);
            Assert.False(set.setBonusSlot.GetComponent<Image>().raycastTarget);
            Assert.Equal(new Color32(0, 0, 0, 116), (Color32)set.iconParentGroup.GetChild(1).GetChild(1).GetComponent<Image>().color);

            DataBase_Manager.UnlockWeapon(items[1]);
            // Switching the panel off and on again makes it rebuild after the unlock, and the two
            // new icons replace the old ones rather than adding to them.
            panel.SetActive(false);
            panel.SetActive(true);
            Engine.Step(0.1f);
            Assert.Equal(("2/2 Collected", 2), (set.collectedText.text, set.iconParentGroup.childCount));
            Assert.True(set.setBonusSlot.GetComponent<Image>().raycastTarget);
        }

        [Fact]
        public void TabsAreExclusiveCycleInTurnAndStatePanelsFollowThePlayerState()
        {
            QuestWorld.MenuPlayer();
            Toggle_Elements[] tabs = new Toggle_Elements[3];
            for (int i = 0; i < tabs.Length; i++)
            {
                GameObject tab = new GameObject("Tab " + i);
                // Each tab is made inactive so its group and start flag are set before it starts.
                tab.SetActive(false);
                tab.AddComponent<Image>();
                tabs[i] = tab.AddComponent<Toggle_Elements>();
                tabs[i].toggleObjects = new[] { new GameObject("Page " + i) };
            }
            for (int i = 0; i < tabs.Length; i++)
            {
                // Each tab lists the other two: tab 0 gets 1 and 2, tab 1 gets 2 and 0, tab 2 gets
                // 0 and 1.
                tabs[i].toggleGroup = new[] { tabs[(i + 1) % 3], tabs[(i + 2) % 3] };
                tabs[i].startActive = i == 0;
                tabs[i].gameObject.SetActive(true);
            }
            ToggleElementGroup cycler = New<ToggleElementGroup>("Tabs");
            cycler.toggles = tabs;
            GameObject buildBar = new GameObject("Build Bar");
            StateBasedUIManager states = New<StateBasedUIManager>("State UI");
            states.stateUI = new[] { new StateBasedUI { UI = buildBar, activeStates = new[] { States.Building } } };
            // Turning the manager off and on again makes it pick up the stateUI list set just
            // above.
            states.enabled = false;
            states.enabled = true;
            Engine.Step(0.1f);

            // Clicking tab 1 shows only page 1; Cycle then moves from tab 1 to tab 2, and from the
            // last tab wraps back to tab 0.
            tabs[1].OnPointerClick(LeftClick);
            Assert.Equal((false, true, false), (tabs[0].toggleObjects[0].activeSelf, tabs[1].toggleObjects[0].activeSelf, tabs[2].toggleObjects[0].activeSelf));
            Assert.Equal((false, true), (tabs[0].isActive, tabs[1].isActive));
            cycler.Cycle();
            Assert.Equal((false, true), (tabs[1].isActive, tabs[2].isActive));
            cycler.Cycle();
            Assert.True(tabs[0].isActive);

            Assert.False(buildBar.activeSelf);
            // Entering the Building state shows the build bar at once, with no frame in between.
            EventHandler.OnStateChange(States.Grounded, States.Building);
            Assert.True(buildBar.activeSelf);
        }

        [Fact]
        public void HeldButtonRepeatsAfterHalfASecondAndWidgetsFollowScaleAndVersion()
        {
            ButtonHoldInvoke hold = New<ButtonHoldInvoke>("Plus");
            int repeats = 0;
            hold.onRepeat.AddListener(() => repeats++);
            RectTransform hud = New<RectTransform>("Hud");
            hud.localScale = new Vector3(2f, 2f, 1f);
            hud.gameObject.AddComponent<UIScaler>();
            TextMeshProUGUI version = New<TextMeshProUGUI>("Version");
            version.gameObject.AddComponent<VersionNumberDisplay>();

            // Held for 0.4 s the button has not repeated; by 0.9 s it has repeated at least once;
            // after ClickUp the count stays where it was.
            hold.ClickDown();
            Engine.Run(0.4f, 0.1f);
            Assert.Equal(0, repeats);
            Engine.Run(0.5f, 0.1f);
            hold.ClickUp();
            int held = repeats;
            Engine.Run(0.5f, 0.1f);
            Assert.Equal(held, repeats);
            Assert.True(held > 0);

            // The event reads a global scale of 1.5 and multiplies the HUD's scale of (2, 2, 1) by
            // it, giving (3, 3, 1.5); the static value is set back to 1 right away so it is not
            // left changed.
            UIScaler.globalScale = 1.5f;
            EventHandler.OnUIScaleChange();
            UIScaler.globalScale = 1f;
            Assert.Equal(new Vector3(3f, 3f, 1.5f), hud.localScale);
            // The version widget shows beta followed by the save version.
            Assert.Equal("beta" + SaveManager.version, version.text);
        }

        [Fact]
        public void DraggingAnItemShowsItsIconUntilDroppedOnASlotOrCancelledByAHit()
        {
            QuestWorld.MenuPlayer();
            Scenes.Cameras();
            UIDragDropManager drag = Scenes.Wire(New<UIDragDropManager>("Drag Icon"));
            GameObject storage = new GameObject("Storage");
            // The storage object stays inactive, so its UI_WeaponSet serves only as the slots'
            // handler.
            storage.SetActive(false);
            UI_WeaponSet handler = storage.AddComponent<UI_WeaponSet>();
            ItemProfile sword = ScriptableObject.CreateInstance<ItemProfile>();
            sword.icon = Sprite.Create(null, new Rect(), Vector2.zero);
            ItemSlot from = Slot(handler, sword), to = Slot(handler, null);
            (ItemSlot, ItemSlot) dropped = (null, null);
            // Records the pair the Drop event reports, source slot first.
            EventHandler.Drop += (a, b) => dropped = (a, b);
            Cursor_Manager cursor = Cursor_Manager.Instance;
            Engine.Step(0.1f);

            from.OnDrag(LeftClick);
            Assert.True(drag.gameObject.activeSelf);
            Assert.Same(sword.icon, drag.image.sprite);
            // Entering the target slot and then releasing raises Drop with (from, to) and hides
            // the drag icon.
            to.OnPointerEnter(LeftClick);
            from.OnPointerUp(LeftClick);
            Assert.Equal((from, to), dropped);
            Assert.False(drag.gameObject.activeSelf);

            from.OnDrag(LeftClick);
            // A hit during a drag cancels it: the selection is cleared and the icon hidden, with
            // no drop.
            EventHandler.OnStateChange(States.Grounded, States.Hit);
            Assert.Null(UIDragDropManager.selection);
            Assert.False(drag.gameObject.activeSelf);
        }

        [Fact]
        public void BuildButtonColoursItsCostsByThePouchAndHighlightsOnlyWhenAffordable()
        {
            Scriptable_Resource gold = Resources.Load<Scriptable_Resource>("BuildParts/GoldCoins");
            StyleLibrary walls = ScriptableObject.CreateInstance<StyleLibrary>();
            // A single wall style costing 5 gold; the pouch below holds 2, so the style starts out
            // unaffordable.
            walls.styles = new[] { new Style { name = "Plank wall", cost = new[] { new Cost { resource = gold, amount = 5 } } } };
            Scenes.Databases(true).constructDB.constructs.Add(walls, true);
            Player_ResourceManager pouch = New<Player_ResourceManager>("Resources");
            pouch.resources = new[] { new Cost { resource = gold, amount = 2 } };
            Player_BuildingController builder = Scenes.Wire(New<Player_BuildingController>("Builder"));
            builder.buildingPartPopup = new GameObject("Popup");
            builder.nameHolder = New<TextMeshProUGUI>("Name");
            builder.descriptionHolder = New<TextMeshProUGUI>("Description");
            builder.icon = New<Image>("Icon");
            GameObject prefabs = new GameObject("Prefabs");
            // Under the inactive holder the Decoration stays asleep and serves only as the
            // button's item.
            prefabs.SetActive(false);
            Decoration wall = prefabs.AddComponent<Decoration>();
            Set(wall, "_styleLibrary", walls);
            UI_BuildingButton button = null;
            Engine.Build(() =>
            {
                button = Scenes.Wire(New<UI_BuildingButton>("Wall Button"));
                (button.item, button.styleLibrary, button.curStyle) = (wall, walls, walls.styles[0]);
            });
            // Two cost slots, each with Frame, Icon and Amount children in that order, so child 2
            // is the amount text read below.
            for (int i = 0; i < 2; i++)
            {
                GameObject slot = new GameObject("Cost " + i);
                new GameObject("Frame").transform.SetParent(slot.transform);
                New<Image>("Icon").transform.SetParent(slot.transform);
                New<TextMeshProUGUI>("Amount").transform.SetParent(slot.transform);
                builder.costGroupSlots.Add(slot);
            }
            // Awake has registered both; their own Start (HUD wiring) is not part of this job.
            builder.gameObject.SetActive(false);
            pouch.gameObject.SetActive(false);
            Engine.Step(0.1f);
            TextMeshProUGUI goldCost = button.costSlots[0].transform.GetChild(2).GetComponent<TextMeshProUGUI>();

            // Short of gold, the amount reads 5 in red, and the unused second slot is hidden
            // because the style has one cost.
            Assert.Equal(("5", UIColorLibrary.craftingColors[CraftingColor.RedNoCraft], false), (goldCost.text, goldCost.color, button.costSlots[1].activeSelf));
            button.OnPointerEnter(LeftClick);
            // Hovering still opens the popup with the style's name, but with no highlight while
            // the style is unaffordable.
            Assert.Equal(("Plank wall", true, false), (builder.nameHolder.text, builder.buildingPartPopup.activeSelf, button.highlightHover.enabled));

            // With 5 gold in the pouch and a UI refresh, the cost turns yellow and hovering now
            // highlights the button.
            pouch.resources[0].amount = 5;
            EventHandler.OnUpdateUI();
            button.OnPointerEnter(LeftClick);
            Assert.Equal((UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft], true), (goldCost.color, button.highlightHover.enabled));
        }

        private static ItemSlot Slot(ISlotHandler handler, ItemProfile item)
        {
            ItemSlot slot = Scenes.Wire(New<ItemSlot>("Slot"));
            slot.handler = handler;
            // The item, or null for an empty slot, is set after the slot is wired.
            slot.SetItem(item);
            return slot;
        }

        // An active prefab kept out of play under an inactive holder, as an asset is.
        private static GameObject NumberPrefab()
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            GameObject number = new GameObject("Number");
            number.transform.SetParent(holder.transform);
            number.AddComponent<RectTransform>();
            number.AddComponent<UI_DamageNumberDisplay>();
            // The text sits on a child of the number, where the test finds it through
            // GetComponentsInChildren.
            New<TextMeshProUGUI>("Text").transform.SetParent(number.transform);
            return number;
        }
    }
}
