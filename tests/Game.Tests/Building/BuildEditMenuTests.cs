using Game.Tests.StartJobs;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildEditMenuTests : IslandTest
    {
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step(0.05f);
            Input.SetKey(key, false);
            Engine.Run(0.2f, 0.05f);
        }

        [Fact]
        public void TheEditKeyMenuAndTheRadialMenuEachWorkOnThePieceTheyOpenOn()
        {
            Play();
            Cost wood = BuildWorld.IslandWood(20);
            Vector3 player = Player.Instance.transform.position;
            Foundation near = BuildWorld.Place(new Vector3(player.x + 3, 0.7f, player.z));
            Foundation far = BuildWorld.Place(new Vector3(player.x + 10, 0.7f, player.z));
            Radial_EditMenu menu = (Radial_EditMenu)RadialMenu_Base.radialMenus[RadialMenuType.Edit];
            Radial_PaintMenu paints = (Radial_PaintMenu)RadialMenu_Base.radialMenus[RadialMenuType.Paint];
            Engine.Step(0.05f);

            Press(KeyCode.F);
            Input.mousePosition = Camera.main.WorldToScreenPoint(far.transform.position);
            Input.SetMouseButton(0, true);
            Engine.Step(0.05f);
            Assert.Same(far, menu.styleButtons[1].buildObject);
            Input.SetMouseButton(0, false);
            Press(KeyCode.F);

            Program.Press("Edit");
            near.iObj.BeginInteraction();
            paints.OpenMenu();
            paints.SetupSkinButtons();
            paints.skinButtons[1].OnPointerEnter(new PointerEventData(EventSystem.current));
            Input.SetMouseButton(1, true);
            Input.SetMouseButton(1, false);
            Engine.Step(0.05f);
            Assert.Equal(("Painted", "Plain", 18), (near.currentSkin.name, far.currentSkin.name, wood.amount));
            Assert.Equal("", errors);
        }
    }
}
