/*
 * Fires preset fade settings from the keyboard through TrackTrigger.ProcessTrigger, which chooses
 * the TrackManager call by fade type. When several keys are pressed in one frame, each one fires
 * in the order checked below.
 */
using UnityEngine;

public class TrackPlayerDebugger : MonoBehaviour
{
    public TrackFadeSettings fadeToSettings;
    public TrackFadeSettings crossFadeSettings;
    public TrackFadeSettings interruptSettings;
    public TrackFadeSettings fadeOutSettings;
    public TrackFadeSettings startRageSettings;
    public TrackFadeSettings overlaySettings;
    public TrackFadeSettings resumeSettings;

    // Update is called once per frame
    void Update()
    {
        //Fade To
        if (Input.GetKeyDown(KeyCode.F))
        {
            // Unlike TrackTrigger.TriggerAudio, this skips the clip lookup and the already-playing
            // check, so settings with no clip reach TrackManager with a null clip.
            TrackTrigger.ProcessTrigger(fadeToSettings);
        }

        //Cross Fade
        if (Input.GetKeyDown(KeyCode.C))
        {
            TrackTrigger.ProcessTrigger(crossFadeSettings);
        }

        //Interrupt
        if (Input.GetKeyDown(KeyCode.I))
        {
            TrackTrigger.ProcessTrigger(interruptSettings);
        }

        //Fade Out
        if (Input.GetKeyDown(KeyCode.O))
        {
            TrackTrigger.ProcessTrigger(fadeOutSettings);
        }

        //Start at Rage
        if (Input.GetKeyDown(KeyCode.T))
        {
            TrackTrigger.ProcessTrigger(startRageSettings);
        }

        //Overlays
        if (Input.GetKeyDown(KeyCode.J))
        {
            TrackTrigger.ProcessTrigger(overlaySettings);
        }

        //Resume
        if (Input.GetKeyDown(KeyCode.R))
        {
            TrackTrigger.ProcessTrigger(resumeSettings);
        }
    }
}
