/*
 * Takes one foundation through painting, restyling and deletion from the radial edit menu, and
 * checks the pouch after each step. From the asserts: the second skin costs 2 (down to 18),
 * switching to Stone charges 3 more (down to 15), and deleting the piece refunds 8 (up to 23).
 */
using Game.Tests.StartJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildEditTests : IslandTest
    {
        [Fact]
        public void RepaintRestyleAndDeleteChargeAndRefundTheDifference()
        {
            Play();
            Cost wood = BuildWorld.IslandWood(20);
            Vector3 player = Player.Instance.transform.position;
            Foundation piece = BuildWorld.Place(new Vector3(player.x + 3, 0.7f, player.z));
            Radial_EditMenu menu = (Radial_EditMenu)RadialMenu_Base.radialMenus[RadialMenuType.Edit];
            Program.Press("Edit");

            BuildWorld.PaintWithSecondSkin(piece);
            Assert.Equal("Painted", piece.currentSkin.name);
            Assert.Equal(18, wood.amount);

            // The piece's interaction is begun before restyling, as it is again before deleting.
            piece.iObj.BeginInteraction();
            menu.styleButtons[1].PurchaseStyle();
            Assert.Equal("Stone", piece.currentStyle.name);
            Assert.Equal(15, wood.amount);

            piece.iObj.BeginInteraction();
            menu.destroyButton.GetComponent<BuildEditButton_Destroy>().DestroyBuildObject();
            // A frame passes before the refund and the removal of every Building are checked.
            Engine.Step(0.05f);
            Assert.Equal(23, wood.amount);
            Assert.Empty(Object.FindObjectsOfType<Building>());
            Assert.Equal("", errors);
        }
    }
}
