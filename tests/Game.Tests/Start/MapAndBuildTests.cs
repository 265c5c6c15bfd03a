/*
 * MapTests drives the map through key presses and direct pointer-event calls on its UI components,
 * then reloads the same world to check that revealed cells and the marker come back from the save.
 * BuildTests starts with 20 wood held in a Cost field, enters edit mode, and places, restyles and
 * removes pieces while watching that count. ItemPopupTests creates an item with Shown and opens
 * its popup with Open. DragOntoHotbar, which the item-kind tests also use, moves the popup's item
 * onto the hotbar.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's map: the Map action opens it, walking reveals it, a click marks it, the save keeps both; a right-click switches a marker, a held one removes it.</summary>
    public class MapTests : IslandTest
    {
        /// <summary>
        /// The map mesh's vertex colors carry the reveal; a vertex counts as revealed when its
        /// alpha is above 0.
        /// </summary>
        private static Mesh MapMesh => CheddarMapManager.Instance.GetComponentInChildren<MeshFilter>().sharedMesh;

        [Fact]
        public void TheMapKeyOpensTheMapThatRevealsWhereThePlayerWentAndKeepsItsMarkersThatAreSwitchedAndRemovedByRightClicks()
        {
            Play();
            Program.Run(1f);
            // One second of play reveals between 1 and 20 vertices around the start.
            int revealed = MapMesh.colors.Count(c => c.a > 0f);
            Assert.InRange(revealed, 1, 20);

            Program.Press("Map");
            Assert.True(CheddarMapUIManager.MapOpen);
            RectTransform image = CheddarMapUIManager.Instance.MapRawImage;
            // The cursor is put 100 px right of and 50 px above screen centre, then the click is
            // sent straight to the placing component.
            Mouse.current.WarpCursorPosition(new Vector2(Screen.width / 2f + 100f, Screen.height / 2f + 50f));
            image.GetComponent<CheddarMapMakerPlacing>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            RectTransform marker = Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            // The marker's anchored position is the cursor's offset from centre minus the map
            // image's anchored position, within 0.01; with the image at (0, 0) it would be (100,
            // 50).
            Assert.True(Vector2.Distance(new Vector2(100f, 50f) - image.anchoredPosition, marker.anchoredPosition) < 0.01f);
            Vector2 placed = marker.anchoredPosition;
            PointerEventData right = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right };
            // Right button down and up at once is a short click, which switches the marker from
            // pin to flag.
            marker.GetComponent<CheddarMapMarker>().OnPointerDown(right);
            marker.GetComponent<CheddarMapMarker>().OnPointerUp(right);
            Assert.True(marker.Find("Flag").gameObject.activeSelf && !marker.Find("Pin").gameObject.activeSelf);
            Program.Press("Map");
            Assert.False(CheddarMapUIManager.MapOpen);

            // ToMenu's result is passed to Play to load world Alpha again from its save.
            Program.Play(Program.ToMenu(), "Alpha");
            Program.Run(0.5f);
            // The reload brings back the same revealed count and the single marker, at the same
            // position, parented to the map image and still showing its flag.
            Assert.Equal(revealed, MapMesh.colors.Count(c => c.a > 0f));
            RectTransform loaded = Assert.Single(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.Equal(placed, loaded.anchoredPosition);
            Assert.Same(CheddarMapUIManager.Instance.MapRawImage, loaded.parent);
            Assert.True(loaded.Find("Flag").gameObject.activeSelf);

            Program.Press("Map");
            // This time right is held for 2.5 s before release, which removes the marker.
            loaded.GetComponent<CheddarMapMarker>().OnPointerDown(right);
            Program.Run(2.5f);
            loaded.GetComponent<CheddarMapMarker>().OnPointerUp(right);
            // One frame lets Unity carry out the destroy, after which the marker compares equal to
            // null.
            Engine.Step(1f / 30f);
            Assert.Empty(CheddarMapManager.Instance._currentMapData.PlacedMapMarkers);
            Assert.True(loaded == null);
            Assert.Equal("", errors);
        }
    }

    /// <summary>Edit mode's build menu, the previewer that places the chosen piece, and the radial menus that edit it.</summary>
    public class BuildTests : IslandTest
    {
        /// <summary>
        /// The pouch's wood entry from IslandWood; its amount is read after each edit.
        /// </summary>
        private Cost wood;

        /// <summary>The island with 20 wood in the pouch.</summary>
        private void PlayWithWood()
        {
            Play();
            wood = BuildingJobs.BuildWorld.IslandWood(20);
        }

        /// <summary>The pointer onto the screen point, as a mouse move.</summary>
        private static void PointAt(Vector3 screen)
        {
            // A mouse state with the target position and a nonzero delta, then one frame, so the
            // input is processed as a move.
            InputState.Change(Cursor_Manager.Instance.currentMouse, new MouseState { position = screen, delta = Vector2.one });
            Engine.Step(1f / 30f);
        }

        [Fact]
        public void EditModeOffersThePiecesAndTheChosenOneIsTurnedAndPlacedWhereThePointerIs()
        {
            PlayWithWood();
            Program.Press("Edit");
            Building_UI menu = Object.FindObjectOfType<Building_UI>();
            Assert.Equal(States.Edit, PlayerInfo.playerState);
            Assert.True(menu.gameObject.activeInHierarchy);
            // The build list must match these names exactly and in this order; the farming list is
            // checked the same way, and the deco list by its first button.
            Assert.Equal(new[] { "Foundation", "Fence", "Wall", "Window", "Archway", "Baywindow", "Ceiling", "Skylight", "Hatch", "Balcony", "Roof", "Straight Stairs", "Ladder", "FoundationSteps", "Railing", "RalingHalf", "Gate" }, menu.buildListHolder.GetComponentsInChildren<UI_BuildingButton>().Select(b => b.item.name));
            Assert.Equal(new[] { "Farm", "LatticeFarm", "RooftopFarm" }, menu.farmingListHolder.GetComponentsInChildren<UI_BuildingButton>().Select(b => b.item.name));
            Assert.Equal("Crate", menu.decoListHolder.GetComponentInChildren<UI_BuildingButton>().item.name);

            UI_BuildingButton foundation = menu.buildListHolder.GetComponentInChildren<UI_BuildingButton>();
            // A piece is chosen by hovering its button, pressing and releasing the left button
            // across one frame, then leaving; this puts the player in Building.
            foundation.OnPointerEnter(new PointerEventData(EventSystem.current));
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 1f);
            Engine.Step(1f / 30f);
            InputState.Change(Cursor_Manager.Instance.currentMouse.leftButton, 0f);
            foundation.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.Equal(States.Building, PlayerInfo.playerState);
            // Four units along world x from the player.
            Vector3 spot = Player.Instance.transform.position + new Vector3(4f, 0f, 0f);
            PointAt(Camera.main.WorldToScreenPoint(spot));
            Assert.True(ConstructionPreviewer.instance.canBuild);
            // One Rotate turns the preview 90 degrees in yaw before it is placed.
            Program.Press("Rotate");
            Program.Press("Place");

            // Single throws unless exactly one foundation has building set, the one just placed.
            Foundation placed = Object.FindObjectsOfType<Foundation>().Single(f => f.building);
            Assert.True(Vector3.Distance(spot, placed.transform.position) < 2f);
            Assert.Equal(90f, placed.transform.eulerAngles.y, 3);
            // The foundation costs 5 wood, 20 to 15.
            Assert.Equal(15, wood.amount);
            // Back leaves Building for Edit rather than for normal play.
            Program.Press("Back");
            Assert.Equal(States.Edit, PlayerInfo.playerState);
            Assert.Equal("", errors);
        }

        [Fact]
        public void SelectingAPieceInEditModeOpensTheRadialEditMenuWhoseStyleButtonRestylesItAndWhoseDestroyButtonRemovesIt()
        {
            PlayWithWood();
            // A foundation put 0.5 units ahead by the world helper, before edit mode starts.
            Foundation piece = BuildingJobs.BuildWorld.PlaceAhead(0.5f);
            Program.Press("Edit");
            Program.Run(0.3f);
            // Select opens the radial edit menu, with the piece ahead as its placeable.
            Program.Press("Select");

            Radial_EditMenu menu = (Radial_EditMenu)RadialMenu_Base.radialMenus[RadialMenuType.Edit];
            Assert.True(menu.gameObject.activeSelf);
            Assert.Same(piece, Radial_EditMenu.placeable);
            Assert.Equal(new[] { "Wood", "Stone" }, menu.styleButtons.Select(b => b.styleName.text));
            Program.Click(menu.styleButtons[1].gameObject);
            // The Stone style costs 3 wood, 20 to 17, and closes the menu.
            Assert.Equal("Stone", piece.currentStyle.name);
            Assert.Equal(17, wood.amount);
            Assert.False(menu.gameObject.activeSelf);

            Program.Press("Select");
            Assert.True(menu.gameObject.activeSelf);
            Program.Click(menu.destroyButton);
            // A frame for the destroy to take effect; the wood then reads 25, 8 more than before.
            Engine.Step(1f / 30f);
            Assert.True(piece == null);
            Assert.Equal(25, wood.amount);
            Assert.False(menu.gameObject.activeSelf);
            // After the edit menu has closed, the registry still maps Paint and ItemPopup to their
            // menu types.
            Assert.IsType<Radial_PaintMenu>(RadialMenu_Base.radialMenus[RadialMenuType.Paint]);
            Assert.IsType<ItemPopupMenu>(RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup]);
            Assert.Equal("", errors);
        }
    }

    /// <summary>The hotbar's item popup, which a weapon stand or an item found on the island opens.</summary>
    public class ItemPopupTests : IslandTest
    {
        /// <summary>Level content a step ahead of the player that shows the item and opens the item popup for it.</summary>
        internal static GameObject Shown(ItemProfile item)
        {
            Transform player = Player.Instance.transform;
            GameObject shown = new GameObject(item.name + " Shown");
            shown.transform.position = player.position + player.forward * 0.5f;
            shown.AddComponent<MeshRenderer>();
            // The interactable asks for the item popup, and its begin-event listener hands the
            // item to WorldItem's Selectitem.
            InteractableObject interactable = shown.AddComponent<InteractableObject>();
            interactable.requestedMenu = RadialMenuType.ItemPopup;
            WorldItem world = shown.AddComponent<WorldItem>();
            world.thisItem = item;
            interactable.beginEvents.AddListener(world.Selectitem);
            return shown;
        }

        /// <summary>Interacts with what is ahead and returns the popup it opened.</summary>
        internal static ItemPopupMenu Open()
        {
            // Waits 0.3 s before Interact, the same wait used when equipping items.
            Program.Run(0.3f);
            Program.Press("Interact");
            // The popup is fetched from the static registry by menu type and must be active.
            ItemPopupMenu popup = (ItemPopupMenu)RadialMenu_Base.radialMenus[RadialMenuType.ItemPopup];
            Assert.True(popup.gameObject.activeInHierarchy);
            return popup;
        }

        /// <summary>Drags the popup's item slot onto the hotbar's first free slot, which it returns.</summary>
        internal static ItemSlot DragOntoHotbar(ItemPopupMenu popup)
        {
            ItemSlot shown = popup.slotParent.GetComponentInChildren<ItemSlot>();
            // First throws InvalidOperationException when no hotbar slot is empty.
            ItemSlot free = Object.FindObjectOfType<Hotbar>().itemSlots.First(s => s.item == null);
            PointerEventData left = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The drag takes three calls: drag on the source slot, pointer enter on the target,
            // pointer up on the source; the frame after them applies it.
            shown.OnDrag(left);
            free.OnPointerEnter(left);
            shown.OnPointerUp(left);
            Engine.Step(1f / 30f);
            return free;
        }

        [Fact]
        public void AStandSellsTheSwordThroughThePopupsBuyButtonForItsCostFromThePouch()
        {
            Play();
            ItemProfile sword = Resources.Load<ItemProfile>("Items/Sword");
            Scriptable_Resource iron = Resources.Load<Scriptable_Resource>("BuildParts/IronShards");
            // 12 iron shards and 5 wood; the purchase below takes 10 iron and all 5 wood.
            Player_ResourceManager.Instance.AddResource(iron, 12, false);
            Player_ResourceManager.Instance.AddResource(Resources.Load<Scriptable_Resource>("BuildParts/Wood"), 5, false);
            Shown(sword);
            ItemPopupMenu popup = Open();

            Assert.Equal("Sword", popup.title.text);
            Assert.True(popup.buyButton.gameObject.activeSelf && popup.buyButton.interactable);
            // A sold item shows Buy as the only one of the three action buttons, and its cost
            // slots are visible.
            Assert.False(popup.takeButton.gameObject.activeSelf || popup.craftButton.gameObject.activeSelf);
            Assert.True(popup.costSlotsParent.activeSelf);
            Program.Click(popup.buyButton.gameObject);

            Assert.True(DataBase_Manager.WeaponDataBase[sword].unlocked);
            Assert.Equal(2, Player_ResourceManager.Instance.FindMatchingResource(iron).amount);
            Assert.Equal(0, Wood);
            Assert.False(popup.buyButton.gameObject.activeSelf);
            // After buying, Buy is hidden and the drag hint shows.
            Assert.True(popup.dragText.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void AFoundSickleIsTakenFreeThroughThePopupsTakeButtonAndItsSlotDraggedOntoTheHotbarEquipsIt()
        {
            Play();
            ItemProfile sickle = Resources.Load<ItemProfile>("Items/Sickle");
            GameObject relic = Shown(sickle);
            relic.AddComponent<HighlightPlus.HighlightEffect>();
            // The relic carries both the WorldItem that Shown wires to the interaction and a
            // DiscoverItem set to destroy the object on pickup.
            DiscoverItem found = relic.AddComponent<DiscoverItem>();
            found.thisItem = sickle;
            found.destroyOnPickup = true;
            // The camera position before opening, compared after Take to show that the popup left
            // the view where it was.
            Vector3 view = Camera.main.transform.position;
            ItemPopupMenu popup = Open();

            Assert.Equal("Sickle", popup.title.text);
            Assert.True(popup.takeButton.gameObject.activeSelf);
            // A found item shows Take and no cost, unlike the sword on sale.
            Assert.False(popup.buyButton.gameObject.activeSelf || popup.costSlotsParent.activeSelf);
            Program.Click(popup.takeButton.gameObject);
            Assert.True(DataBase_Manager.WeaponDataBase[sickle].unlocked);
            Assert.True(popup.dragText.activeSelf);
            Assert.Equal(view, Camera.main.transform.position);
            ItemSlot free = DragOntoHotbar(popup);

            Assert.Same(sickle, free.item);
            Assert.False(popup.gameObject.activeSelf);
            // The relic is gone after the drag, with destroyOnPickup set.
            Assert.True(relic == null);
            Assert.Equal("", errors);
        }
    }
}
