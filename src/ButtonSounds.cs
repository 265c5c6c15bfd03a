/*
 * Plays a configured Stem sound when a UI element is hovered, clicked or disabled; each method is
 * meant to be wired to an event and skips any slot left at ID.None.
 */
using UnityEngine;
using Stem;


public class ButtonSounds : MonoBehaviour {
    [SoundID]
    public ID hoverSound;
    [SoundID]
    public ID clickSound;
    [SoundID]
    public ID disableSound;

    public void Hover() {
        if (hoverSound != ID.None) {
            SoundManager.Play(hoverSound);
        }
        
    }

    public void Click()
    {
        if (clickSound != ID.None)
        {
            SoundManager.Play(clickSound);
        }
    }
    public void Disable()
    {
        if (disableSound != ID.None)
        {
            SoundManager.Play(disableSound);
        }
    }
}
