using System;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;

/// <summary>
/// Moves an on-screen cursor with the gamepad by writing state into a virtual Mouse device paired
/// with the player's input user. Actions and UI then receive it as mouse input.
/// </summary>
public class GamepadCursor : Singleton<GamepadCursor>
{
    //Control schemes
    public const string GAMEPAD_SCHEME = "Gamepad";
    public const string MOUSE_SCHEME = "Keyboard&Mouse";
    
    public Mouse virtualMouse;
    [SerializeField] private bool m0LastFrame;
    [SerializeField] private float padding = 35f;
    
    
    public Canvas canvas;
    public Image cursor;
    public RectTransform canvasRectTransform;
    private Mouse currentMouse;
    public Camera mainCam;
    /// <summary>
    /// This is a canvas-local anchored position, not screen pixels. It is zero when there is no
    /// instance.
    /// </summary>
    public static Vector2 position
    {
        get
        {
            if (!Singleton<GamepadCursor>.Instance)
                return Vector2.zero;
            return Singleton<GamepadCursor>.Instance.cursor.rectTransform.anchoredPosition;
        }
    }

    /// <summary>
    /// Screen-pixel position held by the virtual mouse.
    /// </summary>
    private Vector2 pos
    {
        get
        {
            if (!Singleton<GamepadCursor>.Instance)
                return Vector2.zero;
            return Singleton<GamepadCursor>.Instance.virtualMouse.position.ReadValue();
        }
    }
    public static Vector2 mousePos
    {
        get
        {
            if (Mouse.current == null)
                return Vector2.zero;
            return Mouse.current.position.ReadValue();
        }
    }

    private bool cursorVisible => Cursor.visible;


    private Vector2 deltaPos = Vector2.zero;

    private void Start()
    {
        // Duplicate instances skip setup, so only one virtual mouse is added and paired.
        if (Singleton<GamepadCursor>.Instance != this)
            return;
        
        GetReferences();
        CreateVirtualMouse();
        SetInitialPosition();
    }

    private void GetReferences()
    {
        //Set Up References
        mainCam = Camera.main;
        currentMouse = Mouse.current;

        //If not assigned, find it instead.
        if (canvasRectTransform == null)
            canvasRectTransform = canvas ? canvas.GetComponent<RectTransform>() : null;
    }


    private void CreateVirtualMouse()
    {
        if (Singleton<GamepadCursor>.Instance != this)
            return;
        
        //Create Virtual Mouse
        if (virtualMouse == null)
            virtualMouse = (Mouse)InputSystem.AddDevice("VirtualMouse");
        else if (!virtualMouse.added)
            InputSystem.AddDevice(virtualMouse);

        // Pairing makes the player's actions receive the virtual mouse's events. Requires the
        // Player singleton and its playerInput.
        InputUser.PerformPairingWithDevice(virtualMouse, Singleton<Player>.Instance.playerInput.user);
    }

    private void SetInitialPosition()
    {
        if(cursor)
            SetVirtualCursorPosition(cursor.rectTransform.anchoredPosition, Vector2.zero);
    }

    private void SetVirtualCursorPosition(Vector2 position, Vector2 delta)
    {
        // Position and delta are written together, so readers of either see the same move.
        InputState.Change(virtualMouse.position, position);
        InputState.Change(virtualMouse.delta, delta);
    }


    private void SetMouseCursorPosition()
    {
        //Used for when swapping from Gamepad -> Mouse to ensure the actual cursor is positioned where you left it in Gamepad Mode
    }

    protected override void Subscribe()
    {
        base.Subscribe();
        // Runs after each input system update, applying the latest deltaPos once per update.
        InputSystem.onAfterUpdate += UpdateVirtualCursor;
    }

    protected override void Unsubscribe()
    {
        base.Unsubscribe();
        InputSystem.onAfterUpdate -= UpdateVirtualCursor;
    }

    //Update virtual cursor position based on delta position
    //Updated Every Frame as opposed to Fixed update for better input stability and responsiveness.
    private void UpdateVirtualCursor()
    {
        if (virtualMouse == null)
            return;
        
        (Vector2 newPosition, Vector2 newDeltaPosition) = GetCursorTranslationInfo();
        
        // Outside the gamepad scheme, the virtual mouse and cursor image are left untouched.
        if (Singleton<Player>.Instance.playerInput.currentControlScheme == GAMEPAD_SCHEME)
        {
            SetVirtualCursorPosition(newPosition, newDeltaPosition);
            AnchorCursor(newPosition);
        }
    }


