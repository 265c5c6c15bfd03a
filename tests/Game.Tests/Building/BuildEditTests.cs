using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildEditTests : EngineTest
    {
        private static T Part<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        internal static BuildEditButton_Style StyleButton(GameObject menu)
        {
            BuildEditButton_Style b = Part<BuildEditButton_Style>(menu, "Style");
            b.anim = b.gameObject.AddComponent<Animator>();
            b.styleName = Part<TextMeshProUGUI>(b.gameObject, "Name");
            b.styleIcon = Part<Image>(b.gameObject, "Icon");
            b.styleColorFade = Part<Image>(b.gameObject, "Fade");
            b.hoverOutline = Part<Image>(b.gameObject, "Outline");
            b.hoverIcon = Part<Image>(b.gameObject, "Lock");
            GameObject slot = new GameObject("Cost");
            slot.transform.SetParent(b.transform);
            Part<Image>(slot, "Back");
            Part<Image>(slot, "Resource");
            Part<TextMeshProUGUI>(slot, "Amount");
            b.costSlots = new[] { slot };
            return b;
        }

        internal static BuildEditButton_Skin SkinButton(GameObject menu)
        {
            BuildEditButton_Skin b = Part<BuildEditButton_Skin>(menu, "Skin");
            b.anim = b.gameObject.AddComponent<Animator>();
            b.skinName = Part<TextMeshProUGUI>(b.gameObject, "Name");
            b.skinIcon = Part<Image>(b.gameObject, "Icon");
            b.skinColorFade = Part<Image>(b.gameObject, "Fade");
            b.hoverOutline = Part<Image>(b.gameObject, "Outline");
            b.hoverIcon = Part<Image>(b.gameObject, "Lock");
            b.costSlot = Part<TextMeshProUGUI>(b.gameObject, "Cost");
            return b;
        }

        [Fact]
        public void RepaintRestyleAndDeleteChargeAndRefundTheDifference()
        {
            Player_ResourceManager wallet = BuildWorld.Make(20);
            Foundation piece = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            InteractableObject iObj = piece.gameObject.AddComponent<InteractableObject>();
            iObj.enabled = false;
            iObj.requestedMenu = RadialMenuType.Edit;
            Radial_EditMenu menu = null;
            BuildEditButton_Skin paint = null;
            Engine.Build(() =>
            {
                BuildingEdit edit = new GameObject("BuildingEdit").AddComponent<BuildingEdit>();
                edit.editUIGroup = new GameObject("EditUI");
                edit.curObjectConstruct = piece;
                edit.enabled = false;
                menu = new GameObject("EditMenu").AddComponent<Radial_EditMenu>();
                EngineTest.Set(menu, "menuType", RadialMenuType.Edit);
                BuildEditButton_Destroy destroy = Part<BuildEditButton_Destroy>(menu.gameObject, "Destroy");
                destroy.anim = destroy.gameObject.AddComponent<Animator>();
                destroy.hoverOutline = new GameObject("Outline");
                destroy.hoverOutline.transform.SetParent(destroy.transform);
                menu.destroyButton = destroy.gameObject;
                menu.styleButtons = new[] { StyleButton(menu.gameObject), StyleButton(menu.gameObject) };
                paint = SkinButton(new GameObject("PaintMenu"));
                paint.thisSkin = piece.currentStyle.skins[1];
            });
            Engine.Step(0.05f);

            paint.OnPointerEnter(new PointerEventData(EventSystem.current));
            Input.SetMouseButton(1, true);
            Input.SetMouseButton(1, false);
            Engine.Step(0.05f);
            Assert.Equal("Painted", piece.currentSkin.name);
            Assert.Equal(18, wallet.resources[0].amount);

            iObj.BeginInteraction();
            menu.styleButtons[1].PurchaseStyle();
            Assert.Equal("Stone", piece.currentStyle.name);
            Assert.Equal(15, wallet.resources[0].amount);

            iObj.BeginInteraction();
            menu.destroyButton.GetComponent<BuildEditButton_Destroy>().DestroyBuildObject();
            Engine.Step(0.05f);
            Assert.Equal(23, wallet.resources[0].amount);
            Assert.Empty(Object.FindObjectsOfType<Building>());
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
