using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using WildLife;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Wildlife spawning, roaming, fleeing, hiding and respawning on the flat NavMesh (J35).</summary>
    public class WildlifeTests : EngineTest
    {
        private Spawner rabbits;
        private Spawner empty;

        private void BuildZones(params string[] coverTags)
        {
            // The player starts 100 units away so nothing flees at spawn.
            EnemyRig.FakePlayer(new Vector3(100, 0, 0));
            var prefab = EnemyRig.Prefab("Rabbit");
            var rabbit = prefab.AddComponent<Rabbit>();
            EngineTest.Set(rabbit, "m_Agent", prefab.AddComponent<NavMeshAgent>());
            EngineTest.Set(rabbit, "m_Animator", prefab.AddComponent<Animator>());
            EngineTest.Set(rabbit, "m_CreatureRenderer", prefab.AddComponent<MeshRenderer>());
            EngineTest.Set(rabbit, "m_CreatureMaterials", new List<Material> { new Material((Shader)null) });
            // Cover tags: the no-cover test passes none, so fleeing rabbits have nowhere to run
            // and hide.
            EngineTest.Set(rabbit, "m_TargetsTags", new List<string>(coverTags));
            // Mask 1 is the Default layer, where the tree body sits.
            EngineTest.Set(rabbit, "m_TargetsLayer", (LayerMask)1);
            // The cover the rabbits flee toward, 10 units along +x.
            EnemyRig.Body("Tree", new Vector3(10, 0, 0), "Tree");
            PlayerJobs.PlayerRig.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), false);
            Engine.Build(() =>
            {
                rabbits = new GameObject("RabbitSpawner").AddComponent<Spawner>();
                EngineTest.Set(rabbits, "m_Creatures", new List<GameObject> { prefab });
                // Min and max both 2, so exactly two rabbits spawn.
                EngineTest.Set(rabbits, "m_MinNrOfCreatures", 2);
                EngineTest.Set(rabbits, "m_MaxNrOfCreatures", 2);
                EngineTest.Set(rabbits, "m_SpawnAreaSize", 3f);
                empty = new GameObject("EmptySpawner").AddComponent<Spawner>();
                // A zone 2 spawner with no creature prefabs, which must stay empty.
                EngineTest.Set(empty, "m_Zone", 2);
                var manager = new GameObject("WildLife").AddComponent<Manager>();
                EngineTest.Set(manager, "zones", new List<Manager.Zone> { Zone(1, rabbits), Zone(2, empty) });
                // A fixed 2 s respawn, so the 2.2 s wait below covers it.
                EngineTest.Set(manager, "m_RespawnTime", new Vector2Int(2, 2));
            });
        }

        private static Manager.Zone Zone(int number, Spawner spawner)
        {
            var zone = new Manager.Zone { Number = number };
            // Every zone lists all three kinds; only rabbits have a spawner and a rate of 1 to 1,
            // the others 0.
            foreach (Creature.Kind kind in new[] { Creature.Kind.Crab, Creature.Kind.Rabbit, Creature.Kind.Fox })
            {
                var type = new Manager.SpawnerType { Kind = kind };
                if (kind == Creature.Kind.Rabbit)
                {
                    type.InactiveSpawners.Add(spawner);
                }
                zone.SpawnerTypes.Add(type);
                zone.SpawnRates.Add(new Manager.SpawnRate { m_Kind = kind, m_MinMax = kind == Creature.Kind.Rabbit ? Vector2Int.one : Vector2Int.zero });
            }
            return zone;
        }

        [Fact]
        public void RabbitsSpawnRoamAndFleeFromThePlayerTowardCover()
        {
            BuildZones("Tree");
            Assert.Equal(2, rabbits.Creatures.Count);
            Assert.Empty(empty.Creatures);
            Creature first = rabbits.Creatures[0];
            Assert.True(Vector3.Distance(first.transform.position, rabbits.transform.position) <= 3f);

            var start = first.transform.position;
            // Waits up to 600 frames, 20 s, for roaming to begin.
            for (int i = 0; i < 600 && first.state != Creature.State.Roaming; i++)
            {
                Engine.Step(1f / 30f);
            }
            Engine.Run(3f, 1f / 30f);
            Assert.NotEqual(start, first.transform.position);

            // The player stands 1 unit on the -x side, so fleeing heads +x, toward the tree.
            Player.Instance.transform.position = first.transform.position - new Vector3(1, 0, 0);
            Engine.Run(0.2f, 1f / 30f);
            Assert.Equal(Creature.State.Fleeing, first.state);
            Engine.Run(0.5f, 1f / 30f);
            Assert.True(first.transform.position.x > Player.Instance.transform.position.x + 2f);
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }

        [Fact]
        public void WithoutCoverRabbitsHideAndTheSpawnerRespawnsThemLater()
        {
            BuildZones();
            var spawned = new List<Creature>(rabbits.Creatures);
            // With no cover tags the rabbits hide, and hidden ones leave the spawner's list.
            Player.Instance.transform.position = rabbits.transform.position;
            Engine.Run(0.5f, 1f / 30f);
            Assert.All(spawned, c => Assert.Equal(Creature.State.Hiding, c.state));
            Assert.Empty(rabbits.Creatures);
            Player.Instance.transform.position = new Vector3(100, 0, 0);
            Engine.Run(2.2f, 1f / 30f);
            Assert.Equal(2, rabbits.Creatures.Count);
            Engine.Run(3f, 1f / 30f);
            // Hidden rabbits end up destroyed; Unity's == null is true for destroyed objects.
            Assert.All(spawned, c => Assert.True(c == null));
        }
    }
}
