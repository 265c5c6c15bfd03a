/*
 * Tests the shop button used for skins and styles on its own, outside any menu. A BuildingEdit
 * points the buttons at one foundation, ShopButton builds a button with a single cost slot, and
 * Click hovers it, presses and releases the left mouse, then leaves. The first test checks that a
 * skin is charged on click, and that a style is only previewed on hover and charged once on click.
 * The second checks that a style stays locked when its first cost is short.
 */
using Game.Tests.PlayerJobs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class ShopButtonTests : EngineTest
    {
        private static ButtonPrefab ShopButton(Style style, Skin skin)
        {
            ButtonPrefab b = PlayerRig.Wire(new GameObject("Button").AddComponent<ButtonPrefab>());
            new GameObject("Frame").AddComponent<Image>().transform.SetParent(b.outlineImage.transform);
            GameObject slot = new GameObject("Cost");
            new GameObject("Back").AddComponent<Image>().transform.SetParent(slot.transform);
            new GameObject("Icon").AddComponent<Image>().transform.SetParent(slot.transform);
            new GameObject("Amount").AddComponent<TextMeshProUGUI>().transform.SetParent(slot.transform);
            b.costSlots = new[] { slot };
            (b.styleButton, b.thisStyle, b.skinButton, b.thisSkin) = (style != null, style, skin != null, skin);
            return b;
        }

        /// <summary>
        /// The press lasts one frame while the pointer is still over the button, so the click is
        /// seen before the pointer leaves.
        /// </summary>
        private static void Click(ButtonPrefab b)
        {
            b.OnPointerEnter(new PointerEventData(EventSystem.current));
            Input.SetMouseButton(0, true);
            Engine.Step(0.05f);
            Input.SetMouseButton(0, false);
            b.OnPointerExit(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void ASkinButtonPaintsForItsCostAndAStyleButtonPreviewsOnHoverAndChargesOnceOnClick()
        {
            Player_ResourceManager wallet = BuildWorld.Make(20);
            Foundation piece = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            ButtonPrefab paint = null, stone = null;
            Engine.Build(() =>
            {
                BuildingEdit edit = new GameObject("BuildingEdit").AddComponent<BuildingEdit>();
                edit.editUIGroup = new GameObject("EditUI");
                edit.curObjectConstruct = piece;
                // Disabling the component stops its own frame updates; it is kept here to hold the
                // piece the buttons work on.
                edit.enabled = false;
                paint = ShopButton(null, piece.currentStyle.skins[1]);
                stone = ShopButton(piece.styleLibrary.styles[1], null);
            });
            Engine.Step(0.05f);

            Click(paint);
            // 20 - 2 for the skin = 18.
            Assert.Equal(("Painted", 18), (piece.currentSkin.name, wallet.resources[0].amount));
            stone.OnPointerEnter(new PointerEventData(EventSystem.current));
            // Hovering puts the Stone style on for preview without taking any wood.
            Assert.Equal(("Stone", 18), (piece.currentStyle.name, wallet.resources[0].amount));
            Click(stone);
            // The click charges Stone's 8 wood once: 18 - 8 = 10.
            Assert.Equal(10, wallet.resources[0].amount);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AStyleWhoseFirstCostIsShortStaysLockedThoughItsLaterCostIsCovered()
        {
            Player_ResourceManager wallet = BuildWorld.Make(20);
            Scriptable_Resource gold = ScriptableObject.CreateInstance<Scriptable_Resource>();
            // Gold becomes the pouch's second resource, with none of it held.
            wallet.resources = new[] { wallet.resources[0], new Cost { resource = gold, amount = 0 } };
            Foundation piece = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            Style stone = piece.styleLibrary.styles[1];
            // This style has Stone's name and skins but costs 5 gold first and 8 wood second, so
            // the 20 wood covers the second cost while the gold falls short.
            Style dear = new Style { name = stone.name, skins = stone.skins, cost = new[] { new Cost { resource = gold, amount = 5 }, new Cost { resource = BuildWorld.Wood, amount = 8 } } };
            ButtonPrefab button = null;
            Engine.Build(() =>
            {
                BuildingEdit edit = new GameObject("BuildingEdit").AddComponent<BuildingEdit>();
                edit.editUIGroup = new GameObject("EditUI");
                edit.curObjectConstruct = piece;
                edit.enabled = false;
                button = ShopButton(dear, null);
                // A copy of the first cost slot gives the button a slot for each of the style's
                // two costs.
                button.costSlots = new[] { button.costSlots[0], Object.Instantiate(button.costSlots[0]) };
            });
            Engine.Step(0.05f);

            Click(button);
            // The piece keeps its first style and no wood is taken.
            Assert.Equal((piece.styleLibrary.styles[0].name, 20), (piece.currentStyle.name, wallet.resources[0].amount));
        }
    }
}
