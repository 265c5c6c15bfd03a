/*
 * Raises the prompt-activated event with this object's prompt key whenever Activate is called.
 */
using UnityEngine;

public class TutorialPromptActivator : MonoBehaviour
{
    public string prompt;

    public void Activate()
    {
        EventHandler.OnPromptActivated(prompt);
    }
}
