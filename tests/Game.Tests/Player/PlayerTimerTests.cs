/*
 * Runs a PlayerRig through simulated time to check two timed player jobs: hunger drain ticks,
 * which also heal or starve HP, and the building fade check, which fires once per fadeDelay.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class PlayerTimerTests : EngineTest
    {
        [Theory]
        [InlineData(80f, 1, 52f)]
        [InlineData(50f, 1, 50f)]
        [InlineData(10f, -5, 48f)]
        public void EachDrainTickLowersHungerAndHealsOrStarvesByItsRange(float hunger, int lowDrain, float hpAfter)
        {
            PlayerRig rig = new PlayerRig(p =>
            {
                p.hunger = hunger;
                p.lowDain = lowDrain;
                p.hpStarveLimit = 48;
                p.GetComponent<Health>().HP = 50f;
            });
            // After 0.1 s one tick has taken 0.5 hunger. At hunger 80 HP goes from 50 to 52, at 50
            // it holds, and at 10 with lowDain -5 it falls to 48, the hpStarveLimit.
            PlayerRig.Run(0.1f);
            Assert.Equal(hunger - 0.5f, rig.Player.hunger);
            Assert.Equal(hpAfter, rig.Player.health.HP);

            PlayerRig.Run(2f);
            Assert.Equal(hunger - 1f, rig.Player.hunger);
        }
    
        [Fact]
        public void BuildingFadeChecksRunOncePerFadeDelay()
        {
            PlayerRig rig = new PlayerRig(p => EngineTest.Set(p, "fadeDelay", 0.1f));
            int fades = 0;
            EventHandler.Fade += () => fades++;
            PlayerRig.Run(1f);
            // A 0.1 delay over 1 s gives about ten checks, and the range allows one more or one
            // fewer at frame edges.
            Assert.InRange(fades, 9, 11);
        }
    }
}
