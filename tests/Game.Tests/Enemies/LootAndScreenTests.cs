/*
 * Checks loot drops on an enemy's death and the player's low-health screen effects. The loot test
 * kills an enemy holding one ResourceSpawnPoint and counts clones by name with EnemyRig.Count. The
 * screen test sets a faked player's HP and reads the camera's post-processing profile over timed
 * runs.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Loot drops on death (J27) and the low-health screen effects (J26).</summary>
    public class LootAndScreenTests : EngineTest
    {
        [Fact]
        public void DeathSpawnsTheDropsThatPassTheirChanceAroundTheBody()
        {
            var enemy = EnemyRig.Enemy(new Vector3(3, 0, 0));
            var shell = EnemyRig.Prefab("Shell");
            var claw = EnemyRig.Prefab("Claw");
            var point = new ResourceSpawnPoint { radius = 0.5f };
            // A chance of 1 always passes and a chance of 0 never does. A dropRange of 2 to 2
            // gives exactly two shells.
            point.spawnedResources = new[]
            {
                new ItemDrop { awardType = ItemAwardType.SpawnPickups, itemPrefab = shell, dropChance = 1, dropRange = new Vector2Int(2, 2) },
                new ItemDrop { awardType = ItemAwardType.SpawnPickups, itemPrefab = claw, dropChance = 0, dropRange = new Vector2Int(1, 1) }
            };
            enemy.health.drops = new[] { point };
            Engine.Step(1f / 30f);

            enemy.Kill();
            Assert.Equal(2, EnemyRig.Count("Shell(Clone)"));
            Assert.Equal(0, EnemyRig.Count("Claw(Clone)"));
            // Each shell clone must lie within the point's 0.5 radius of (3,0.5,0), half a unit
            // above the enemy.
            Assert.All(Object.FindObjectsOfType<Transform>(), t => Assert.True(t.name != "Shell(Clone)" || Vector3.Distance(t.position, new Vector3(3, 0.5f, 0)) <= 0.5f));
        }

        [Fact]
        public void LowHealthTintsTheScreenAtOnceOnLoadThenEasesWithDamageAndClearsAtFullHealth()
        {
            // The static registry is cleared so that singletons left by earlier tests cannot
            // resolve here.
            NamedSingleton.namedSingletons.Clear();
            var player = EnemyRig.FakePlayer(Vector3.zero);
            player.health = player.GetComponent<Health>();
            // HP is set before the effects are built, so the very first frame applies the tint at
            // once.
            player.health.HP = 10;
            HealthFX fx = null;
            Engine.Build(() =>
            {
                new GameObject("Main Camera");
                fx = Scenes.HealthEffects(Scenes.MainCameraNew());
            });
            Engine.Step(1f / 30f);
            var post = GameObject.Find("Main Camera New").GetComponent<PostProcessingBehaviour>();

            // The camera gets its own profile instance, while fx.profile stays at 0 intensity.
            Assert.NotSame(fx.profile, post.profile);
            Assert.Equal(0.75f, post.profile.chromaticAberration.settings.intensity, 3);
            Assert.Equal(0.25f, post.profile.colorGrading.settings.basic.saturation, 3);
            Assert.Equal(0.375f, fx.redOverlayImage.color.a, 3);
            Assert.Equal(0f, fx.profile.chromaticAberration.settings.intensity);

            // At HP 0 the intensity eases upward: between 0.8 and 0.9 after 0.1 s, and 1 by 0.4 s.
            player.health.HP = 0;
            Engine.Run(0.1f);
            Assert.InRange(post.profile.chromaticAberration.settings.intensity, 0.8f, 0.9f);
            Engine.Run(0.3f);
            Assert.Equal(1f, post.profile.chromaticAberration.settings.intensity, 3);

            player.health.HP = 100;
            // Back at full health, both intensity and overlay alpha clear to 0 within 1.1 s.
            Engine.Run(1.1f);
            Assert.Equal(0f, post.profile.chromaticAberration.settings.intensity);
            Assert.Equal(0f, fx.redOverlayImage.color.a);
        }
    }
}
