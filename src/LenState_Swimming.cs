/*
 * Handles swimming. Entering and exiting both raise the same swimming stat event, entering
 * holsters weapons and clears the stuck flags, and exiting draws weapons again. Velocity combines
 * surface movement, gravity and drag, and jump handling. Once depth drops below 1, the player goes
 * to Grounded or Airborne.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Swimming : LenState_Base, ICharacterController
{
    public override States state => States.Swimming;

    public override void Enter()
    {
        base.Enter();
        EventHandler.OnAddStat(null, 0, StatsManager._instance.SwimmingPrefix);
        PlayerInfo.player.HolsterWeapons();
        PlayerInfo.playerIsStuck = false;
        PlayerInfo.stuckCheckBegun = false;
    }

    public override void HandleState()
    {
        if (PlayerInfo.depthAsLerp < 1)
        {
            States toState = PlayerInfo.grounded ? States.Grounded : States.Airborne;
            PlayerInfo.player.ChangeState(toState);
            // Leaving the water into the air allows stepping without stable ground and removes the
            // air roll, so no air roll is available right after swimming.
            if (toState == States.Airborne) { PlayerInfo.motor.AllowSteppingWithoutStableGrounding = true; PlayerInfo.hasAirRoll = false; }
        }

    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        MoveOnSurface(ref currentVelocity, deltaTime);
        ApplyGravityAndDrag(ref currentVelocity, deltaTime);
        ProcessJumpRequest(ref currentVelocity, deltaTime);

        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }

    public override void Exit()
    {
        EventHandler.OnAddStat(null, 0, StatsManager._instance.SwimmingPrefix);
        PlayerInfo.player.DrawWeapons();
    }
}
