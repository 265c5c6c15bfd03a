/*
 * Runs a dodge roll. Entering sets the roll start, end and next-allowed times, turns the player
 * toward the cursor or the input direction, raises the cooldown event and pushes the player
 * forward. Each tick, speed and turn rate follow curves over the roll's progress, and
 * invincibility frames come from a gradient. The roll ends when progress reaches 1, landing in
 * Grounded or Airborne, or earlier in Swimming when fully submerged.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Rolling : LenState_Base, ICharacterController
{
    #region Variables
    public override States state => States.Rolling;
    public float rollTime, rollInterval;

    public AnimationCurve speedOverTime;
    public AnimationCurve rotOverTime;
    public Gradient iFrames;
    public AnimationClip rollClip;
    private float rollSpeed;
    private float rollLook;

    public float fallCache;
    protected override float MaxSpeed => rollSpeed;
    protected override float LookSpeed => rollLook;

    #endregion

    #region State Functions

    public override void Enter()
    {
        PlayerInfo.rollStart = Time.time;
        PlayerInfo.rollEnd = PlayerInfo.rollStart + rollTime;
        // With rollTime 0.5 and rollInterval 1, the next roll is allowed 1.5 s after this one
        // starts, the same total that is sent to the cooldown event.
        PlayerInfo.nextRoll = PlayerInfo.rollEnd + rollInterval;

        if (GameInputManager.usingMouseScheme) SnapToCursor(Settings.rollSnap);
        else SnapToInputDir();

        EventHandler.OnRollCoolDown(rollTime + rollInterval);

        // The push is computed after snapping, so it follows the new facing, and it uses the speed
        // curve's value at progress 0.
        Vector3 rollStr = Singleton<Player>.Instance.transform.forward * maxSpeed * speedOverTime.Evaluate(0);
        base.Enter();
        AddForce(rollStr);

        EventHandler.OnAddStat("Rolls", 1, null);
    }

    public override void HandleState()
    {
        base.HandleState();
        DetermineIFrame();

        if (PlayerInfo.rollLerp == 1) { PlayerInfo.player.ChangeState(PlayerInfo.player.isGrounded ? States.Grounded : States.Airborne); return; }
        if (PlayerInfo.depthAsLerp == 1) { PlayerInfo.player.ChangeState(States.Swimming); return; }
    }

    public override void Look()
    {
        if (!ActionAllowed(StateActions.Look)) return;
        FaceInputDirection();
    }

    private void DetermineIFrame()
    {
        // A frame grants invincibility only when the gradient's colour at the current progress is
        // exactly green.
        PlayerInfo.inIFrames = iFrames.Evaluate(PlayerInfo.rollLerp) == Color.green;
        return;
    }

    #endregion

    #region CharacterController Stuff

    protected override void OnLanded()
    {
        Singleton<Player>.Instance.CalculateFallDMG();
        base.OnLanded();
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        // Forcing the move direction to the facing makes both surface and air movement carry the
        // roll forward whatever the stick says.
        PlayerInfo.moveDir = PlayerInfo.player.transform.forward;
        rollSpeed = maxSpeed * speedOverTime.Evaluate(PlayerInfo.rollLerp);

        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround)
        {
            MoveOnSurface(ref currentVelocity, deltaTime);
        }
        else { MoveInAir(ref currentVelocity, deltaTime, true); }


        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }

    public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        // Rotation is frozen while airborne or while the cursor is in the dead zone; otherwise the
        // turn rate follows rotOverTime.
        if (!PlayerInfo.player.isGrounded || Cursor_Manager.inDeadZone) return;
        rollLook = lookSpeed * rotOverTime.Evaluate(PlayerInfo.rollLerp);

        base.UpdateRotation(ref currentRotation, deltaTime);
    }

    public override void Exit()
    {
        // Invincibility is cleared on exit, so leaving the roll early cannot keep it on.
        PlayerInfo.inIFrames = false;
        Move();
    }

    #endregion
}
