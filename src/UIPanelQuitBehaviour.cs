using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// The quit to OS panel behaviour.
/// </summary>
public class UIPanelQuitBehaviour : MonoBehaviour
{
    public void ButtonPressedQuitGame()
    {
        QuitGame();
    }

    private void QuitGame()
    {
        // Application.Quit does nothing inside the Unity editor.
        Application.Quit();
    }
}
