/*
 * Flips the HighlightPlus effect's highlighted flag on each frame the Space key goes down.
 */
using UnityEngine;
using HighlightPlus;

public class HighlightToggler : MonoBehaviour {
    public HighlightEffect highlight;

    void Update() {
        if (Input.GetKeyDown(KeyCode.Space)) {
            highlight.highlighted = !highlight.highlighted;
        }
    }

}
