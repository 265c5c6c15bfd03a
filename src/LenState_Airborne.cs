using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using KinematicCharacterController;
using Stem;

/// <summary>
/// The falling and jumping state. Holding jump while rising gives a slow fall. Landing picks
/// swimming, plain grounding or a damaging landing.
/// </summary>
[System.Serializable]
public class LenState_Airborne : LenState_Base, ICharacterController
{
    /// <summary>
    /// Is the player slow falling while holding jump?
    /// </summary>
    public bool slowFalling;

    /// <summary>
    /// How slowly does the character fall during the jump?
    /// </summary>
    public float lowGravity = 15;

    public override float Gravity
    {
        get 
        {
            if (slowFalling)
            {
                // Abs keeps a negative inspector value from turning slow fall into upward pull.
                return Mathf.Abs(lowGravity);
            }
            else
            {
                return base.Gravity;
            }
        }
    }

    /// <summary>
    /// How fast do you need to be going to take damage from falling on the ground?
    /// </summary>
    public float minImpactVelocity = -50;

    /// <summary>
    /// How deep does the water have to be to stop impact damage?
    /// </summary>
    public float noDmgWaterHeight = 0.5f;

    public override States state => States.Airborne;

    public override void Enter()
    {
        base.Enter();
        Player.Instance.audioController.Jump();
    }

    public override void Exit()
    {
        // Leaving the air clears the stuck flag so later states start unstuck.
        PlayerInfo.playerIsStuck = false;
    }

    protected override void OnLanded()
    {
        // go to swimming if below water
        if (PlayerInfo.depthAsLerp == 1f)
        {
            // Fully submerged means swimming. This returns before base.OnLanded and the motor
            // change below.
            PlayerInfo
                .player
                .ChangeState(States.Swimming);
            return;
        }

        // Go to grounded state OnLanded
        
        States state = States.Grounded;

        // Check if you should actually land, or take damage
        if (PlayerInfo.fallDistance > PlayerInfo.minFall)
        {
            // Sliding landings always end grounded. Otherwise damage needs a fall longer than
            // minFall and water shallower than noDmgWaterHeight. For example, 0.3 deep water with
            // the default 0.5 gives Landing.
            if(PlayerInfo.sliding == false)
            {   
                // If we needed damage, go to landing state.
                state = PlayerInfo.waterDepth < noDmgWaterHeight ? States.Landing : States.Grounded;
            }
        }

        // Go to landing and land
        PlayerInfo.player.ChangeState(state);
        // Set after the state change so the new state starts with it off.
        PlayerInfo.motor.AllowSteppingWithoutStableGrounding = false;
        
        base.OnLanded();
    }



    /// <summary>
    /// Remap air velocity to a list of new attributes.
    /// </summary>
    /// <param name="currentVelocity"></param>
    /// <param name="deltaTime"></param>
    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        if (PlayerInfo.climbing)
        {
            // Climbing replaces the velocity with a straight climb, which MoveInAir and the jump
            // request then adjust.
            currentVelocity = Vector3.up * PlayerInfo.climbSpeed;
        }

        MoveInAir(ref currentVelocity, deltaTime, true);
        ProcessJumpRequest(ref currentVelocity, deltaTime);
        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }

    public override void HandleState()
    {
        base.HandleState();
        // Jump is polled every frame so a released button or a stopped ascent is noticed without a
        // new input event.
        Jump(jumpInut);
    }

    /// <summary>
    /// Check if we stopped holding jump. If we did, we're not slow falling
    /// </summary>
    /// <param name="i"></param>
    public override void Jump(InputAction.CallbackContext i)
    {
        if (ActionAllowed(StateActions.Jump) == false) { return; }

        // Slow fall ends on release or once the character stops rising. Nothing here turns it back
        // on.
        if (jumpInut.performed == false || PlayerInfo.motor.Velocity.y <= 0)
        { 
            // Stop slow falling (the player is not actively pressing the jump button)
            slowFalling = false;
        }
        
        if (jumpInut.started)
        { 
            base.Jump(jumpInut);
        }
    }
}
