using UnityEngine.InputSystem;

/// <summary>
/// Raised by GameInputManager whenever its PlayerInput is set (null included).
/// </summary>
public delegate void PlayerInputChangedDelegate(PlayerInput playerInput);
