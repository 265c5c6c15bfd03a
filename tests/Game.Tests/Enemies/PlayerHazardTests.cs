using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Hazards that act on the live player: BouncePad and KillY (J28).</summary>
    public class PlayerHazardTests : EngineTest
    {
        /// <summary>The host's player, as the player rig stands it on the ground.</summary>
        private static Player LivePlayer(Vector3 position)
        {
            // Static flag: the KillY tests check it flips, so every test starts with saving
            // unlocked.
            SaveManager.saveLock = false;
            return new PlayerJobs.PlayerRig(position: position).Player;
        }

        [Fact]
        public void BouncePadLaunchesOnlyAnAirbornePlayer()
        {
            // The pad zone spans y 0 to 2, so a player standing at 0.05 is inside it; a grounded
            // player must not be launched.
            var player = LivePlayer(new Vector3(0, 0.05f, 0));
            var pad = EnemyRig.Zone<BouncePad>(new Vector3(0, 1, 0), new Vector3(3, 2, 3));
            // No stay force, so any climb comes from the bounce alone.
            pad.stayForce = 0;
            pad.bounceForce = 15;
            Engine.Run(0.5f, 0.02f);
            Assert.Equal(States.Grounded, player.currentState.state);
            Assert.True(player.transform.position.y < 0.2f);

            // Dropping from 8 takes the player into the pad zone while airborne.
            player.motor.SetPositionAndRotation(new Vector3(0, 8, 0), Quaternion.identity);
            float low = 8, rise = 0;
            for (int i = 0; i < 200; i++)
            {
                Engine.Step(0.02f);
                low = Mathf.Min(low, player.transform.position.y);
                rise = Mathf.Max(rise, player.transform.position.y - low);
            }
            // low below the zone top at 2 shows the fall reached the pad; rise over 3 from that
            // low shows the launch.
            Assert.True(low < 2f && rise > 3f);
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }

        private static KillY Pit()
        {
            var kill = EnemyRig.Zone<KillY>(new Vector3(50, -20, 0), new Vector3(20, 4, 20));
            kill.useFadeSequence = true;
            kill.fadeTime = 0.3f;
            kill.respawnPos = new GameObject("Respawn").transform;
            kill.respawnPos.position = new Vector3(5, 0, 5);
            return kill;
        }

        [Fact]
        public void KillYReturnsTheFallenPlayerWithFallDamageAndStopsAStuckReposition()
        {
            var player = LivePlayer(Vector3.zero);
            // A negative slope limit leaves no ground stable, so a reset is expected to start with
            // input disabled.
            player.motor.MaxStableSlopeAngle = -1f;
            PlayerInfo.lastStableGroundPosition = new Vector3(-5, 0, -5);
            Pit();
            Engine.Run(3.5f, 0.02f);
            Assert.True(PlayerInfo.playerResetting);
            Assert.False(player.playerInput.currentActionMap.enabled);

            // Landing in the pit must end that reset and send the player to respawnPos, not
            // lastStableGroundPosition.
            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(0.1f, 0.02f);
            // Saving stays locked while the fade runs.
            Assert.True(SaveManager.saveLock);
            Engine.Run(2.4f, 0.02f);
            Assert.False(SaveManager.saveLock);
            Assert.True(Vector3.Distance(player.transform.position, new Vector3(5, 0, 5)) < 0.5f);
            Assert.InRange(player.health.HP, 75, 78);
            Assert.True(player.playerInput.currentActionMap.enabled);
        }

        [Fact]
        public void DyingFromTheFallDuringTheFadeUnlocksSaving()
        {
            var player = LivePlayer(Vector3.zero);
            new GameObject("GameManager").AddComponent<GameManager>();
            // Low enough that the fall damage seen in the test above is fatal.
            player.health.HP = 20;
            Pit();
            Engine.Run(0.3f, 0.02f);
            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(1f, 0.02f);
            Assert.Equal(States.Dead, PlayerInfo.playerState);
            // The lock taken at the fall is released even though the player died.
            Assert.False(SaveManager.saveLock);
        }
    }
}
