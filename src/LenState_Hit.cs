/*
 * A short stagger after being hit: entering queues the current hit's knockback and hides the map
 * UI, and 0.5 seconds later the player returns to Blocking if the shield is still held, or to
 * Grounded otherwise. While grounded, the player's own velocity is zeroed; in the air, gravity and
 * drag apply.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Hit : LenState_Base
{
    public override States state => States.Hit;

    private float exitTime;

    public override void Enter()
    {
        base.Enter();

        exitTime = Time.time + 0.5f;

        AddForce(PlayerInfo.currentHit.KnockBack, false);
        CheddarMapUIManager.SetActive(false);
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        if (Singleton<Player>.Instance.isGrounded) { currentVelocity = Vector3.zero; }
        else { ApplyGravityAndDrag(ref currentVelocity, deltaTime); }
        // The base applies the knockback queued on Enter, ungrounding the player for its push.
        base.UpdateVelocity(ref currentVelocity, deltaTime);
    }

    public override void HandleState()
    {
        base.HandleState();
        // Checking the shield flag lets a player who kept blocking through the hit go straight
        // back to Blocking.
        if (Time.time > exitTime) { PlayerInfo.player.ChangeState(Singleton<Player>.Instance.activeShield ? States.Blocking : States.Grounded); }
    }
}
