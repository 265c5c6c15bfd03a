/*
 * Edit mode reuses the Building state's setup, height stepping and camera handling, and on
 * entering also opens the inventory and shows the edit cursor. It switches to Swimming when the
 * player is fully submerged. Otherwise the player is held still on ground or falls under air
 * movement, with rotation frozen. The edit toggle and back input both return to Grounded, and the
 * edit toggle also resets the camera. Interact is replaced so that it only serves priority
 * interactions and no longer places buildings. Exit is inherited from Building.
 */
using KinematicCharacterController;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

[Serializable]
public class LenState_Edit : LenState_Building, ICharacterController
{
    #region Variables

    public override States state => States.Edit;

    public AnimationCurve normalizedSpeed;
    public AnimationCurve speedInWater;
    public float curSpeed;
    public float normSpeed;

    protected override float MaxSpeed => curSpeed;

    private FadeState fState => PlayerInfo.globalFadeState;

    private bool enteredLVL;
    public int startLVL;

    #endregion

    #region State Functions

    public override void Enter()
    {
        base.Enter();
        InventoryUI.Instance.OpenInventory();
        if (Cursor_Manager.Instance) Cursor_Manager.Instance.SetCursor(CursorTypes.Edit);
    }

    public override void HandleState()
    {
        base.HandleState();
        // Only an exact depth of 1 counts as fully submerged.
        if (PlayerInfo.depthAsLerp == 1) { PlayerInfo.player.ChangeState(States.Swimming); return; }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        if (PlayerInfo.grounded) { currentVelocity = Vector3.zero; return; }
        MoveInAir(ref currentVelocity, deltaTime, true);

    }

    public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
    }

    #endregion

    #region Controller

    public override void OnEdit(InputAction.CallbackContext i)
    {
        if (i.started)
        {
            PlayerInfo.player.ChangeState(States.Grounded);
            if (CameraController.Instance) CameraController.Instance.ResetCamera();
        }
    }

    public override void Back(InputAction.CallbackContext i)
    {
        if (i.started)
            Singleton<Player>.Instance.ChangeState(States.Grounded);
    }



    public override void Interact(InputAction.CallbackContext i)
    {
        if (!ActionAllowed(StateActions.Interact)) return;
        // Only a press that starts while a priority interaction is available is handled; every
        // other interact input does nothing in this state.
        if (i.started && InteractionManager.InteractionIsPrority())
        {
            InteractionManager.HandleInteractionRequest();
            return;
        }
    }

    #endregion
}
