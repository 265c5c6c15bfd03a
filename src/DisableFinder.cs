/*
 * Logs the object's name to the console each time it is enabled or disabled.
 */
using UnityEngine;

public class DisableFinder : MonoBehaviour {
    private void OnEnable() {
        Debug.LogFormat("{0} was enabled from...", this.name);
    }

    private void OnDisable() {
        Debug.LogFormat("{0} was disabled from...", this.name);
    }
}
