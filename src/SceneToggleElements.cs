/*
 * Each time the object is enabled, fires exactly one event: triggerInActiveScene if the active
 * scene's name is in activeScenes, otherwise triggerInAlternateScene; the name match is exact and
 * case-sensitive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SceneToggleElements : MonoBehaviour
{
    public List<string> activeScenes;
    public UnityEvent triggerInActiveScene;
    public UnityEvent triggerInAlternateScene;
    private void OnEnable()
    {
        if (activeScenes.Contains(SceneManager.GetActiveScene().name))
        { triggerInActiveScene.Invoke(); }
        else { triggerInAlternateScene.Invoke(); }

    }
}
