/*
 * Checks mineable rocks and random resource spawners in an island scene whose day lasts one real
 * minute, so a few seconds of run cover game hours. Node builds a 10 HP rock that hands its ore
 * straight to the player on death and has an obstruction checker for its respawn. The spawner
 * tests compare the spawner's own tally with what it actually spawned.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class MiningTests : EconomyTest
    {
        private Health Node(Vector3 pos, Scriptable_Resource ore)
        {
            Health health = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Rock");
                go.transform.position = pos;
                health = go.AddComponent<Health>();
                health.maxHP = 10;
                health.HP = 10;
                // A drop range of 3 to 3 gives a fixed 3 ore per rock.
                ItemDrop drop = new ItemDrop { awardType = ItemAwardType.GiveDirectlyToPlayer, resource = ore, dropRange = new Vector2Int(3, 3) };
                health.drops = new[] { new ResourceSpawnPoint { spawnedResources = new[] { drop } } };
                MineableResource node = go.AddComponent<MineableResource>();
                Set(node, "respawnTime", new TimeData(0, 0, 0, 1f));
                Set(node, "hitColliders", new Collider[] { go.AddComponent<BoxCollider>() });
                Set(node, "respawnChecker", new ResourceObstructionChecker());
            });
            return health;
        }

        [Fact]
        public void MinedNodeGivesOreAndRespawnsAfterItsTimeUnlessBuiltOver()
        {
            LoadIsland(8.1f, 1f);
            Scriptable_Resource stone = Res(ResourceTypes.Stone);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(stone, 0));
            Health open = Node(new Vector3(0, 0, 0), stone);
            Health covered = Node(new Vector3(20, 0, 0), stone);

            // Both rocks die, giving 3 + 3 = 6 stone, and a dead rock's collider is switched off.
            open.SetHP(0);
            covered.SetHP(0);
            Assert.Equal(6, Amount(stone));
            Assert.False(open.GetComponent<Collider>().enabled);
            // A wall placed over the covered rock before its respawn time is what keeps that rock
            // from coming back.
            GameObject wall = new GameObject("Wall");
            wall.layer = 22;
            wall.transform.position = new Vector3(20, 0, 0);
            wall.AddComponent<BoxCollider>();

            // 4 s of a one-minute day is 1.6 game hours, past the rock's respawn time. The open
            // rock returns with full HP while the covered one stays dead.
            Engine.Run(4f, 0.05f);
            Assert.True(open.GetComponent<Collider>().enabled);
            Assert.Equal(10, open.HP);
            Assert.False(covered.GetComponent<Collider>().enabled);
            Assert.Equal(0, covered.HP);
        }
    
        [Fact]
        public void SpawnerFillsUpAtStartAndRefillsAFreedPointOnItsNextTick()
        {
            LoadIsland(8.1f, 1f);
            GameObject shell = new GameObject("Shell");
            shell.SetActive(false);
            MineableResourceSpawnRandomizer spawner = null;
            Engine.Build(() =>
            {
                spawner = Ui<MineableResourceSpawnRandomizer>("Beach");
                spawner.resourcePrefab = shell.AddComponent<RandomlySpawnedResource>();
                spawner.spawnedObjectHolder = new GameObject("Spawned").transform;
                spawner.spawnTransformHolder = new GameObject("Points").transform;
                for (int i = 0; i < 3; i++)
                {
                    new GameObject("Point" + i).transform.SetParent(spawner.spawnTransformHolder);
                }
                // Replenish mode, capped at 2 objects even though there are 3 points, spawning one
                // per tick.
                spawner.behaviour = SpawnBehaviour.Replenish;
                spawner.maxAmount = 2;
                spawner.spawnPerTick = 1;
                spawner.respawnTime = new TimeData(0, 0, 0, 1f);
            });
            // Six seconds is long enough to reach the cap of 2.
            Engine.Run(6f, 0.05f);
            Assert.Equal(2, spawner.currentAmount);

            // OnDeath on a spawned object frees its point and lowers the count at once.
            spawner.spawnedObjectHolder.GetChild(0).GetComponent<RandomlySpawnedResource>().OnDeath();
            Assert.Equal(1, spawner.currentAmount);
            // A later tick within 3 s spawns one again, bringing the count back to 2.
            Engine.Run(3f, 0.05f);
            Assert.Equal(2, spawner.currentAmount);
        }

        [Fact]
        public void APooledRollThatMatchesNoEntryLeavesItsPointFree()
        {
            LoadIsland(8.1f, 1f);
            GameObject shell = new GameObject("Shell");
            shell.SetActive(false);
            MineableResourceSpawnRandomizer spawner = null;
            // A fixed seed makes the pooled rolls repeat from run to run.
            Random.InitState(1);
            Engine.Build(() =>
            {
                spawner = Ui<MineableResourceSpawnRandomizer>("Beach");
                spawner.useResourcePool = true;
                // The only pool entry has a max spawn chance of 51, so a roll can miss every
                // entry.
                spawner.resourcePool = new[] { new ResourcePool { resourcePrefab = shell.AddComponent<RandomlySpawnedResource>(), maxSpawnChance = 51 } };
                spawner.spawnedObjectHolder = new GameObject("Spawned").transform;
                spawner.spawnTransformHolder = new GameObject("Points").transform;
                for (int i = 0; i < 4; i++)
                {
                    new GameObject("Point" + i).transform.SetParent(spawner.spawnTransformHolder);
                }
                spawner.maxAmount = 4;
                spawner.respawnTime = new TimeData(0, 0, 0, 1f);
            });
            Engine.Run(1f, 0.05f);
            // A missed roll must not be counted, so the spawner's tally has to equal the number of
            // objects it actually made.
            Assert.Equal(spawner.spawnedObjectHolder.childCount, spawner.currentAmount);
        }
    }
}
