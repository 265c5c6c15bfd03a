using UnityEngine;

/// <summary>
/// The audio check runs on every TriggerAudio call. The area title and onTrigger run only on the
/// first call.
/// </summary>
public class TrackTrigger : MonoBehaviour
{
    public string musicTrackName = "--";
    public TrackFadeSettings musicTrackSettings;
    public bool loopTrack;
    public string areaTitle;
    public UnityEngine.Events.UnityEvent onTrigger;
    private bool triggered = false;

    // Start is called before the first frame update
    void Start()
    {
        //Auto Play for level testing
        if (LevelSettings.instance != null)
        {
            if (SaveManager.activeSave != null)
            {
                // Fires at start only when autoPlay is off and the saved track name matches this
                // trigger's track name.
                if (!LevelSettings.instance.autoPlay && SaveManager.activeSave.musicTrack == musicTrackSettings.trackName)
                {
                    TriggerAudio();
                }
            }

        }
    }

    public void TriggerAudio()
    {
        TriggerValidate(musicTrackSettings);
        if (!triggered)
        {
            triggered = true;

            LocationTitleController.Instance.Animate(areaTitle);
            onTrigger.Invoke();
        }
    }

    /// <summary>
    /// Validates if the settings has previously been triggered before.
    /// </summary>
    /// <param name="settings">Fade/Track settings, TrackFadeSettings.cs</param>
    void TriggerValidate(TrackFadeSettings settings)
    {
        // ProcessTrigger receives n. Whether editing n also changes settings depends on
        // TrackFadeSettings being a class or a struct.
        TrackFadeSettings n = settings;    //Copy the settings to a local variable for editing at runtime.

        //No Clip was passed, determine desired clip.
        if (settings.clip == null)
        {
            n.clip = TrackManager.Seek(settings.trackName, settings.track);
        }

        // Nothing happens if the resolved clip is already playing on that track. Re-entering a
        // zone does not restart the music or change the loop setting.
        if (!TrackManager.TrackIsPlaying(n.clip, settings.track))
        {
            ProcessTrigger(n);
            TrackManager.LoopMusicTrack(loopTrack);
        }
    }

    /// <summary>
    /// Process the settings and execute the corresponding Fade process.
    /// </summary>
    /// <param name="settings">Fade/Track settings, TrackFadeSettings.cs</param>
    public static void ProcessTrigger(TrackFadeSettings settings)
    {
        // Fade types not listed do nothing. Overlay ignores startRange, and Stop and Resume take
        // no clip.
        switch (settings.fade)
        {
            default: break;
            case FadeType.FadeOutTo:
                TrackManager.FadeTo(settings.track, settings.clip, settings.fadeTime, settings.volume, settings.startRange, settings.interrupt);
                break;
            case FadeType.Cross:
                TrackManager.CrossFade(settings.track, settings.clip, settings.fadeTime, settings.volume, settings.startRange, settings.interrupt);
                break;
            case FadeType.Overlay:
                TrackManager.OverlaySound(settings.track, settings.clip, settings.fadeTime, settings.volume, settings.interrupt);
                break;
            case FadeType.Stop:
                TrackManager.FadeOut(settings.fadeTime, settings.interrupt, settings.track);
                break;
            case FadeType.Resume:
                TrackManager.Resume(settings.track, settings.fadeTime, settings.interrupt);
                break;
        }
    }
}
