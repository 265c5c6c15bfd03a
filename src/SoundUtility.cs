/*
 * Chooses music tracks by time of day and plays them through a pair of audio source controllers
 * with queued fades. MusicPlayer keeps day and night playlists with wrapping indices and picks the
 * list for the current time, falling back to the other list when one is empty. TrackPlayer swaps
 * which controller is primary and runs each fade request as a coroutine, one at a time, through a
 * queue. Most sequences raise TrackSwitched when they start, and TrackEnded fires from Update once
 * an armed track is found stopped or silent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarneZo.Audio;
/// <summary>
/// Serializable, so Unity can store it as a field of a component, as TrackManager does with its
/// musicPlayer.
/// </summary>
[Serializable]
public class MusicPlayer
{
    public List<TrackTOD> daytracks;
    public List<TrackTOD> nightTracks;
    /// <summary>
    /// Backing indices for the two lists, each wrapped against its own list by the property
    /// setters.
    /// </summary>
    int _curDayTrack;
    int _curNightTrack;

    public int currentDayTrack
    {
        get { return _curDayTrack; }
        set
        {
            // Mathf.Repeat wraps into the range 0 to Count minus 1. With three day tracks, setting
            // 3 gives 0 and setting -1 gives 2. A null or empty list pins the index at 0.
            _curDayTrack = daytracks != null && daytracks.Count > 0 ? (int)Mathf.Repeat(value, daytracks.Count) : 0;
        }
    }
    public int currentNightTrack
    {
        get { return _curNightTrack; }
        set
        {
            // Same wrapping as the day index, against the night list.
            _curNightTrack = nightTracks != null && nightTracks.Count > 0 ? (int)Mathf.Repeat(value, nightTracks.Count) : 0;
        }
    }

    /// <summary>
    /// Shuffles by giving each element a random sort key and replaces both list references with new
    /// lists; the old list objects are left unchanged. The indices are not reset. Both lists must
    /// be non-null, because OrderBy throws on a null source.
    /// </summary>
    public void RandomizeTracks()
    {
        var rnd = new System.Random();
        daytracks = daytracks.OrderBy(track => rnd.Next()).ToList();
        nightTracks = nightTracks.OrderBy(track => rnd.Next()).ToList();
    }

    public List<TrackTOD> DetermineTrackToUse()
    {
        // The list object itself is returned, not a copy, and DetermineCurrentIndex relies on that
        // when it compares references.
        bool dayTrackExists = daytracks != null && daytracks.Count > 0;
        bool nightTrackExists = nightTracks != null && nightTracks.Count > 0;

        //If day, play day track. if null play night track
        //If night, play night track. if null play day track
        if (TimeData.IsDay())
        {
            if (!dayTrackExists && !nightTrackExists)
                return null;

            if (!dayTrackExists)
                return nightTracks;

            return daytracks;
        }
        else
        {
            if (!nightTrackExists && !dayTrackExists)
                return null;

            if (!nightTrackExists)
                return daytracks;

            return nightTracks;
        }
    }

    public int DetermineCurrentIndex(List<TrackTOD> playList)
    {
        // Compares by reference: any list that is not the daytracks object gets the night index.
        return playList == daytracks ? currentDayTrack : currentNightTrack;
    }

    public TrackTOD GetCurrentTrack()
    {
        List<TrackTOD> currentPlayList = DetermineTrackToUse();
        if (currentPlayList == null) return null;
        // When day tracks are empty in daytime, the night list is returned and the night index is
        // used, so the fallback keeps its own position.
        int curIndex = DetermineCurrentIndex(currentPlayList);
        return currentPlayList[curIndex];
    }
    public AudioClip GetCurrentClip()
    {
        // Returns null when neither list has tracks; otherwise the clip comes from the track's
        // GetClip.
        if (GetCurrentTrack() == null)
            return null;
        return GetCurrentTrack().GetClip();
    }

    public AudioClip GetNextClip()
    {
        // Both indices advance whichever list is in use, so a later day or night switch resumes
        // the other list one step further on. With two night tracks at index 1, the increment
        // wraps to 0.
        currentDayTrack++;
        currentNightTrack++;

        return GetCurrentClip();
    }

    public AudioClip SeekClip(string trackName)
    {
        // Day tracks are searched before night tracks and the first name match wins; no match
        // returns null. AddRange throws if either list is null.
        var tracks = new List<TrackTOD>();
        tracks.AddRange(daytracks);
        tracks.AddRange(nightTracks);

        var found = tracks.Where(x => x.name == trackName).FirstOrDefault();
        return found != null ? found.GetClip() : null;
    }
    public TrackTOD SeekTrackTOD(string trackName)
    {
        var tracks = new List<TrackTOD>();
        tracks.AddRange(daytracks);
        tracks.AddRange(nightTracks);

        // Single throws when no track, or more than one track, has that name, whereas SeekClip
        // returns null or the first match.
        return tracks.Where(x => x.name == trackName).Single();
    }
    public TrackTOD GetTrackTODFromClip(AudioClip clip)
    {
        var tracks = new List<TrackTOD>();
        tracks.AddRange(daytracks);
        tracks.AddRange(nightTracks);
        // Matches the clip against each entry's track or night field; Single throws unless exactly
        // one entry matches.
        return tracks.Where(x => x.track == clip || x.night == clip).Single();
    }
}

/// <summary>
/// Plays through two controllers, a primary and a secondary, and swaps their roles by advancing
/// PrimeIndex. Each public fade call becomes a coroutine placed in fadeQueue, so sequences run one
/// after another.
/// </summary>
public class TrackPlayer : MonoBehaviour
{
    /// <summary>
    /// Filled by Reset; both index properties wrap by this array's length.
    /// </summary>
    public AudioSourceController[] controllers = new AudioSourceController[2];
    public AudioSourceController PrimarySource => controllers[PrimeIndex];
    public AudioSourceController SecondarySource => controllers[SecondIndex];
    private Queue<IEnumerator> fadeQueue = new Queue<IEnumerator>();
    private bool busy;

    private int _primeIndex;

    /// <summary>
    /// Setting wraps into the array, so incrementing 1 with two controllers gives 0. With two
    /// controllers, SecondIndex is always the other slot.
    /// </summary>
    public int PrimeIndex { get { return _primeIndex; } set { _primeIndex = (int)Mathf.Repeat(value, controllers.Length); } }
    public int SecondIndex { get { return (int)Mathf.Repeat(PrimeIndex + 1, controllers.Length); } }
    /// <summary>
    /// True when either source has a clip assigned, whether or not it is playing.
    /// </summary>
    public bool HasTrackToPlay => PrimarySource.source.clip || SecondarySource.source.clip;

    /// <summary>
    /// fireCallBack is armed at the end of a sequence and cleared when TrackEnded fires, so the
    /// event fires once per track. forceCallbackOff suppresses it after a fade-out until a later
    /// sequence lifts it.
    /// </summary>
    [HideInInspector]
    public bool forceCallbackOff = false;
    [HideInInspector]
    public bool fireCallBack;
    public Action TrackEnded;
    public Action TrackSwitched;
    /// <summary>
    /// Copied onto the primary's loop at the end of most sequences; Play changes it only for LoopOn
    /// or LoopOff.
    /// </summary>
    [HideInInspector]
    public bool forceLoop;

    void Update()
    {
        // A primary that has stopped, or sits at volume 0, counts as ended. TrackEnded fires only
        // if a sequence armed it, no sequence is running, no fade-out suppressed it and the
        // primary is not looping.
        if (!PrimarySource.source.isPlaying || PrimarySource.volume == 0)
        {
            if (fireCallBack && !busy && !forceCallbackOff && !PrimarySource.loop)
            {
                fireCallBack = false;
                if (TrackEnded != null) TrackEnded();
            }
        }
    }

    public void Play(TrackSettings settings, FadeType fadeOverride = FadeType.None, bool interruptOverride = false, bool stopPlaying = false)
    {
        if (!settings.track)
            return;

        if (settings.loop == LoopSetting.LoopOn)
            forceLoop = true;
        else if (settings.loop == LoopSetting.LoopOff)
            forceLoop = false;


        // The override wins unless it is None. Interrupt is true if either the caller or the
        // settings ask for it.
        var fadeType = fadeOverride == FadeType.None ? settings.fadeType : fadeOverride;
        var interrupt = interruptOverride || settings.interrupt;

        switch (fadeType)
        {
            case FadeType.FadeOutTo:
                FadeOutTo(settings.track, settings.fadeTime, settings.volume, settings.startRange, interrupt);
                break;
            case FadeType.FadeInTo:
                FadeInTo(settings.track, settings.fadeTime, settings.volume, settings.startRange, interrupt);
                break;
            case FadeType.Cross:
                CrossFade(settings.track, settings.fadeTime, settings.volume, settings.startRange, interrupt);
                break;
            case FadeType.Overlay:
                OverlaySound(settings.track, settings.fadeTime, settings.volume, settings.dampen, interrupt);
                break;
            // Any other fade type, including None from both sources, queues nothing.
            default:
                break;
        }
    }

    public void FadeOut(float fadeTime = 1, bool interrupt = false, bool stopPlaying = false)
    {
        AddToQueue(FadeOutSequence(fadeTime, stopPlaying), interrupt);
    }
    IEnumerator FadeOutSequence(float fadeTime = 1, bool stopPlaying = false)
    {
        // Disarms and suppresses TrackEnded first, so the silence Update sees during and after the
        // fade is not reported as a track end.
        fireCallBack = false;
        forceCallbackOff = true;
        if (TrackSwitched != null) TrackSwitched();
        StartCoroutine(PrimarySource.FadeVolume(0, fadeTime));
        StartCoroutine(SecondarySource.FadeVolume(0, fadeTime));
        // Both fades run in parallel; the sequence holds the queue for the full fade time.
        yield return new WaitForSeconds(fadeTime);
        if (stopPlaying)
        {
            PrimarySource.source.Stop();
            SecondarySource.source.Stop();
        }
    }

    public void FadeOutTo(AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        AddToQueue(FadeOutToSequence(clip, time, volume, startTime), interrupt);
    }
    IEnumerator FadeOutToSequence(AudioClip clip, float time = 1, float volume = 1, float startTime = 0)
    {
        if (TrackSwitched != null)
            TrackSwitched();

        // A stopped or silent primary is just zeroed, skipping the fade-out half. With time 2, a
        // playing track fades out over 1 s and the new one fades in over 1 s.
        if(PrimarySource.source.isPlaying && PrimarySource.volume != 0)
        {
            yield return StartCoroutine(PrimarySource.FadeVolume(0, time / 2));
        }
        else
        {
            PrimarySource.volume = 0;
        }
        // The new clip goes onto the same primary source. trackDesiredVolume is stored so Resume
        // and OverlaySoundSequence can return to it.
        PrimarySource.track = clip;
        PrimarySource.StartTrackWithinRange(startTime);
        PrimarySource.trackDesiredVolume = volume;

        yield return StartCoroutine(PrimarySource.FadeVolume(volume, time / 2));
        // TrackEnded is armed for the new track only after it has faded up.
        fireCallBack = true;
        forceCallbackOff = false;
        PrimarySource.loop = forceLoop;
    }

    public void FadeInTo(AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        AddToQueue(FadeInToSequence(clip, time, volume, startTime), interrupt);
    }
    IEnumerator FadeInToSequence(AudioClip clip, float time = 1, float volume = 1, float startTime = 0)
    {
        if (TrackSwitched != null) TrackSwitched();

        // Advancing PrimeIndex turns the old secondary into the primary, so the new clip starts on
        // the other source while the old one keeps playing. The old one fades out after the new
        // one is in: with time 2, that is 1 s up and then 1 s down.
        PrimeIndex++;

        PrimarySource.track = clip;
        PrimarySource.StartTrackWithinRange(startTime);
        PrimarySource.trackDesiredVolume = volume;

        yield return StartCoroutine(PrimarySource.FadeVolume(volume, time / 2));
        yield return StartCoroutine(SecondarySource.FadeVolume(0, time / 2));

        fireCallBack = true;
        forceCallbackOff = false;
        PrimarySource.loop = forceLoop;
    }

    public void FadeIn(AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        AddToQueue(FadeInSequence(clip, time, volume, startTime), interrupt);
    }
    IEnumerator FadeInSequence(AudioClip clip, float time = 1, float volume = 1, float startTime = 0)
    {
        if (TrackSwitched != null) TrackSwitched();

        // Unlike FadeInToSequence, the sources are not swapped, so the clip replaces the primary's
        // track directly before it fades in; the secondary is then faded to 0.
        PrimarySource.track = clip;
        PrimarySource.StartTrackWithinRange(startTime);
        PrimarySource.trackDesiredVolume = volume;

        yield return StartCoroutine(PrimarySource.FadeVolume(volume, time / 2));
        yield return StartCoroutine(SecondarySource.FadeVolume(0, time / 2));

        fireCallBack = true;
        forceCallbackOff = false;
        PrimarySource.loop = forceLoop;
    }

    public void CrossFade(AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        AddToQueue(CrossFadeToSequence(clip, time, volume, startTime), interrupt);
    }
    IEnumerator CrossFadeToSequence(AudioClip clip, float time = 1, float volume = 1, float startTime = 0)
    {
        if (TrackSwitched != null)
            TrackSwitched();

        // The new clip starts on the secondary while both fades run at once over the full time.
        // After the wait, PrimeIndex advances and the secondary becomes the primary. With time 2,
        // the old track falls to 0 and the new one rises over the same 2 s.
        SecondarySource.track = clip;

        StartCoroutine(PrimarySource.FadeVolume(0, time));
        SecondarySource.StartTrackWithinRange(startTime);
        StartCoroutine(SecondarySource.FadeVolume(volume, time));
        yield return new WaitForSeconds(time);
        PrimeIndex++;
        // Set after the swap, so it lands on the new primary.
        PrimarySource.trackDesiredVolume = volume;
        fireCallBack = true;
        forceCallbackOff = false;
        PrimarySource.loop = forceLoop;
    }

    public void OverlaySound(AudioClip clip, float time = 1, float volume = 1, float dampen = 0.25f, bool interrupt = false)
    {
        AddToQueue(OverlaySoundSequence(clip, time, volume, dampen), interrupt);
    }
    IEnumerator OverlaySoundSequence(AudioClip clip, float time = 1, float volume = 1, float dampenVolume = 0.25f)
    {
        // Plays the clip once on the secondary over a dampened primary. The primary drops to
        // dampenVolume, the sequence waits until the secondary stops, it restores the primary only
        // in some encounter states, and then it fades the secondary out.
        SecondarySource.track = clip;
        StartCoroutine(SecondarySource.FadeVolume(volume, time / 2));

        // Disarms TrackEnded while the overlay plays; it is re-armed at the end.
        fireCallBack = false;

        StartCoroutine(PrimarySource.FadeVolume(dampenVolume, time / 2));
        SecondarySource.source.time = 0;
        // With loop off, the wait below ends after one pass of the clip, and the queue stays busy
        // until then.
        SecondarySource.loop = false;
        SecondarySource.source.Play();

        while (SecondarySource.source.isPlaying) yield return null;

        // The primary returns to trackDesiredVolume when the encounter is passive. In combat it
        // returns only if this player's primary is not AmbienceZone.carryOverMusicPlayer's
        // primary; otherwise it stays dampened.
        if (EnemyManager.instance.encounterState == EncounterState.Passive ||
            (PrimarySource != AmbienceZone.carryOverMusicPlayer.PrimarySource && EnemyManager.instance.encounterState == EncounterState.InCombat)
            )
        {
            StartCoroutine(PrimarySource.FadeVolume(PrimarySource.trackDesiredVolume, time / 2));
        }

        yield return StartCoroutine(SecondarySource.FadeVolume(0, time / 2));
        fireCallBack = true;
        forceCallbackOff = false;
        PrimarySource.loop = forceLoop;
    }

    public void Resume(float fadeTime = 1, bool interrupt = false)
    {
        AddToQueue(ResumeSequence(fadeTime), interrupt);
    }
    IEnumerator ResumeSequence(float fadeTime)
    {
        // Lifts the suppression left by FadeOutSequence and re-arms TrackEnded before the fade
        // starts.
        fireCallBack = true;
        forceCallbackOff = false;
        // The faded-out source kept playing at volume 0, so fading it back in resumes it.
        yield return StartCoroutine(PrimarySource.FadeVolume(PrimarySource.trackDesiredVolume, fadeTime));
        PrimarySource.loop = forceLoop;
    }
    public void CrossFadeBetween(TrackPlayer from, TrackSettings settings, float fadeOutDelay = 0, float fadeInDelay = 0, FadeType fadeOverride = FadeType.None, bool interruptOverride = false)
    {
        AddToQueue(CrossFadeBetweenSequence(from, settings, fadeOutDelay, fadeInDelay), interruptOverride);
    }

    /// <summary>
    /// Hands music over from another player: it clears that player's queue and coroutines and waits
    /// fadeInDelay. It then starts the settings track on this primary and fades it in without
    /// waiting, and after fadeOutDelay fades the other player's primary to 0.
    /// </summary>
    IEnumerator CrossFadeBetweenSequence(TrackPlayer from, TrackSettings settings, float fadeOutDelay = 0, float fadeInDelay = 0, FadeType fadeOverride = FadeType.None, bool interruptOverride = false)
    {
        // Stops every coroutine on the other player and clears its queue before fading it out.
        from.InterruptQueue();

        yield return new WaitForSeconds(fadeInDelay);

        // A stopped primary is zeroed first, so the fade-in starts from silence.
        if (!PrimarySource.source.isPlaying)
            PrimarySource.volume = 0;

        PrimarySource.track = settings.track;
        PrimarySource.StartTrackWithinRange(settings.startRange);
        PrimarySource.trackDesiredVolume = settings.volume;

        StartCoroutine(PrimarySource.FadeVolume(settings.volume, settings.fadeTime));

        yield return new WaitForSeconds(fadeOutDelay);

        // Started through this player's StartCoroutine, so a later InterruptQueue on the other
        // player does not stop it.
        yield return StartCoroutine(from.PrimarySource.FadeVolume(0, settings.fadeTime));

        PrimarySource.loop = forceLoop;
    }

    #region QUEUE_SYSTEM
    void AddToQueue(IEnumerator sequence, bool interrupt)
    {
        // Interrupting empties the queue and stops every coroutine on this component, including a
        // running fade, before the new sequence is queued. Each call starts a ProcessQueue, which
        // returns at once if another is already busy.
        if (interrupt)
            InterruptQueue();

        fadeQueue.Enqueue(sequence);
        StartCoroutine(ProcessQueue());
    }
    public void InterruptQueue()
    {
        fadeQueue.Clear();
        // This also stops the controller fades started from this component, leaving volumes where
        // they were. Clearing busy lets the next AddToQueue start processing.
        StopAllCoroutines();
        busy = false;
    }
    IEnumerator ProcessQueue()
    {
        // The head sequence stays queued while it runs and is removed only afterwards. Example:
        // FadeOut and then FadeTo are queued while idle. The first ProcessQueue runs FadeOut, the
        // second sees busy and exits, and FadeTo starts after FadeOut is dequeued.
        if (busy || fadeQueue.Count == 0) yield break;
        busy = true;

        yield return StartCoroutine(fadeQueue.Peek());
        fadeQueue.Dequeue();
        busy = false;

        if (fadeQueue.Count > 0)
            StartCoroutine(ProcessQueue());
    }
    #endregion

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It makes sure this
    /// object has at least two AudioSources, wraps the first two in controllers, and leaves the
    /// second silent and not playing on awake.
    /// </summary>
    public void Reset()
    {
        int length = GetComponents<AudioSource>().Length;

        while (length < 2)
        {
            length++;
            gameObject.AddComponent<AudioSource>();
        }

        var sources = GetComponents<AudioSource>();

        for (int i = 0; i < 2; i++)
        {
            controllers[i] = new AudioSourceController(sources[i]);

        }

        controllers[1].volume = 0;
        controllers[1].playOnAwake = false;
    }
}
