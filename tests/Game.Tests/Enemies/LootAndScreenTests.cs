using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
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
            Assert.All(Object.FindObjectsOfType<Transform>(), t => Assert.True(t.name != "Shell(Clone)" || Vector3.Distance(t.position, new Vector3(3, 0.5f, 0)) <= 0.5f));
        }

        [Fact]
        public void LowHealthTintsTheScreenAtOnceOnLoadThenEasesWithDamageAndClearsAtFullHealth()
        {
            NamedSingleton.namedSingletons.Clear();
            var player = EnemyRig.FakePlayer(Vector3.zero);
            player.health = new GameObject("PlayerHealth").AddComponent<Health>();
            player.health.maxHP = 100;
            player.health.HP = 10;
            HealthFX fx = null;
            PostProcessingBehaviour post = null;
            Engine.Build(() =>
            {
                var cam = new GameObject("Main Camera New");
                cam.AddComponent<NamedSingleton>();
                post = cam.AddComponent<PostProcessingBehaviour>();
                fx = new GameObject("HealthFX").AddComponent<HealthFX>();
                fx.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
                fx.redOverlayImage = new GameObject("Overlay").AddComponent<Image>();
                fx.redOverlayColor = new Gradient();
                fx.redOverlayColor.colorKeys = new[] { new GradientColorKey(Color.clear, 0f), new GradientColorKey(Color.red, 1f) };
                fx.abberationAmount = AnimationCurve.Linear(0, 0, 1, 2);
                fx.saturationAmount = AnimationCurve.Linear(0, 1, 1, 0);
            });
            Engine.Step(1f / 30f);

            Assert.NotSame(fx.profile, post.profile);
            Assert.Equal(1.5f, post.profile.chromaticAberration.settings.intensity, 3);
            Assert.Equal(0.25f, post.profile.colorGrading.settings.basic.saturation, 3);
            Assert.Equal(0.75f, fx.redOverlayImage.color.r, 3);
            Assert.Equal(0f, fx.profile.chromaticAberration.settings.intensity);

            player.health.HP = 0;
            Engine.Run(0.1f);
            Assert.InRange(post.profile.chromaticAberration.settings.intensity, 1.6f, 1.8f);
            Engine.Run(0.3f);
            Assert.Equal(2f, post.profile.chromaticAberration.settings.intensity, 3);

            player.health.HP = 100;
            Engine.Run(1.1f);
            Assert.Equal(0f, post.profile.chromaticAberration.settings.intensity);
            Assert.Equal(0f, fx.redOverlayImage.color.r);
        }
    }
}
