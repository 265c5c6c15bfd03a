/*
 * The default on-foot state. Each tick it switches to Airborne when not grounded or to Swimming
 * when fully submerged. Starting groundRecordDelay seconds after entering, it records a point on
 * the navmesh near the player as the last stable ground position, at most once every
 * groundPosRecordTime seconds. Movement speed is the max speed scaled by a curve of input
 * magnitude and by a curve of water depth, and is then applied through surface movement, jump
 * handling and the base velocity update.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Ground : LenState_Base, ICharacterController
{
    #region Variables

    public override States state => States.Grounded;

    public AnimationCurve normalizedSpeed;
    public AnimationCurve speedInWater;
    public float curSpeed;
    public float normSpeed;
    public int slopeBuffer = 5;
    public float slideStartTime;
    private float groundRecordStart;
    public float nextRecord;
    public float groundRecordDelay = 5;
    public float groundPosRecordTime = 2;
    public float slideDelay = 0.75f;

    private bool slideCurFrame;
    private bool slideLastFrame;

    protected override float MaxSpeed => curSpeed;
    #endregion

    #region State Functions

    public override void Enter()
    {
        base.Enter();

        PlayerInfo.nextJump = 0;

        PlayerInfo.playerIsStuck = false;
        PlayerInfo.stuckCheckBegun = false;
        // Recording is delayed after each entry, so a brief touch of ground does not replace the
        // saved stable position.
        groundRecordStart = Time.time + groundRecordDelay;
    }

    public override void HandleState()
    {
        base.HandleState();
        if (!PlayerInfo.grounded) { PlayerInfo.player.ChangeState(States.Airborne); return; }

        if (PlayerInfo.depthAsLerp == 1) { PlayerInfo.player.ChangeState(States.Swimming); return; }

        if (Time.time > groundRecordStart)
        {
            RecordLastStablePosition();
        }
    }

    private void RecordLastStablePosition()
    {
        if (Time.time > nextRecord)
        {
            PlayerInfo.lastStableGroundPosition = NavMeshUtilities.GetPoint(PlayerInfo.position);
            // With the default 2 s interval, a player who stays grounded gets a new saved position
            // every 2 seconds.
            nextRecord = Time.time + groundPosRecordTime;
        }
    }

    public bool WithinSlopeBuffer()
    {
        if(!PlayerInfo.motor.GroundingStatus.FoundAnyGround) return false;

        float slope = PlayerInfo.groundAngle;
        float angle = PlayerInfo.motor.MaxStableSlopeAngle;

        // For example, with a max stable angle of 60 and the default buffer of 5, slopes below 65
        // degrees pass; having no ground at all returns false.
        return slope < angle + slopeBuffer;
    }
    #endregion

    #region CharacterController Stuff

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        if (PlayerInfo.autoWalking)
        {
            // While auto-walking, stick input is ignored and the full max speed is used, still
            // scaled by water depth, while moving toward the target.
            normSpeed = maxSpeed;
            curSpeed = speedInWater.Evaluate(PlayerInfo.depthAsLerp) * normSpeed;
            AutoMove(PlayerInfo.autowalkTarget.position, ref currentVelocity, deltaTime); return;
        }

        normSpeed = maxSpeed * normalizedSpeed.Evaluate(PlayerInfo.moveDir.magnitude);
        curSpeed = speedInWater.Evaluate(PlayerInfo.depthAsLerp) * normSpeed;

        MoveOnSurface(ref currentVelocity, deltaTime);
        ProcessJumpRequest(ref currentVelocity, deltaTime);

        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }
    #endregion
}
