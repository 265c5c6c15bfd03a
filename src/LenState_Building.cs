/*
 * Puts the player into a construction mode: entering makes walls visible, sets the camera offset
 * speed to 5 and raises a garbage-collection event, and each state tick steps the building
 * preview's height while the height input is held. The character is held still while stable on
 * ground and is handed to Airborne otherwise. Input handlers turn interact presses into placing or
 * releasing the preview, pause into cancelling the build and returning to Grounded, and back into
 * the Edit state. Camera drags go to orbit or pan depending on the pan modifier flag.
 */
using KinematicCharacterController;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

[Serializable]
public class LenState_Building : LenState_Base, ICharacterController
{
    #region Variables

    public override States state => States.Building;
    private bool backRot = true;
    private float nextHeightChange;
    /// <summary>
    /// Seconds between height steps; each step moves the preview 0.2 units, so holding the input
    /// moves it about 2 units per second.
    /// </summary>
    private float heightChangeRate = 0.1f;
    public InputAction.CallbackContext heightAdjustContext;

    #endregion

    #region State Functions

    public override void Enter()
    {
        base.Enter();
        PlayerInfo.globalFadeState = FadeState.ShowWalls;
        if (CameraController.Instance) CameraController.Instance.offsetSpeed = 5;
        EventHandler.OnTryCollectGarbage();
    }

    public override void HandleState()
    {
        base.HandleState();
        AdjustBuildingHeight();
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        // Velocity is zeroed every update so the player cannot drift while building; losing stable
        // ground ends the mode by switching to Airborne.
        if (PlayerInfo.motor.GroundingStatus.IsStableOnGround) { currentVelocity = Vector3.zero; return; }
        PlayerInfo.player.ChangeState(States.Airborne);
    }

    public override void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
    }

    protected bool panModifer = false;

    public override void Exit()
    {
        Cursor_Manager.Instance.EndDrag();
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
    }

    private void AdjustBuildingHeight()
    {
        // Throttles the steps and ignores the tick when the input reads exactly zero.
        if (Time.time < nextHeightChange || heightAdjustContext.ReadValue<float>() == 0) return;
        nextHeightChange = Time.time + heightChangeRate;
        // Only the sign of the input is used, so a light or a full press gives the same 0.2 step.
        float dir = heightAdjustContext.ReadValue<float>() > 0 ? 1 : -1;
        ConstructionPreviewer.instance.ChangePreviewHeight(dir * 0.2f);
    }

    #endregion

    #region Controller

    public override void Pause(InputAction.CallbackContext i)
    {
        if (!i.performed) return;

        PlayerInfo.player.ChangeState(States.Grounded);
        Cursor_Manager.Instance.EndDrag();
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        ConstructionPreviewer.conPreviewer.CancelBuild(true);
    }

    public override void Interact(InputAction.CallbackContext i)
    {
        if (i.canceled)
        {
            ConstructionPreviewer.instance.ReleaseGrabLock();
        }
        else if (i.performed)
            ConstructionPreviewer.instance.PlaceBuilding();
    }

    public void OrbitOrPan(Vector3 dir)
    {
        if (panModifer) { CameraController.Instance.PanCamera(dir); return; }
        CameraController.Instance.OrbitCamera(dir);
    }

    public void TogglePanModifier(bool inUse)
    {
        panModifer = inUse;

        if (PlayerInfo.playerState != States.Building) return;

        // Switching modes sends a zero vector to the mode being left, so an orbit or pan already
        // in progress stops instead of carrying on.
        if (panModifer) { CameraController.Instance.OrbitCamera(Vector3.zero); return; }

        CameraController.Instance.PanCamera(Vector3.zero);
    }
    public override void Back(InputAction.CallbackContext i)
    {
        if (i.started)
        {
            Singleton<Player>.Instance.ChangeState(States.Edit);
        }
    }
    public override void SetInputActionMap()
    {
        Player player = Singleton<Player>.Instance;
        GameInputManager.currentActionMap = "Edit_ScreenShot_Mode";

        player.playerInput.SwitchCurrentActionMap(GameInputManager.currentActionMap);
    }

    #endregion
}
