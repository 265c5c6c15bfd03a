/*
 * Keeps a static reference to the first instance that gets enabled, so static calls can write text
 * to its label and show or hide it. Awake starts it with the Canvas hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class CustomDebugger : MonoBehaviour {
    static CustomDebugger instance;
    private Canvas canvas;
    public TMP_Text debugText;

    void Awake() {
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;
    }

    void OnEnable() {
        if (instance == null)
            instance = this;
    }

    public static void WriteToDebugger(string s) {
        if (instance == null)
            return;

        instance.debugText.text = s;
    }

    public static void ToggleDebugger() {
        if (instance == null)
            return;

        // An active object with a hidden canvas, the state Awake leaves it in, only reveals the
        // canvas. Otherwise the object's active state flips and the canvas follows it.
        if(instance.gameObject.activeSelf && instance.canvas.enabled == false) {
            instance.canvas.enabled = true;
            return;
        }

        instance.gameObject.SetActive(!instance.gameObject.activeSelf);

        // if the parent object is active the show the display
        if (instance.gameObject.activeSelf) {
            instance.canvas.enabled = true;
        }
        else {
            instance.canvas.enabled = false;
        }
            
    }
}
