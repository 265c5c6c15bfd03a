/*
 * Checks that a health-over-time effect carried by a secondary shield lowers the player's health
 * once the shield is equipped, and that the hit display then holds exactly one text reading "-4".
 */
using Flow.StatusEffects;
using TMPro;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class DamageNumberTests : EngineTest
    {
        [Fact]
        public void HealthLostToAnEffectShowsOneMinusSign()
        {
            // The effect deals -4 once per one-second step over a one-second duration, so one tick
            // is expected. The 96 asserted below is that single step taken from 100.
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword(), PlayerRig.Profile<Shield>("Thorns", ActivationType.Secondary, setup: s =>
                EngineTest.Set(s, "effects", new IEffectDescriptor[] { new HealthOverTimeEffectDescriptor { HealthPointsPerStep = -4f, Step = 1f, Duration = 1f } }))));
            PlayerRig.Run(0.1f);
            rig.Press("Item2");
            // 1.1 s after the press is long enough for the single tick to land, but too short for
            // a second one.
            PlayerRig.Run(1.1f);

            Assert.Equal(96f, rig.Player.health.HP);
            Assert.Equal("-4", Assert.Single(UI_HitDamageDisplay.Instance.GetComponentsInChildren<TextMeshProUGUI>()).text);
        }
    }
}
