/*
 * Screenshot mode builds on the Building state: entering also closes the inventory and opens the
 * pause menu's screenshot mode, and exiting runs Building's cleanup before leaving that mode. Each
 * tick it hands over to Airborne or Swimming when needed, and otherwise raises the fade toggle
 * event with true.
 */
using KinematicCharacterController;
using System;
using UnityEngine;

[Serializable]
public class LenState_Screenshot : LenState_Building, ICharacterController
{
    public enum SubState { None, Edit, Build, ScreenShot }

    public override States state => States.Screenshot;
    public SubState curSubState;

    private bool cancelVelocity = true;

    public override void Enter()
    {
        base.Enter();
        InventoryUI.Instance.CloseInventory();
        PauseMenu.Instance.EnterScreenshotMode();
    }

    public override void Exit()
    {
        base.Exit();
        PauseMenu.Instance.ExitScreenshotMode();
    }

    public override void HandleState()
    {
        base.HandleState();

        if (!PlayerInfo.player.isGrounded) { PlayerInfo.player.ChangeState(States.Airborne); return; }

        if (PlayerInfo.depthAsLerp == 1) { PlayerInfo.player.ChangeState(States.Swimming); return; }

        // The event is raised on every grounded tick, not only once on entry.
        EventHandler.OnFadeToggle(true);
    }


    public void ChangeSubState(SubState to)
    {

    }
}
