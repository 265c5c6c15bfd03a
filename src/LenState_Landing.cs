/*
 * Handles landing after a fall. The fall distance sets how hard the impact is, how long the stun
 * lasts, how slow movement is during the stun and how much fall damage is dealt. All of these are
 * read from curves, each sampled at the same 0 to 1 fraction. Each tick the state leaves early for
 * Airborne or Swimming, and otherwise returns to Grounded when the stun time ends.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Landing : LenState_Base, ICharacterController
{
    public override States state => States.Landing;

    public float maxLandStun = 2;

    /// <summary>
    /// Movement during the stun is max speed scaled by landMoveCurve sampled at the impact
    /// strength.
    /// </summary>
    protected override float MaxSpeed => maxSpeed * landMoveCurve.Evaluate(fallImpact);

    public AnimationCurve landStrCurve;
    public AnimationCurve landMoveCurve;
    public AnimationCurve landTimeCurve;
    public AnimationCurve fallDamageCurve;

    public Vector2 minMaxImpactRange = new Vector2(0, -100);
    public float maxDistance = 15;

    public float fallImpact;
    public float endTime;

    public override void Enter()
    {
        base.Enter();
        CalculateFallDMG();
    }

    public void CalculateFallDMG()
    {
        // Distance becomes a 0 to 1 fraction; with maxDistance 15, a 7.5 fall gives 0.5 and any
        // fall over 15 clamps to 1.
        float lerp = Mathf.InverseLerp(0, maxDistance, PlayerInfo.fallDistance);

        fallImpact = landStrCurve.Evaluate(lerp);
        // For example, with maxLandStun 2 and a landTimeCurve value of 0.5, the stun lasts 1
        // second.
        endTime = Time.time + maxLandStun * landTimeCurve.Evaluate(lerp);

        PlayerInfo.impactLerp = fallImpact;
        // The check and the damage both sample the damage curve at lerp.
        if ((int)(fallDamageCurve.Evaluate(lerp) * 100) > 0)
        {
            float dmg = fallDamageCurve.Evaluate(lerp) * 100;

            Singleton<Player>.Instance.health.TakeFallDamage(dmg);
        }
    }

    public override void HandleState()
    {
        base.HandleState();
        if (!PlayerInfo.player.isGrounded) { PlayerInfo.player.ChangeState(States.Airborne); return; }

        if (PlayerInfo.depthAsLerp == 1) { PlayerInfo.player.ChangeState(States.Swimming); return; }

        if (Time.time > endTime) { PlayerInfo.player.ChangeState(States.Grounded); return; }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        MoveOnSurface(ref currentVelocity, deltaTime);
        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }
}
