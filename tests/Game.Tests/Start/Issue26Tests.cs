using Game.Tests.EnemiesJobs;
using GarneZo.Tasks.Actions;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>Issue 26: nav agents on the ground, a gone interactable leaves the choice, on the host's island.</summary>
    public class Issue26Tests : IslandTest
    {
        [Fact]
        public void AnEnemySentToAPointInItsAreaOrAfterThePlayerStaysOnTheGround()
        {
            Island();
            Transform player = Player.Instance.transform;
            Vector3 spot = new Vector3(player.position.x + 8f, 0f, player.position.z);
            Enemy_Navmesh enemy = EnemyRig.Enemy(spot, player);
            foreach (float height in new[] { -3f, 3f })
            {
                var pick = new GetPointInArea();
                pick.centre.value = spot + Vector3.up * height;
                pick.radius.value = 1f;
                EnemyRig.Run(pick, enemy);
                Assert.Equal(0f, pick.destination.value.y);
                Program.Run(2f);
                Assert.Equal(0f, enemy.transform.position.y, 3);
            }

            var chase = new MoveToGameObject();
            chase.target.value = player.gameObject;
            chase.keepDistance.value = 2f;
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
    }
}
