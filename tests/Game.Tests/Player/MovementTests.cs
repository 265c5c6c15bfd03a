/*
 * Checks the player's movement states. These cover start-up grounding and action gating,
 * camera-relative walking, jumping, fall damage, rolling with i-frames and cooldown, swimming, and
 * ladder climbing. Each test builds a PlayerRig on the 200x200 ground and advances in 0.02 s
 * frames. Where transitions matter, a StateChange listener records each target state in order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class MovementTests : EngineTest
    {
        [Fact]
        public void StartUpGroundsThePlayerGatesActionsAndAppliesTheSchemeOnTheNextState()
        {
            // Removes Jump from the ground state's allowed actions through the State helper. A
            // later Jump press therefore leaves the player grounded.
            PlayerRig rig = new PlayerRig(p => PlayerRig.State<LenState_Ground>(p).stateActions &= ~StateActions.Jump);
            // The rig has already set inputIndex to 1. Setting it to 0 here is expected to take
            // effect only at the next state change, the Roll below.
            Settings.inputIndex = 0;
            List<States> changes = new List<States>();
            EventHandler.StateChange += (from, to) => changes.Add(to);
            PlayerRig.Run(0.2f);

            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // The current state object is the motor's CharacterController itself.
            Assert.Same(rig.Player.currentState, rig.Player.motor.CharacterController);
            Assert.Same(rig.Player.playerInput, GameInputManager.playerInput);
            Assert.Equal("Player_StandardControls", rig.Player.playerInput.currentActionMap.name);

            rig.Press("Jump");
            PlayerRig.Run(0.2f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            rig.Press("Roll");
            // Only Rolling is recorded: neither start-up grounding nor the blocked Jump fires
            // StateChange. The map switches to Player_Special with the new state.
            Assert.Equal(new[] { States.Rolling }, changes);
            Assert.Equal("Player_Special", rig.Player.playerInput.currentActionMap.name);
        }

        [Fact]
        public void MoveWalksRelativeToTheCameraAndTurnsThePlayer()
        {
            PlayerRig rig = new PlayerRig();
            // The camera is yawed 90°, so stick-forward (0, 1) walks along +x. Over 1 s that ends
            // between 5 and 10 on x, with z near 0 and the player facing +x.
            Camera.main.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            PlayerRig.Run(0.1f);
            rig["Move"].Raise(new Vector2(0f, 1f));
            PlayerRig.Run(1f);

            Vector3 pos = rig.Player.transform.position;
            Assert.InRange(pos.x, 5f, 10f);
            Assert.InRange(pos.z, -0.1f, 0.1f);
            Assert.True(rig.Player.transform.forward.x > 0.95f);
        }

        [Fact]
        public void JumpRisesAndLandsAgain()
        {
            PlayerRig rig = new PlayerRig();
            PlayerRig.Run(0.2f);
            rig.Press("Jump");
            PlayerRig.Run(0.2f);
            Assert.Equal(States.Airborne, PlayerInfo.playerState);
            // 0.2 s after the press the player is airborne and above y 1. It must be grounded
            // again within the next second.
            Assert.True(rig.Player.transform.position.y > 1f);

            PlayerRig.Run(1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }

        /// <summary>
        /// A 3 m fall lands straight into Grounded, with HP anywhere up to 100. A 12 m fall passes
        /// through Landing and leaves HP between 1 and 30. changes[1] is the second recorded state,
        /// the one the fall lands in.
        /// </summary>
        [Theory]
        [InlineData(3f, 100f, States.Grounded)]
        [InlineData(12f, 30f, States.Landing)]
        public void AFallLandsWithDamageOnlyPastTheMinimumDistance(float height, float hpAtMost, States landedIn)
        {
            PlayerRig rig = new PlayerRig(position: new Vector3(0f, height, 0f));
            List<States> changes = new List<States>();
            EventHandler.StateChange += (from, to) => changes.Add(to);
            PlayerRig.Run(3f);

            Assert.Equal(landedIn, changes[1]);
            Assert.InRange(rig.Player.health.HP, 1f, hpAtMost);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }

        [Fact]
        public void RollBurstsForwardWithIFramesThenCoolsDown()
        {
            PlayerRig rig = new PlayerRig();
            float cooldown = 0f;
            // RollCoolDown reports the roll's cooldown, 1 s here.
            EventHandler.RollCoolDown += f => cooldown = f;
            PlayerRig.Run(0.2f);
            rig.Press("Roll");
            Assert.Equal(States.Rolling, PlayerInfo.playerState);
            Assert.Equal(1f, cooldown);
            Assert.True(PlayerInfo.inIFrames);

            // I-frames are over within 0.3 s and the roll is back to Grounded by 0.5 s. By then
            // the player has moved between 2 and 6 on z.
            PlayerRig.Run(0.3f);
            Assert.False(PlayerInfo.inIFrames);
            PlayerRig.Run(0.2f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.InRange(rig.Player.transform.position.z, 2f, 6f);

            // 0.5 s after the roll began the cooldown still refuses a roll. After another 0.5 s,
            // past the 1 s cooldown, it is accepted.
            rig.Press("Roll");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            PlayerRig.Run(0.5f);
            rig.Press("Roll");
            Assert.Equal(States.Rolling, PlayerInfo.playerState);
        }
    
        [Fact]
        public void DeepWaterSwimsAndWalkingOutGroundsAgain()
        {
            PlayerRig rig = new PlayerRig();
            // A trigger tagged "Water" spanning y -1 to 2 and 6 wide. A player at the origin
            // stands 2 deep, compared to two decimals.
            PlayerRig.Box("Water Plane", new Vector3(0f, 0.5f, 0f), new Vector3(6f, 3f, 6f)).tag = "Water";
            PlayerRig.Run(0.2f);
            Assert.Equal(States.Swimming, PlayerInfo.playerState);
            Assert.Equal(2f, PlayerInfo.waterDepth, 2);

            rig["Move"].Raise(new Vector2(0f, 1f));
            // Walking +z for 1 s leaves the box, whose half width is 3, so depth returns to 0 and
            // the player grounds.
            PlayerRig.Run(1f);
            Assert.Equal(0f, PlayerInfo.waterDepth);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }
    
        [Fact]
        public void WalkingIntoALadderClimbsItUntilInputStops()
        {
            PlayerRig rig = new PlayerRig();
            // A 6-tall box at z 1.5, rotated 180° about y, carrying ClimeableObject. Walking
            // forward into it starts the climb.
            BoxCollider ladder = PlayerRig.Box("Ladder", new Vector3(0f, 3f, 1.5f), new Vector3(1f, 6f, 1f));
            ladder.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            ladder.gameObject.AddComponent<ClimeableObject>();
            PlayerRig.Run(0.1f);

            rig["Move"].Raise(new Vector2(0f, 1f));
            PlayerRig.Run(0.4f);
            Assert.NotNull(ClimeableObject.activeLadder);
            Assert.True(PlayerInfo.climbing);
            Assert.True(rig.Player.transform.position.y > 1.5f);

            // With input released the player leaves the ladder. Over 2 s the player comes back
            // down to y 0, to one decimal.
            rig["Move"].Raise(Vector2.zero);
            PlayerRig.Run(2f);
            Assert.False(PlayerInfo.climbing);
            Assert.Equal(0f, rig.Player.transform.position.y, 1);
        }
    }
}
