/*
 * Drives ladder climbing through three sub-phases: Anchoring moves the character onto the ladder,
 * Climbing moves it along the ladder's up axis, and DeAnchoring moves it off at the top or bottom
 * before handing over to Grounded. Enter records how the ladder was entered, turns off the motor's
 * collision and ground solving (Exit turns them back on), and aims at the closest point on the
 * active ladder. During Anchoring and DeAnchoring, movement comes from animation and rotation is
 * slerped over a duration picked by the enter or exit kind. AfterCharacterUpdate advances the
 * timer and makes every phase change.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Climbing : LenState_Base, ICharacterController
{
    #region Variables

    public override States state => States.Climbing;

    public ClimbingState _climbState;

    /// <summary>
    /// Each assignment restarts the phase timer and captures the motor's current pose, so rotation
    /// interpolation always begins from where the character actually is.
    /// </summary>
    public ClimbingState ClimbState
    {
        get { return _climbState; }
        set
        {
            _climbState = value;
            curAnchoringTime = 0;
            _anchoringStartPosition = PlayerInfo.player.motor.TransientPosition;
            _anchoringStartRotation = PlayerInfo.player.motor.TransientRotation;
        }
    }

    /// <summary>
    /// Both arrays are indexed by (int)PlayerInfo.ladderEnterExit, so every value that enum can
    /// take must fall within the array length.
    /// </summary>
    public float[] anchoringTimes = new float[3];
    public float[] deanchoringTimes = new float[3];

    private float curAnchoringTime;
    private float curAnchorTime => ClimbState == ClimbingState.Anchoring ? AnchoringDuration : DeanchoringDuration;

    float AnchoringDuration => anchoringTimes[(int)PlayerInfo.ladderEnterExit];
    float DeanchoringDuration => deanchoringTimes[(int)PlayerInfo.ladderEnterExit];

    private Vector3 _anchoringStartPosition = Vector3.zero;
    private Quaternion _anchoringStartRotation = Quaternion.identity;
    private Quaternion _rotationBeforeClimbing = Quaternion.identity;
    private Vector3 _ladderTargetPosition;
    private Quaternion _ladderTargetRotation;

    private float _onLadderSegmentState;

    #endregion

    public override void Enter()
    {
        base.Enter();
        ClimbState = ClimbingState.Climbing;

        // The entry kind chosen here selects which anchoringTimes entry sets the length of the
        // Anchoring phase.
        PlayerInfo.ladderEnterExit = DetermineEnter();
        _rotationBeforeClimbing = PlayerInfo.player.motor.TransientRotation;

        // With collisions and ground snapping off, the motor can be moved onto the ladder without
        // being pushed out of it or pulled back to the floor.
        PlayerInfo.player.motor.SetMovementCollisionsSolvingActivation(false);
        PlayerInfo.player.motor.SetGroundSolvingActivation(false);

        ClimbState = ClimbingState.Anchoring;

        // The out value is a signed offset of the character past the ladder segment; it is read
        // again each climbing update to decide when to leave.
        _ladderTargetPosition = ClimeableObject.activeLadder.ClosestPointOnLadderSegment(PlayerInfo.player.motor.TransientPosition, out _onLadderSegmentState);
        _ladderTargetRotation = ClimeableObject.activeLadder.transform.rotation;

    }
    public override void Exit()
    {
        PlayerInfo.player.motor.SetMovementCollisionsSolvingActivation(true);
        PlayerInfo.player.motor.SetGroundSolvingActivation(true);

        InteractionManager.EndInteraction();
        PlayerInfo.animMove = false;
    }

    public override void HandleState()
    {
        base.HandleState();

        PlayerInfo.climbState = ClimbState;
    }

    public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        switch (ClimbState)
        {
            case ClimbingState.Climbing:
                currentRotation = ClimeableObject.activeLadder.transform.rotation;
                break;
            case ClimbingState.Anchoring:
            case ClimbingState.DeAnchoring:
                // The fraction is elapsed time over the phase duration; for example, 0.25 s into a
                // 0.5 s phase gives 0.5, halfway between the start and target rotations.
                currentRotation = Quaternion.Slerp(_anchoringStartRotation, _ladderTargetRotation, curAnchoringTime / curAnchorTime);
                break;
        }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        currentVelocity = Vector3.zero;
        switch (ClimbState)
        {
            case ClimbingState.Climbing:
                PlayerInfo.animMove = false;
                // Normalizing keeps only the sign of the vertical input, so inputs of 0.3 and 1
                // both climb at full MaxSpeed, and 0 gives zero velocity.
                currentVelocity = (PlayerInfo.moveDir.z * ClimeableObject.activeLadder.transform.up).normalized * MaxSpeed;
                break;
            case ClimbingState.Anchoring:
            case ClimbingState.DeAnchoring:
                PlayerInfo.animMove = true;
                MoveViaAnimation(ref currentVelocity, deltaTime);
                break;
            default:
                break;
        }
    }
    public override void AfterCharacterUpdate(float deltaTime)
    {
        switch (ClimbState)
        {
            case ClimbingState.Climbing:
                ClimeableObject.activeLadder.ClosestPointOnLadderSegment(PlayerInfo.motor.TransientPosition, out _onLadderSegmentState);

                // Passing more than 0.05 beyond either end of the segment starts leaving; a
                // positive offset exits at the top anchor and a negative one at the bottom anchor.
                if (Mathf.Abs(_onLadderSegmentState) > 0.05f)
                {
                    ClimbState = ClimbingState.DeAnchoring;

                    PlayerInfo.ladderEnterExit = DetermineExit();

                    if (_onLadderSegmentState > 0)
                    {
                        _ladderTargetPosition = ClimeableObject.activeLadder.top.position;
                        _ladderTargetRotation = ClimeableObject.activeLadder.top.rotation;
                    }
                    else if (_onLadderSegmentState < 0)
                    {
                        _ladderTargetPosition = ClimeableObject.activeLadder.bottom.position;
                        _ladderTargetRotation = ClimeableObject.activeLadder.bottom.rotation;
                    }
                }
                break;
            case ClimbingState.Anchoring:
            case ClimbingState.DeAnchoring:

                // Each phase ends on its own duration, the same one the rotation lerp uses.
                if (curAnchoringTime >= curAnchorTime)
                {
                    if (ClimbState == ClimbingState.Anchoring)
                    {
                        ClimbState = ClimbingState.Climbing;
                    }
                    else if (ClimbState == ClimbingState.DeAnchoring)
                    {
                        PlayerInfo.player.ChangeState(States.Grounded);
                    }
                }

                // The timer is advanced after the check, so a phase ends on the first update after
                // the accumulated time reaches its duration.
                curAnchoringTime += deltaTime;
                break;
            default:
                break;
        }

        base.AfterCharacterUpdate(deltaTime);
    }

    private LadderEnterExit DetermineEnter()
    {
        Vector3 ladderPosition;
        ladderPosition = ClimeableObject.activeLadder.ClosestPointOnLadderSegment(PlayerInfo.motor.TransientPosition, out _onLadderSegmentState);

        // A grounded player counts as entering from the bottom unless the closest ladder point is
        // at or above the top anchor's height; an airborne player enters mid-ladder.
        if (PlayerInfo.player.isGrounded)
        {
            if (ladderPosition.y < ClimeableObject.activeLadder.top.position.y)
            {
                return LadderEnterExit.Bottom;
            }
            else return LadderEnterExit.Top;
        }
        else
        {
            return LadderEnterExit.Mid;
        }
    }

    private LadderEnterExit DetermineExit()
    {
        ClimeableObject.activeLadder.ClosestPointOnLadderSegment(PlayerInfo.motor.TransientPosition, out _onLadderSegmentState);

        // The sign of the segment offset chooses the exit: zero gives Mid, positive gives Top, and
        // negative gives Bottom.
        if (_onLadderSegmentState == 0)
        {
            return LadderEnterExit.Mid;
        }
        else if (_onLadderSegmentState > 0)
        {
            return LadderEnterExit.Top;
        }
        else return LadderEnterExit.Bottom;
    }
}
