using UnityEngine;
using UnityEngine.InputSystem;

public class GameInputHelper : MonoBehaviour
{
    private PlayerInput playerInput;

    private void Awake()
    {
        // Registers only when a PlayerInput sits on the same object.
        if (TryGetComponent(out playerInput))
            GameInputManager.playerInput = playerInput;
    }

    private void OnDestroy()
    {
        // Clears the shared reference only if this helper's PlayerInput is still the registered one.
        if (ReferenceEquals(GameInputManager.playerInput, playerInput))
            GameInputManager.playerInput = null;
    }
}
