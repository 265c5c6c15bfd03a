/*
 * Places enemies and interactables on the loaded island, then checks where nav agents end up and
 * which interactable the Interact key begins. The enemy test uses EnemyRig to build an
 * Enemy_Navmesh and to run the NodeCanvas actions GetPointInArea and MoveToGameObject on it. The
 * interactable test builds bare posts with Post and follows InteractionManager's nextInteraction
 * and currentInteraction.
 */
using Game.Tests.EnemiesJobs;
using GarneZo.Tasks.Actions;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>Nav agents on the ground, and a gone interactable leaving the choice, on the host's island.</summary>
    public class NavAndTargetTests : IslandTest
    {
        [Fact]
        public void AnEnemySentToAPointInItsAreaOrAfterThePlayerStaysOnTheGround()
        {
            Island();
            Transform player = Player.Instance.transform;
            // The spot lies 8 m along x from the player, at ground height 0.
            Vector3 spot = new Vector3(player.position.x + 8f, 0f, player.position.z);
            Enemy_Navmesh enemy = EnemyRig.Enemy(spot, player);
            // Centres 3 m below and 3 m above the ground must both give a destination on the
            // ground.
            foreach (float height in new[] { -3f, 3f })
            {
                var pick = new GetPointInArea();
                pick.centre.value = spot + Vector3.up * height;
                pick.radius.value = 1f;
                EnemyRig.Run(pick, enemy);
                Assert.Equal(0f, pick.destination.value.y);
                Program.Run(2f);
                // After 2 s the enemy must be at y 0, to three decimal places.
                Assert.Equal(0f, enemy.transform.position.y, 3);
            }

            var chase = new MoveToGameObject();
            chase.target.value = player.gameObject;
            chase.keepDistance.value = 2f;
            // With a keep distance of 2, chasing the player must end in Success while the enemy
            // stays on the ground.
            EnemyRig.Run(chase, enemy, 5);
            Assert.Equal(Status.Success, chase.status);
            Assert.Equal(0f, enemy.transform.position.y, 3);

            // Off the island's ground there is no point to go to.
            var off = new GetPointInArea();
            off.centre.value = new Vector3(500f, 0f, 500f);
            EnemyRig.Run(off, enemy);
            Assert.Equal(Vector3.zero, off.destination.value);
            Assert.Equal("", errors);
        }

        /// <summary>An interactable post this far ahead of the player, within reach, counting its begins.</summary>
        private static InteractableObject Post(float ahead, int[] begun, int index)
        {
            Transform player = Player.Instance.transform;
            var go = new GameObject("Post " + index);
            // The posts lie along the player's forward, so the one 1 m ahead is nearest.
            go.transform.position = player.position + player.forward * ahead;
            go.AddComponent<MeshRenderer>();
            var post = go.AddComponent<InteractableObject>();
            // A reach of 5 covers all three posts, which stand at 1, 2 and 3 m.
            EngineTest.Set(post, "_interactDistance", 5);
            // Each post counts its begins in its own slot of the shared array.
            post.beginEvents.AddListener(() => begun[index]++);
            return post;
        }

        [Fact]
        public void AfterTheBestInteractableIsDestroyedOrHiddenTheNextOneBeginsOnInteract()
        {
            Island();
            int[] begun = new int[3];
            // The nearest joins the choice last, so its stale score would still win after it is gone.
            InteractableObject[] posts = { Post(3f, begun, 0), Post(2f, begun, 1), Post(1f, begun, 2) };
            Program.Run(0.5f);
            Assert.Same(posts[2], InteractionManager.nextInteraction);

            Object.Destroy(posts[2].gameObject);
            Program.Run(0.5f);
            Program.Press("Interact");
            // With the 1 m post gone, Interact has to begin the 2 m post, giving {0, 1, 0}.
            Assert.Equal(new[] { 0, 1, 0 }, begun);

            posts[1].gameObject.SetActive(false);
            Program.Run(0.5f);
            Program.Press("Interact");
            // Hiding the 2 m post leaves the 3 m post, giving {1, 1, 0}.
            Assert.Equal(new[] { 1, 1, 0 }, begun);
            Assert.Same(posts[0], InteractionManager.currentInteraction);
            Assert.Equal("", errors);
        }
    }
}
