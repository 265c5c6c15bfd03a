using UnityEngine;
using System.Collections;

/// <summary>
/// Serializable wrapper around one AudioSource. The getters return null, false or 0 when no source
/// is assigned.
/// </summary>
[System.Serializable]
public class AudioSourceController
{
    public AudioSource source;
    [HideInInspector]
    public float trackDesiredVolume;
    [HideInInspector]
    public bool DEBUG;

    public AudioClip track
    {
        get
        {
            if (!source) return null;
            return source.clip;
        }
        set { source.clip = value; }
    }

    public bool loop
    {
        get
        {
            if (!source) return false;
            return source.loop;
        }
        set { source.loop = value; }
    }

    public bool playOnAwake
    {
        get
        {
            if (!source) return false;
            return source.playOnAwake;
        }
        set { source.playOnAwake = value; }
    }

    public float volume
    {
        get
        {
            if (!source) return 0;
            return source.volume;
        }
        set { source.volume = value; }
    }

    public float progress
    {
        get
        {
            if (!track || !source) return 0;
            // Progress is a percentage of clip length. At 30 s into a 120 s clip it returns 25.
            return 100f * (source.time / (track.length));
        }
    }

    public AudioSourceController()
    {
    }

    public AudioSourceController(AudioSource s)
    {
        source = s;
    }

    /// <summary>
    /// Fade AudioSource volume over a time.
    /// </summary>
    /// <param name="volume">Desired Volume</param>
    /// <param name="time">Length of time to fade</param>
    /// <returns></returns>
    public IEnumerator FadeVolume(float volume, float time)
    {
        if (DEBUG)
            Debug.LogFormat("Fade TO: {0} | From {1}", volume, source.volume);

        // Any target above zero unpauses the source first so the fade can be heard. A fade to zero
        // leaves the paused state as it was.
        if (volume > 0)
            source.UnPause();

        float timeLerp = 0;
        float fadeStart = Time.time;
        float fadeEnd = fadeStart + time;
        float volumeStart = source.volume;
        float newVolume = 0;

        // The loop ends only when InverseLerp clamps to 1 at or after fadeEnd. A zero time forces
        // 1, so the target volume is applied in one step.
        while (timeLerp != 1)
        {
            timeLerp = time != 0 ? Mathf.InverseLerp(fadeStart, fadeEnd, Time.time) : 1;
            newVolume = Mathf.SmoothStep(volumeStart, volume, timeLerp);
            source.volume = newVolume;

            yield return null;
        }
    }

    /// <summary>
    /// Play AudioSource.clip with range.
    /// </summary>
    /// <param name="startWithin">Between 0-1 the time to start playing at based from full length</param>
    /// <param name="startAt">Start at beginning if false.</param>
    public void StartTrackWithinRange(float startWithin, bool startAt = false)
    {
        // Negative values and a missing clip do nothing. Values below 1 are a fraction of the clip
        // length, and 1 or more are seconds. For example, 0.25 of a 120 s clip gives a 30 s range.
        if (startWithin < 0 || !track) return;

        //Determine range length out of the full length of the clip.
        float length = startWithin < 1 ? track.length * startWithin : startWithin;

        //Play from start if startWithin is 0.
        if (startWithin == 0)
        {
            if (!source.isPlaying)
                source.Play();
            return;
        }

        // Playback restarts from zero, and the start offset is written after Play.
        source.time = 0;
        source.Play();

        //Determine start position from full length of the clip.
        source.time = startAt ? length : Random.Range(0f, length);
    }

    public void StartTrackAt(float startAt)
    {
        // Same rule as StartTrackWithinRange: 0.5 of a 120 s clip starts at 60 s, while 45 starts
        // at 45 s.
        if (startAt< 0 || !track) return;

        //Determine length out of the full length of the clip.
        float point = startAt < 1 ? track.length * startAt : startAt;

        source.time = 0;
        source.Play();
        source.time = point;
    }
}
