/*
 * Plays the equipped shield's parry animation on the override layer at the shield's speed
 * modifier, and holds the player still until the clip ends. It then returns to Grounded, or leaves
 * early for Airborne if stable ground is lost. Each tick it asks the shield whether the current
 * normalized point in the clip is inside its parry frames and stores the answer.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Parry : LenState_Base
{
    public float enterTime;

    public override States state => States.Parry;

    /// <summary>
    /// The value goes from 0 at entry to 1 at the exit time and clamps outside that range, which is
    /// the form InParryFrames is given.
    /// </summary>
    private float parryNormalizedTime => Mathf.InverseLerp(enterTime, PlayerInfo.parryExitTime, Time.time);

    public override void Enter()
    {
        base.Enter();
        AnimationClip parryClip = Singleton<Player>.Instance.shield.parryClip;
        PlayerInfo.SetAttackSpeedMultiplier(Singleton<Player>.Instance.shield.parryAnimModifier);
        PlayerInfo.playerAnim.CrossFade(parryClip.name, 0.1f, PlayerInfo.playerAnim.GetLayerIndex("Override"));
        enterTime = Time.time;
        // The clip length is divided by the speed multiplier; for example, a 0.6 s clip at 1.5
        // speed ends 0.4 s after entry.
        PlayerInfo.parryExitTime = enterTime + parryClip.length / PlayerInfo.attackSpeedMultiplier;
    }

    public override void HandleState()
    {
        base.HandleState();

        if (!PlayerInfo.motor.GroundingStatus.IsStableOnGround) { Singleton<Player>.Instance.ChangeState(States.Airborne); }
        else if (Time.time > PlayerInfo.parryExitTime) { Singleton<Player>.Instance.ChangeState(States.Grounded); }

        SetParryFrames();
    }

    private void SetParryFrames()
    {
        PlayerInfo.parryFrames = PlayerInfo.activeShield.InParryFrames(parryNormalizedTime);
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        currentVelocity = Vector3.zero;
    }

    public override void Exit()
    {
        // Clearing the parried objects lets the next parry affect the same objects again.
        PlayerInfo.activeShield.parriedObjects.Clear();
    }
}
