/*
 * Checks that clicking a walk-to interactable six units ahead starts auto-walking. The player
 * reaches the object, auto-walking stops, and the interaction begins exactly once. Chest is
 * internal static so other tests can place the same object.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class InteractionWalkTests : EngineTest
    {
        /// <summary>A chest ahead of the player at z, which the player walks to when it is clicked.</summary>
        internal static InteractableObject Chest(float z)
        {
            // A unit trigger box at z. Listing the box in interactionColliders is what lets a
            // manual check on that collider find the chest.
            BoxCollider box = PlayerRig.Box("Chest", new Vector3(0f, 0f, z), Vector3.one);
            box.gameObject.AddComponent<MeshRenderer>();
            InteractableObject chest = box.gameObject.AddComponent<InteractableObject>();
            chest.walkTo = true;
            chest.interactionColliders.Add(box);
            return chest;
        }

        [Fact]
        public void ClickingAFarInteractableWalksToItThenBeginsTheInteraction()
        {
            PlayerRig rig = new PlayerRig();
            InteractableObject chest = Chest(6f);
            int begun = 0;
            chest.beginEvents.AddListener(() => begun++);
            PlayerRig.Run(0.2f);

            // The manual check targets the chest's collider before the Attack press acts as the
            // click.
            EventHandler.OnManualInteractionCheck(chest.interactionColliders[0]);
            rig.Press("Attack");
            Assert.True(PlayerInfo.autoWalking);
            // Within 1.5 s the player covers about 6 units, ends past z 5 and begins the
            // interaction once.
            PlayerRig.Run(1.5f);

            Assert.Equal(1, begun);
            Assert.Same(chest, InteractionManager.currentInteraction);
            Assert.False(PlayerInfo.autoWalking);
            Assert.True(rig.Player.transform.position.z > 5f);
        }
    }
}