    private (Vector2, Vector2) GetCursorTranslationInfo()
    {
        Vector2 currentPosition = virtualMouse.position.ReadValue();
        // deltaPos is already scaled by speed and frame time, and it is reapplied every update
        // until the next stick callback. Example: stick (1,0), speed 1000 and 0.016 s move the
        // cursor 16 pixels per update.
        Vector2 newPosition = currentPosition + deltaPos;
        newPosition = ClampToScreen(newPosition);

        return (newPosition, deltaPos);
    }

    /// <summary>
    /// Resizes Vector if out of screen bounds
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    private Vector2 ClampToScreen(Vector2 screenPosition)
    {
        // Bounds are inclusive, so Screen.width and Screen.height themselves are allowed.
        screenPosition.x = 
            Mathf.Clamp(
                screenPosition.x, 
                0, 
                Screen.width);
        screenPosition.y = 
            Mathf.Clamp(
                screenPosition.y, 
                0, 
                Screen.height);
        return screenPosition;
    }
    
    /// <summary>
    /// Simulate the M0 mouse button being pressed as the cursor
    /// </summary>
    /// <param name="mouseContext"></param>
    private void SimulateM0(InputAction.CallbackContext mouseContext)
    {
        bool M0 = mouseContext.performed;
        // State is written only when the pressed value changes, so a held button is not resent.
        if (m0LastFrame != M0)
        {
            MouseState mouseState = new MouseState();
            // Copies the current state first, so position and other buttons are kept and only the
            // left button changes.
            virtualMouse.CopyState(out mouseState);
            mouseState.WithButton(MouseButton.Left, M0);
            InputState.Change(virtualMouse, mouseState);
            m0LastFrame = M0;
        }
    }

    private void AnchorCursor(Vector2 position)
    {
        Vector2 anchoredPosition;
        // Overlay canvases need a null camera for the conversion; other render modes use the main
        // camera.
        var canvasCam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : mainCam;
        
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, position,
            canvasCam, out anchoredPosition);
        cursor.rectTransform.anchoredPosition = anchoredPosition;
    }
    
    //Unsure who this will work with other input action maps that are not the Player
    //Will need to check this each time the Action Map changes to Player_Special to ensure the cursor is enabled, or change this to a manual switch.
    //The issue with this is when the controller is disconnected/connected, this won't tell you what to do. There are ways to setup an event based trigger.
    private void Update()
    {
        string activeControlScheme = Singleton<Player>.Instance.playerInput.currentControlScheme;
        
        //Instead of checking on the overarch input manager,  we're checking on the specific implementation
        if (activeControlScheme == MOUSE_SCHEME && previoustControlScheme != MOUSE_SCHEME)
        {
            SwapToMouseCursor();
        }
        else if (activeControlScheme == GAMEPAD_SCHEME &&
                 previoustControlScheme != GAMEPAD_SCHEME)
        {
            SwapToVirtualCursor();
        }
        
        previoustControlScheme = Singleton<Player>.Instance.playerInput.currentControlScheme;
    }

    private void SwapToMouseCursor()
    {
        cursor.gameObject.SetActive(false);
        Cursor.visible = true;
        // Moves the system cursor to where the virtual one was, so switching does not make it
        // jump.
        currentMouse.WarpCursorPosition(virtualMouse.position.ReadValue());
    }

    private void SwapToVirtualCursor()
    {
        cursor.gameObject.SetActive(true);
        Cursor.visible = false;
        // Starts the virtual cursor at the hardware mouse's position, with no delta.
        SetVirtualCursorPosition(currentMouse.position.ReadValue(), Vector2.zero);
        AnchorCursor(currentMouse.position.ReadValue());
    }

    /// <summary>
    /// Empty at start, so the first Update swaps to whichever scheme is active. Being static, it is
    /// shared by all instances.
    /// </summary>
    private static string previoustControlScheme = "";
    /// <summary>
    /// Screen pixels per second at full stick deflection.
    /// </summary>
    public static int gamePadCursorSpeed = 1000;

    public static void OnDirectionChange(InputAction.CallbackContext value)
    {
        if (!Singleton<GamepadCursor>.Instance) return;
        
        //Get Speed of delta position change
        float currentGamePadSpeed = Singleton<Player>.Instance.playerInput.currentControlScheme == GAMEPAD_SCHEME
            ? gamePadCursorSpeed
            : 1;

        Singleton<GamepadCursor>.Instance.deltaPos = value.ReadValue<Vector2>() * currentGamePadSpeed * Time.unscaledDeltaTime;
    }

    public static void OnMouse(InputAction.CallbackContext value)
    {
        if (!Singleton<GamepadCursor>.Instance) return;
        Singleton<GamepadCursor>.Instance.SimulateM0(value);
    }
}
