using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class CombatSlipTests : EngineTest
    {
        /// <summary>
        /// Builds a 100 HP target weak to one damage type inside Engine.Build, with a Hurtbox on
        /// the same object pointing back at its Health so hits can reach it.
        /// </summary>
        private static Health Target(Vector3 at, DamageType weakness)
        {
            Health target = null;
            Engine.Build(() =>
            {
                target = PlayerRig.Box("Target", at, Vector3.one, false).gameObject.AddComponent<Health>();
                target.maxHP = 100;
                target.HP = 100;
                target.dmgColor = DamageColor.Normal;
                EngineTest.Set(target, "weaknesses", new[] { weakness });
                target.gameObject.AddComponent<Hurtbox>().health = target;
            });
            return target;
        }

        [Fact]
        public void AnArrowTakesHpOffATargetWeakToItsDamage()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, CombatTests.Bow(CombatTests.Arrow<Projectile>(a =>
            {
                a.damage = 20f;
                a.DMGRatios = new DamageRatios { stab = 1f, slash = 0f };
            }))));
            // Placed straight ahead of the player, weak to Peirce, so the stab-only arrow is
            // expected to take exactly its 20 damage: 100 − 20 = 80.
            Health target = Target(new Vector3(0f, 1f, 5f), DamageType.Peirce);
            PlayerRig.Run(0.1f);
            rig.Press("Attack");
            PlayerRig.Run(1f);
            Assert.Equal(80f, target.HP);
            // The arrow must be gone after the hit, so the count checks that it is removed on
            // impact.
            Assert.Empty(Object.FindObjectsOfType<Projectile>());
        }

        [Fact]
        public void APhaseChangeFiresOnceWhenAHitCrossesItsThreshold()
        {
            Health node = Target(Vector3.zero, DamageType.Chop);
            // The second phase begins at half health. Hits of 30 leave 70, then 40, then 10, so
            // only the second hit crosses 0.5.
            node.healthPhases = new[] { new HealthPhase(), new HealthPhase { threshold = 0.5f } };
            int changes = 0;
            node.OnPhaseChange.AddListener(() => changes++);
            Engine.Step(0.02f);
            for (int hit = 1; hit <= 3; hit++)
            {
                node.TakeDamage(new HitInformation { DMG = 30f, self = new GameObject("Axe"), victim = node.gameObject, ratios = new DamageRatios { chop = 1f } });
                // No change after the first hit, and still exactly one after the third, so the
                // event fires once per crossing.
                Assert.Equal(hit < 2 ? 0 : 1, changes);
            }
            // 100 − 3 × 30 = 10: a chop hit on a chop-weak node is expected to take its plain
            // damage.
            Assert.Equal(10f, node.HP);
        }
    }
}
