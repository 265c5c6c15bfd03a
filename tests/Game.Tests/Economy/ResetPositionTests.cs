/*
 * Checks the pause menu's reset-position flow with a player rig and a KillY pit that uses a fade
 * sequence. Confirming the reset has to unpause, close the menu and turn off the current input
 * map. The player is then put into the pit during the wait. The test expects the pit's respawn
 * point to win over the stored stable-ground position, and expects input to come back on
 * afterwards.
 */
using Game.Tests.PlayerJobs;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class ResetPositionTests : EconomyTest
    {
        [Fact]
        public void ResetButtonUnpausesAndAFallDuringTheWaitStopsTheReposition()
        {
            PlayerRig rig = new PlayerRig();
            // A "UI" action map is added to the rig's player input before the pause menu is used.
            rig.Player.playerInput.actions.AddActionMap("UI");
            PauseMenu pause = null;
            Engine.Build(() =>
            {
                pause = Scenes.Pause();
                KillY pit = PlayerRig.Box("Pit", new Vector3(50f, -20f, 0f), new Vector3(20f, 4f, 20f)).gameObject.AddComponent<KillY>();
                pit.useFadeSequence = true;
                pit.fadeTime = 0.3f;
                pit.respawnPos = new GameObject("Respawn").transform;
                pit.respawnPos.position = new Vector3(5f, 0f, 5f);
            });
            Engine.Step(0.02f);
            // The stable-ground point (-5, 0, -5) is distinct from the pit respawn (5, 0, 5), so
            // the final position shows which move took effect.
            PlayerInfo.lastStableGroundPosition = new Vector3(-5f, 0f, -5f);
            pause.PauseGame();

            Program.Click(pause.resetPositionButton);
            Program.Click(pause.resetPositionConfirmationWindow.transform.Find("Yes").gameObject);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pause.pauseMenuActive);
            Assert.False(rig.Player.playerInput.currentActionMap.enabled);
            Engine.Run(0.5f, 0.02f);
            // This puts the player inside the pit box during the reset's wait, 0.5 s after
            // confirming.
            rig.Player.motor.SetPositionAndRotation(new Vector3(50f, -20f, 0f), Quaternion.identity);
            Engine.Run(2.5f, 0.02f);

            Assert.True(Vector3.Distance(rig.Player.transform.position, new Vector3(5f, 0f, 5f)) < 0.5f);
            Assert.True(rig.Player.playerInput.currentActionMap.enabled);
            NoExceptions();
        }
    }
}
