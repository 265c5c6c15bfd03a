/*
 * Logs the object's name when its renderer becomes visible or invisible to any camera.
 */
using UnityEngine;

public class VisTester : MonoBehaviour
{
    void OnBecameVisible()
    {
        Debug.LogFormat("{0} is visible", name);
    }

    void OnBecameInvisible()
    {
        Debug.LogFormat("{0} is no longer visible", name);
    }
}
