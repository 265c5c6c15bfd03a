/*
 * Tests for breakable props and pickup spawning, run against a built world through the shared
 * EconomyTest helpers. The first test breaks a crate that has a loose plank and a whole-mesh
 * child, then checks the drop, the physics release and the later settling. The second builds a
 * spawner over three free points and checks that the spawn count, not the number of points,
 * decides how many pickups appear.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class PropTests : EconomyTest
    {
        [Fact]
        public void BrokenCrateReleasesDebrisGivesDropsAndSettles()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 0));
            DestructibleItem crate = Ui<DestructibleItem>("Crate");
            Transform parts = new GameObject("Parts").transform;
            parts.SetParent(crate.transform);
            GameObject plank = new GameObject("Plank");
            plank.transform.SetParent(parts);
            plank.AddComponent<BoxCollider>().enabled = false;
            Rigidbody body = plank.AddComponent<Rigidbody>();
            body.isKinematic = true;
            new GameObject("WholeMesh").transform.SetParent(parts);
            Set(crate, "collidersParent", parts);
            Set(crate, "destroyTime", 1f);
            // A drop range of (4, 4) has equal bounds, so exactly 4 wood is expected to go
            // straight into the inventory.
            ItemDrop drop = new ItemDrop { awardType = ItemAwardType.GiveDirectlyToPlayer, resource = wood, dropRange = new Vector2Int(4, 4) };
            Set(crate, "endSpawnPoints", new[] { new ResourceSpawnPoint { spawnedResources = new[] { drop } } });

            // One 0.02 s step after death should have paid the drop and released the plank. The
            // child count of 1 means the WholeMesh sibling is gone and only the plank is left.
            crate.StartDeath();
            Engine.Step(0.02f);
            Assert.Equal(4, Amount(wood));
            Assert.False(body.isKinematic);
            Assert.True(plank.GetComponent<Collider>().enabled);
            Assert.Equal(1, parts.childCount);

            // Running 1.1 s passes the 1 s destroyTime, after which the plank is expected to be
            // kinematic again with its collider off.
            Engine.Run(1.1f);
            Assert.True(body.isKinematic);
            Assert.False(plank.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void ScatteredPickupsSpawnOncePerCountAtFreePoints()
        {
            GameObject shell = new GameObject("Shell");
            shell.SetActive(false);
            Transform points = new GameObject("Points").transform;
            for (int i = 0; i < 3; i++)
            {
                new GameObject("Point" + i).transform.SetParent(points);
            }
            Transform spawned = new GameObject("Spawned").transform;
            Engine.Build(() =>
            {
                SpawnItem item = Ui<SpawnItem>("Shells");
                item.spawnPositions = points;
                item.spawningParent = spawned;
                item.pickupPrefab = new[] { shell };
                DestructiblesSpawnController controller = Ui<DestructiblesSpawnController>("Spawner");
                controller.spawnItems = new[] { item };
                // There are three points but a count of 2, so two shells should appear under the
                // spawned parent.
                controller.spawnAmounts = new[] { 2 };
            });

            Assert.Equal(2, spawned.childCount);
            NoExceptions();
        }
    }
}
