/*
 * Checks the shield parry. Tapping Secondary with the shield selected enters Parry, and a blow
 * flagged parry then costs the player nothing while parryDamage hits the blow's owner. Parry lasts
 * until the 0.5 s clip ends, while holding and releasing Secondary leaves the player Grounded. The
 * enemy is a bare Health with a Hurtbox on the same object, built inside Engine.Build.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class ParryTests : EngineTest
    {
        [Fact]
        public void TappingTheShieldParriesAFrontalBlowBackUntilTheClipEndsWhileHoldingOnlyBlocks()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword(),
                PlayerRig.Profile<Shield>("Buckler", ActivationType.Secondary, setup: s =>
                {
                    s.curStability = 50f;
                    // The parry clip lasts 0.5 s. _phases has one key ending at 0.5 and one at 1.
                    s.parryClip = new AnimationClip { name = "Parry", length = 0.5f };
                    s._phases = new CustomGradient();
                    s._phases.keys.Add(new CustomGradient.ColourKey { colour = Color.green, time = 0.5f });
                    s._phases.keys.Add(new CustomGradient.ColourKey { colour = Color.white, time = 1f });
                    // 15 slash damage is dealt back to the attacker on a successful parry.
                    s.parryDamage = new HitInformation { DMG = 15f, ratios = new DamageRatios { slash = 1f } };
                })));
            Health enemy = null;
            Engine.Build(() =>
            {
                enemy = new GameObject("Enemy").AddComponent<Health>();
                // At z 2, in front of the player, with 100 HP and weak to slash.
                enemy.transform.position = new Vector3(0f, 0f, 2f);
                enemy.maxHP = 100;
                enemy.HP = 100;
                enemy.dmgColor = DamageColor.Normal;
                EngineTest.Set(enemy, "weaknesses", new[] { DamageType.Slash });
                enemy.gameObject.AddComponent<Hurtbox>().health = enemy;
            });
            PlayerRig.Run(0.1f);
            rig.Press("Item2");
            PlayerRig.Run(0.1f);
            rig.Press("Secondary");
            Assert.Equal(States.Parry, PlayerInfo.playerState);
            // One frame into the parry before the blow arrives.
            Engine.Step(0.02f);
            HitInformation blow = new HitInformation { DMG = 20f, owner = enemy.gameObject, victim = rig.Player.gameObject, parry = true, ratios = new DamageRatios { slash = 1f } };
            rig.Player.health.TakeDamage(blow);
            Assert.Equal(100f, rig.Player.health.HP);
            // The player keeps all 100 HP, and the enemy loses exactly the parry's 15.
            Assert.Equal(85f, enemy.HP);

            // 0.42 s in the player is still parrying. By 0.62 s, after the 0.5 s clip, the player
            // is grounded.
            PlayerRig.Run(0.4f);
            Assert.Equal(States.Parry, PlayerInfo.playerState);
            PlayerRig.Run(0.2f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // Held for 0.2 s then released, Secondary is not a tap and never enters Parry.
            rig["Secondary"].Raise(1f);
            PlayerRig.Run(0.2f);
            rig["Secondary"].Raise(0f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }
    }
}
