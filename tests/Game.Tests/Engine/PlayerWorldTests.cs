using Game.Tests.PlayerJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.EngineJobs
{
    /// <summary>The player's UI and ground as Unity gives them: the hotbar selector's RectTransform, the navmesh ahead.</summary>
    public class PlayerWorldTests : EngineTest
    {
        [Fact]
        public void TheHotbarSelectorMovesOntoTheNextSlotsBorder()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Profile<Weapon>("Sword"), PlayerRig.Profile<Weapon>("Axe")));
            PlayerRig.Run(0.1f);
            Hotbar bar = Hotbar.instance;
            // Moves slot 1 off slot 0 so the two borders differ and the NotEqual check can fail.
            bar.itemSlots[1].transform.localPosition = new Vector3(60f, 0f, 0f);

            // A positive scroll selects the next slot.
            rig["HotbarSelector"].Raise(1f);
            Assert.Equal(1, bar.selectedSlot);
            Assert.Equal(bar.itemSlots[1].boarder.transform.position, bar.selector.transform.position);
            Assert.NotEqual(bar.itemSlots[0].boarder.transform.position, bar.selector.transform.position);
        }

        [Fact]
        public void AutoWalkToAnInteractableIsCancelledAtALedge()
        {
            PlayerRig rig = new PlayerRig();
            // Shifts the ground so the walk toward the chest runs off its edge.
            GameObject.Find("Ground").transform.position = new Vector3(0f, -0.5f, -97f);
            InteractableObject chest = InteractionWalkTests.Chest(8f);
            int begun = 0;
            chest.beginEvents.AddListener(() => begun++);
            PlayerRig.Run(0.2f);

            EventHandler.OnManualInteractionCheck(chest.interactionColliders[0]);
            // The press sets off the auto-walk toward the chest.
            rig.Press("Attack");
            PlayerRig.Run(1.5f);
            Assert.False(PlayerInfo.autoWalking);
            // Zero means the interaction never began after the walk was cut short.
            Assert.Equal(0, begun);
        }
    }
}
