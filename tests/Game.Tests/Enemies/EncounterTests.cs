/*
 * Covers the enemy manager, spawners, encounter selection, respawn timing and the boss bar. Each
 * test runs on its own small rig of GameObjects from EnemyRig and Engine.Build. The tests step the
 * engine clock and check which enemies are active and the manager's encounter state. They also
 * check the chosen encounter's kill counter and ended event, respawn counts and the fill amounts
 * of the boss bar.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Enemy manager, spawners and encounters, respawn timers and the boss bar (J22-J25).</summary>
    public class EncounterTests : Game.Tests.StartJobs.IslandTest
    {
        /// <summary>The scene's wiring of an enemy prefab: death despawns it.</summary>
        private class DespawnOnDeath : MonoBehaviour
        {
            /// <summary>
            /// Awake hooks Health's death to the RespawnHandler's Despawn, so a killed instance of
            /// the enemy prefab despawns.
            /// </summary>
            private void Awake()
            {
                GetComponent<Health>().onDeath.AddListener(() => GetComponent<RespawnHandler>().Despawn());
            }
        }

        [Fact]
        public void ManagerCullsFarEnemiesAndLeavesCombatWhenFightersDrop()
        {
            Engine.Build(() => new GameObject("EnemyManager").AddComponent<EnemyManager>());
            var target = new GameObject("Player").transform;
            // 50 units from the target, so it should be culled; the three fighters sit on the
            // target.
            var far = EnemyRig.Enemy(new Vector3(50, 0, 0), target);
            var fighters = new[] { EnemyRig.Enemy(Vector3.zero, target), EnemyRig.Enemy(Vector3.zero, target), EnemyRig.Enemy(Vector3.zero, target) };
            Engine.Run(0.2f);
            Assert.False(far.gameObject.activeSelf);
            Assert.True(fighters[0].gameObject.activeSelf);
            // The far enemy is now 5 units away, and the manager is expected to reactivate it
            // within 1.2 s.
            target.position = new Vector3(45, 0, 0);
            Engine.Run(1.2f);
            Assert.True(far.gameObject.activeSelf);

            // Two fighters in combat are not enough for InCombat; adding the third one below is.
            fighters[0].EnterCombat();
            fighters[1].EnterCombat();
            Engine.Step(1f / 30f);
            Assert.Equal(EncounterState.OutOfEncounter, EnemyManager.instance.encounterState);
            fighters[2].EnterCombat();
            Engine.Step(1f / 30f);
            Assert.Equal(EncounterState.InCombat, EnemyManager.instance.encounterState);
            // Killing one fighter and taking another out of the encounter leaves one, and the
            // state drops back to OutOfEncounter on the next frame.
            fighters[2].Kill();
            fighters[1].ExitEncounter();
            Engine.Step(1f / 30f);
            Assert.Equal(EncounterState.OutOfEncounter, EnemyManager.instance.encounterState);
        }

        [Fact]
        public void EncounterStartsTheEncounterItPreparedAndEndsWhenAllAreKilled()
        {
            EnemyRig.FakePlayer(new Vector3(0, 0, 3));
            Engine.Build(() => new GameObject("EnemyManager").AddComponent<EnemyManager>());
            var prefab = EnemyRig.Enemy(Vector3.zero);
            prefab.gameObject.AddComponent<DespawnOnDeath>();
            prefab.transform.SetParent(EnemyRig.Prefab("Enemies").transform);
            var encounters = new EnemyEncounter[2];
            EncounterSelector selector = null;
            Engine.Build(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var go = new GameObject("Spawner" + i);
                    go.AddComponent<Health>().maxHP = 10;
                    go.AddComponent<RespawnHandler>();
                    var s = go.AddComponent<EnemySpawner>();
                    s.enemyPrefab = prefab;
                    s.activeRadius = 10;
                    s.telegraphTime = 0.5f;
                    s.spawnPoints = new[] { new GameObject("Point").transform };
                    s.waitParticles = s.spawnParticles = EnemyRig.Prefab("Dust").AddComponent<ParticleSystem>();
                    encounters[i] = new GameObject("Encounter" + i).AddComponent<EnemyEncounter>();
                    encounters[i].spawners = new[] { s };
                    encounters[i].spawns = new[] { new EnemySpawn { enemy = prefab, spawnPos = new GameObject("Pos").transform } };
                }
                var sel = new GameObject("Selector");
                sel.AddComponent<RespawnHandler>();
                selector = sel.AddComponent<EncounterSelector>();
                selector.encounters = encounters;
                selector.encounterForcesCombat = true;
                // The kill counter tracks the enemies of the chosen encounter; its killables list
                // is read below.
                selector.counter = sel.AddComponent<GarneZo.Logic.KillCounter>();
            });
            int ended = 0;
            selector.OnEncounterEnded.AddListener(() => ended++);
            // A fixed seed makes the selector's random pick repeatable; with seed 2 it picks
            // encounter 1.
            Random.InitState(2);
            Engine.Step(1f / 30f);
            Assert.Equal(1, selector.chosenEncounter);
            var spawner = encounters[1].spawners[0];
            // The chosen encounter's spawner is disabled, while the other encounter's spawner
            // stays enabled.
            Assert.False(spawner.enabled);
            Assert.True(encounters[0].spawners[0].enabled);

            selector.BeginEncounter();
            Assert.Same(selector, EncounterSelector.CurrentEncounter);
            // One second outlasts the 0.5 s telegraph, so the pooled enemy has spawned.
            Engine.Run(1f);
            Assert.Equal(EncounterState.InCombat, EnemyManager.instance.encounterState);
            Enemy_Navmesh pooled = Assert.Single(spawner.pool);
            Assert.True(pooled.gameObject.activeSelf);
            Assert.Equal(3, selector.counter.killables.Count);

            // Iterates a copy in case killing removes entries from the counter's list.
            foreach (Health h in new List<Health>(selector.counter.killables))
            {
                if (h != pooled.health)
                {
                    h.SetHP(0);
                    h.gameObject.SetActive(false);
                }
            }
            Assert.Equal(0, ended);
            // The last kill raises OnEncounterEnded at once and clears CurrentEncounter, before
            // any frame is stepped.
            pooled.health.SetHP(0);
            Assert.Equal(1, ended);
            Assert.Null(EncounterSelector.CurrentEncounter);
            Engine.Step(1f / 30f);
            Assert.Equal(EncounterState.OutOfEncounter, EnemyManager.instance.encounterState);
        }

        [Fact]
        public void ASpawnStartedDuringAnotherTelegraphBringsASecondEnemy()
        {
            EnemyRig.FakePlayer(new Vector3(0, 0, 3));
            var prefab = EnemyRig.Enemy(Vector3.zero);
            prefab.transform.SetParent(EnemyRig.Prefab("Enemies").transform);
            EnemySpawner spawner = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Spawner");
                go.AddComponent<RespawnHandler>();
                spawner = go.AddComponent<EnemySpawner>();
                spawner.enemyPrefab = prefab;
                spawner.activeRadius = 10;
                // Each spawn starts 0.5 s after the last, so the second begins while the first
                // spawn's 0.5 s telegraph can still be running.
                spawner.spawnInterval = spawner.telegraphTime = 0.5f;
                spawner.spawnPoints = new[] { new GameObject("Point").transform };
                spawner.waitParticles = spawner.spawnParticles = EnemyRig.Prefab("Dust").AddComponent<ParticleSystem>();
            });
            Engine.Run(1.2f);
            // Within 1.2 s both spawns finish, so two pooled enemies are active.
            Assert.Equal(2, spawner.pool.FindAll(e => e.gameObject.activeSelf).Count);
        }

        [Fact]
        public void RespawnComesBackOnceAfterItsInGameTimeButNotForOneDestroyedOnDespawn()
        {
            Engine.Build(() =>
            {
                var sky = new GameObject("Sky") { tag = "SkyDome" };
                // 0.24 real minutes per game day is 14.4 s, so the 1 hour respawn time below lasts
                // 0.6 real seconds.
                sky.AddComponent<TOD_Time>().DayLengthInMinutes = 0.24f;
                new GameObject("GameManager").AddComponent<GameManager>().skyDome = sky.AddComponent<TOD_Sky>();
            });
            var rock = new GameObject("Rock");
            var respawner = rock.AddComponent<RespawnHandler>();
            // respawnTime is private and set by reflection; the last TimeData argument is the
            // hour, as in ClockWorld.
            EngineTest.Set(respawner, "respawnTime", new TimeData(0, 0, 0, 1f));
            int respawns = 0;
            respawner.OnRespawn.AddListener(() =>
            {
                respawns++;
                rock.SetActive(true);
            });
            // Despawning starts the respawn timer.
            respawner.OnDespawn.AddListener(respawner.StartRespawn);
            var crab = new GameObject("Crab").AddComponent<RespawnHandler>();
            // The crab's respawn would add 10, so a count of exactly 1 also shows it never came
            // back.
            crab.destroyOnDespawn = true;
            EngineTest.Set(crab, "respawnTime", new TimeData(0, 0, 0, 1f));
            crab.OnRespawn.AddListener(() => respawns += 10);
            crab.OnDespawn.AddListener(crab.StartRespawn);
            // One frame so the handlers and the clock start before despawning.
            Engine.Step(1f / 30f);

            respawner.Despawn();
            crab.Despawn();
            Assert.False(rock.activeSelf);
            // At 0.4 s the 0.6 s have not passed. By 1.2 s the rock is back, and 2 more seconds
            // show it returns only once.
            Engine.Run(0.4f, 1f / 30f);
            Assert.Equal(0, respawns);
            Engine.Run(0.8f, 1f / 30f);
            Assert.True(rock.activeSelf);
            Engine.Run(2f, 1f / 30f);
            Assert.Equal(1, respawns);
        }

        [Fact]
        public void BossBarShowsTheBossAndTheTrailingFillCatchesUp()
        {
            // Builds the island scene that holds the BossUI instance.
            Island();
            BossUI ui = BossUI.instance;
            var boss = EnemyRig.Enemy(Vector3.zero);
            var bridge = new GameObject("Bridge").AddComponent<BossHealthUIBridge>();
            bridge.bossName = "Crab King";
            bridge.bossHP = boss.health;
            Engine.Step(1f / 30f);

            bridge.StartBossFight();
            Assert.True(ui.uiGroup.activeSelf);
            Assert.Equal("Crab King", ui.bossText.text);
            // The instant fill jumps to 0.4, which implies a 100 HP maximum. After 0.1 s the
            // trailing fill has only reached 0.9, and it catches up within the next second.
            boss.health.SetHP(40);
            Engine.Step(0.1f);
            Assert.Equal(0.4f, ui.instantFill.fillAmount, 3);
            Assert.Equal(0.9f, ui.lerpFill.fillAmount, 2);
            Engine.Run(1f);
            Assert.Equal(0.4f, ui.lerpFill.fillAmount, 3);
            bridge.EndBossFight();
            Assert.False(ui.uiGroup.activeSelf);
        }
    }
}
