/*
 * Checks the player's recovery paths. A player stuck on unstable ground is frozen and then moved
 * to the last stable position, a player below the terrain is lifted onto its surface, and a player
 * far below the world dies.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class RecoveryTests : EngineTest
    {
        [Fact]
        public void APlayerStuckOnUnstableGroundIsMovedBackToStableGround()
        {
            // A negative MaxStableSlopeAngle means no ground counts as stable, so the player ends
            // up stuck.
            PlayerRig rig = new PlayerRig(p => p.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().MaxStableSlopeAngle = -1f);
            PlayerInfo.lastStableGroundPosition = new Vector3(5f, 0f, 5f);
            PlayerRig.Run(3.5f);
            // By 3.5 s the reset has begun and input is off, but the player has not moved yet. The
            // move to lastStableGroundPosition and the re-enabled input come within two more
            // seconds.
            Assert.True(PlayerInfo.playerResetting);
            Assert.False(rig.Player.playerInput.currentActionMap.enabled);
            Assert.Equal(Vector3.zero, rig.Player.transform.position);

            PlayerRig.Run(2f);
            Assert.Equal(new Vector3(5f, 0f, 5f), rig.Player.transform.position);
            Assert.True(rig.Player.playerInput.currentActionMap.enabled);
            Assert.False(PlayerInfo.playerIsStuck);
        }

        [Fact]
        public void UnderTheTerrainThePlayerIsLiftedOntoIt()
        {
            PlayerRig rig = new PlayerRig(position: new Vector3(0f, -3f, 0f));
            new GameObject("Terrain").AddComponent<Terrain>();
            PlayerRig.Box("Cave", new Vector3(0f, -3.5f, 0f), new Vector3(10f, 1f, 10f), false);
            PlayerRig.Run(0.5f);
            // Compared to two decimals, so the player must end on the terrain surface at y 0 and
            // not on the Cave box below.
            Assert.Equal(0f, rig.Player.transform.position.y, 2);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }

        [Fact]
        public void FallingIntoTheAbyssKillsThePlayer()
        {
            PlayerRig rig = new PlayerRig(position: new Vector3(0f, -99f, 0f));
            PlayerRig.AddGameManager();
            PlayerRig.Run(1f);
            Assert.Equal(States.Dead, PlayerInfo.playerState);
            // A log line starting with Exception means the death path threw, even though the state
            // still reached Dead.
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }
    }
}
