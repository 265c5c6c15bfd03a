/*
 * Builds a 100-HP dummy on layer 11 and checks three paths: a player's sword swing landing on it,
 * a trigger hitbox that stays on it, and direct damage past zero. Dummy returns the Health so each
 * test can listen to onHit or onDeath and read HP.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class DamageTests : EngineTest
    {
        /// <summary>
        /// The hurtbox is a 1x2x1 child box on the same layer, linked back to the health. Its
        /// dmgModifier scales every blow the dummy takes.
        /// </summary>
        private static Health Dummy(Vector3 at, float dmgModifier = 1f)
        {
            GameObject dummy = new GameObject("Dummy");
            dummy.layer = 11;
            dummy.transform.position = at;
            Health health = dummy.AddComponent<Health>();
            health.maxHP = 100f;
            health.HP = 100f;
            health.dmgColor = DamageColor.Normal;
            // The field is written by name, so renaming "weaknesses" in Health breaks this setup.
            EngineTest.Set(health, "weaknesses", new[] { DamageType.Slash });
            GameObject hurt = new GameObject("Hurtbox");
            hurt.layer = 11;
            hurt.transform.SetParent(dummy.transform, false);
            hurt.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            Hurtbox box = hurt.AddComponent<Hurtbox>();
            box.health = health;
            box.dmgModifier = dmgModifier;
            return health;
        }

        [Fact]
        public void ASwingThatTouchesAHurtboxDamagesItsHealthByWeaknessAndCrit()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword(1 << 11)));
            // Placed at y 1, z 1.5 so the sword's hitbox child at local (0, 1, 1) overlaps it. The
            // modifier of 2 doubles incoming blows.
            Health dummy = Dummy(new Vector3(0f, 1f, 1.5f), 2f);
            int hits = 0;
            dummy.onHit.AddListener(() => hits++);
            PlayerRig.Run(0.1f);
            ((Weapon)rig[0]).DMGRatios.slash = 1f;

            Weapon sword = (Weapon)rig[0];
            rig.Press("Attack");
            // The HP figures below (20 lost, then 26 more) follow from the 10-damage Swing, the
            // modifier of 2 and the slash weakness together. Changing any of them moves these
            // numbers.
            PlayerRig.StepUntil(() => sword.CurrentAttackPhase == AttackPhases.Crit);
            Assert.Equal(1, hits);
            Assert.Equal(80f, dummy.HP);

            // The second press starts the follow-up basic swing; 0.6 s gives it time to reach the
            // dummy.
            rig.Press("Attack");
            PlayerRig.Run(0.6f);
            Assert.Equal(2, hits);
            Assert.Equal(54f, dummy.HP);
        }

        [Fact]
        public void AStayingHitboxDamagesEachTickWithoutCompounding()
        {
            Health dummy = Dummy(Vector3.zero, 2f);
            Hitbox hitbox = PlayerRig.Box("Fire", Vector3.zero, Vector3.one).gameObject.AddComponent<Hitbox>();
            hitbox.hitMask = 1 << 11;
            hitbox.OnStay.DMG = 5f;
            hitbox.OnStay.ratios = new DamageRatios { slash = 1f };
            // 0.6 s in 0.02 s frames is 30 steps. A loss of 30 HP is expected over them.
            Engine.Run(0.6f, 0.02f);
            // DMG must still be 5 after the run. Per-tick scaling may not be written back into the
            // shared OnStay info, or each tick would compound the last.
            Assert.Equal(5f, hitbox.OnStay.DMG);
            Assert.Equal(70f, dummy.HP);
        }

        [Fact]
        public void AFurtherBlowToABodyAlreadyAtZeroDoesNotKillItAgain()
        {
            Health dummy = Dummy(Vector3.zero);
            int deaths = 0;
            dummy.onDeath.AddListener(() => deaths++);
            // 150 against 100 HP clamps HP to 0 and fires onDeath once. Modify(-5) afterwards must
            // leave the death count at 1.
            dummy.TakeDamage(new HitInformation { DMG = 150f, ratios = new DamageRatios { slash = 1f } });
            Assert.Equal(0f, dummy.HP);
            Assert.Equal(1, deaths);

            dummy.Modify(-5f);
            Assert.Equal(1, deaths);
        }
    }
}
