/*
 * Checks that the edit menu opened with the F key and the radial edit menu opened through the Edit
 * button each act on the piece they were opened over. Two foundations are placed, the key menu is
 * aimed at the far one, and painting through the radial menu afterwards must change only the near
 * one and charge the pouch once.
 */
using Game.Tests.StartJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildEditMenuTests : IslandTest
    {
        /// <summary>
        /// Holds the key for a single 0.05 s frame, then runs four more 0.05 s frames with it
        /// released, so the key's press and its release each fall in their own frame.
        /// </summary>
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
            Engine.Step(0.05f);

            Press(KeyCode.F);
            Input.mousePosition = Camera.main.WorldToScreenPoint(far.transform.position);
            Input.SetMouseButton(0, true);
            Engine.Step(0.05f);
            // The key menu's second style button must now point at the far piece, the one under
            // the cursor when it was clicked.
            Assert.Same(far, menu.styleButtons[1].buildObject);
            Input.SetMouseButton(0, false);
            Press(KeyCode.F);

            Program.Press("Edit");
            BuildWorld.PaintWithSecondSkin(near);
            // Only the near piece takes the paint and the far one keeps its plain skin; the pouch
            // is expected at 18 after paying for that one skin.
            Assert.Equal(("Painted", "Plain", 18), (near.currentSkin.name, far.currentSkin.name, wood.amount));
            Assert.Equal("", errors);
        }
    }
}
