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
        // Clears the shared reference even if another helper registered later.
        GameInputManager.playerInput = null;
    }
}
