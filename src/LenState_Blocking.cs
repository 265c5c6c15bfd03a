using KinematicCharacterController;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

[Serializable]
public class LenState_Blocking : LenState_Ground, ICharacterController
{
    #region Variables
    public override States state => States.Blocking;

    public float enterTime;

    /// <summary>
    /// Derived from the block start recorded elsewhere, so it moves with each new block rather than
    /// with enterTime.
    /// </summary>
    private float blockEnd => PlayerInfo.blockStart + blockRecoilDuration;

    //This should be tweakable for nearly any weapon you specify... but lets see how this goes for now, there is potential for broken balance.
    public float blockRecoilDuration = 1f;

    public float parryWindow = 0.125f;
    #endregion
    #region State Functions

    public override void Enter()
    {
        base.Enter();
        PlayerInfo.player.DrawWeapons();
        enterTime = Time.time;
    }

    public override void HandleState()
    {
        base.HandleState();

        // A shield with no stability left cannot hold the block, so the player drops back to
        // ordinary grounded movement.
        if (PlayerInfo.player.shield.curStability <= 0)
        {
            PlayerInfo.player.ChangeState(States.Grounded);
        }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        // Same speed shaping as Grounded, but jumping and the base velocity step are left out, so
        // the player cannot jump while blocking.
        normSpeed = maxSpeed * normalizedSpeed.Evaluate(PlayerInfo.moveDir.magnitude);
        curSpeed = speedInWater.Evaluate(PlayerInfo.depthAsLerp) * normSpeed;

        MoveOnSurface(ref currentVelocity, deltaTime);
    }

    #endregion
    #region Controller

    public override void Secondary(InputAction.CallbackContext i)
    {
        if (!ActionAllowed(StateActions.Secondary)) return;
        // The shield flag follows the button, so releasing it both lowers the shield and leaves
        // the state; a release within parryWindow of raising it parries.
        Singleton<Player>.Instance.activeShield = i.performed;
        if (!i.performed) PlayerInfo.player.ChangeState(Time.time < enterTime + parryWindow ? States.Parry : States.Grounded);
    }

    #endregion
}
