/*
 * Keeps one static instance that holds the music TrackPlayer and the MusicPlayer, and exposes
 * static calls that return quietly when no instance exists. On scenes with build index 3 or more
 * it loads day and night tracks from LevelSettings. When the music player reports a track end, it
 * waits timeBetweenTracks and, with autoPlay on, fades to the next clip. Level values come from
 * LevelSettings, with zero or false defaults when it is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarneZo.Audio;
using UnityEngine.SceneManagement;

public class TrackManager : MonoBehaviour
{
    static TrackManager instance;

    /// <summary>
    /// The next scheduled song time and the current time, as text with two decimals.
    /// </summary>
    public string next
    {
        get
        {
            return nextSong.ToString("F2");
        }
    }
    public string time
    {
        get
        {
            return Time.time.ToString("F2");
        }
    }


    public bool lastDayCheck;
    public bool songEnded;
    /// <summary>
    /// True until transitionEnd, which PlayNextSong sets twice the fade time ahead: with fadetime 3
    /// at time 100, transitions run until 106.
    /// </summary>
    public bool isTransitioning { get { return Time.time < transitionEnd; } }
    public bool autoPlay
    {
        get
        {
            if (!LevelSettings.instance) return false;
            return LevelSettings.instance.autoPlay;
        }
    }
    public bool repeatMusic
    {
        get
        {
            if (!LevelSettings.instance) return false;
            return LevelSettings.instance.repeatMusic;
        }
    }
    public float initialTrackDelay
    {
        get
        {
            if (!LevelSettings.instance) return 0;
            return LevelSettings.instance.initialTrackDelay;
        }
    }
    public float timeBetweenTracks
    {
        get
        {
            if (!LevelSettings.instance) return 0;
            return LevelSettings.instance.timeBetweenTracks;
        }
    }
    public float fadeTime
    {
        get
        {
            if (!LevelSettings.instance) return 0;
            return LevelSettings.instance.fadetime;
        }
    }
    public float nextSong;
    public bool waiting;
    public bool transitioning;
    public float transitionEnd;
    public AudioClip levelJingle;
    Coroutine songDelay;

    public static MusicPlayer MusicPlayer
    {
        get
        {
            if (!instance) return null;
            return instance.musicPlayer;
        }
    }
    [SerializeField]
    TrackPlayer[] trackPlayers = new TrackPlayer[2];
    public MusicPlayer musicPlayer;

    public TrackPlayer music
    {
        get { return trackPlayers[0]; }

        set { trackPlayers[0] = value; }
    }
    public AudioSourceController wind = new AudioSourceController();
    public string LvlSettingObj
    {
        get
        {
            if (!LevelSettings.FindInstance())
                return "N/A";

            return LevelSettings.instance.name;
        }
    }

    void Awake()
    {
        // Only the first instance becomes the static one and subscribes; a later copy still zeroes
        // its own sources but receives no events.
        if (instance == null)
        {
            instance = this;
            Subscribe();
        }
        music.PrimarySource.volume = 0;
        music.SecondarySource.volume = 0;
    }

    void Subscribe()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        music.TrackEnded += OnMusicTrackEnded;
        music.TrackSwitched += CancelAnySongDelays;

    }
    void Unsubscribe()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        music.TrackEnded -= OnMusicTrackEnded;
        music.TrackSwitched -= CancelAnySongDelays;
    }

    void OnSceneLoaded(Scene s, LoadSceneMode mode)
    {
        // Build indices 0 to 2 are ignored. Without a LevelSettings, the previous playlists stay.
        if (s.buildIndex < 3) return;

        if (LevelSettings.instance)
        {
            musicPlayer.daytracks = LevelSettings.instance.dayTracks;
            musicPlayer.nightTracks = LevelSettings.instance.nightTracks;
        }

        bool songDelayExpired;

        if (nextSong != 0)
        {
            songDelayExpired = Time.time > nextSong;
        }
        else
        {
            songDelayExpired = true;
        }

        bool playing = music.PrimarySource.source.isPlaying;
        bool full = music.PrimarySource.volume == 1;
    }

    void OnDestroy()
    {
        Unsubscribe();
    }

    void OnMusicTrackEnded()
    {
        // Uses the guarded properties, so it works without a LevelSettings in the scene.
        songDelay = StartCoroutine(WaitBeforeNextSong(timeBetweenTracks));
    }
    void CancelAnySongDelays()
    {
        if (songDelay != null) StopCoroutine(songDelay);
    }
    IEnumerator WaitBeforeNextSong(float delay)
    {
        // Exits without scheduling while a transition runs.
        if (isTransitioning) yield break;
        if (autoPlay)
        {
            // CancelAnySongDelays stops this coroutine whenever a new sequence raises
            // TrackSwitched, so no next song plays after a manual change.
            nextSong = Time.time + delay;
            yield return new WaitForSeconds(delay);
            PlayNextSong();
        }
        // Reached right away when autoPlay is off, and after the delay otherwise.
        music.PrimarySource.loop = repeatMusic;
        music.SecondarySource.loop = repeatMusic;
    }

    void PlayNextSong()
    {
        // GetNextClip advances both playlist indices first, so the volume passed below belongs to
        // the track now current. A null clip from empty lists plays nothing.
        AudioClip nextClip = musicPlayer.GetNextClip();
        if (nextClip)
        {
            transitionEnd = Time.time + LevelSettings.instance.fadetime * 2;
            FadeTo(TrackType.Music, nextClip, LevelSettings.instance.fadetime, musicPlayer.GetCurrentTrack().volume);
        }
    }

    public static void LoopMusicTrack(bool loop)
    {
        if (!instance)
            return;

        // Sets loop directly on both sources; the next finished sequence overwrites the primary's
        // loop with forceLoop.
        instance.trackPlayers[0].PrimarySource.loop = loop;
        instance.trackPlayers[0].SecondarySource.loop = loop;
    }

    #region STATIC ACCESSES
    public static void FadeOut(float time = 1, bool interrupt = false, TrackType track = TrackType.Both)
    {
        if (!instance) return;
        // Both fades every player in the array; otherwise the enum value is the player index.
        if (track == TrackType.Both)
        {
            foreach (TrackPlayer player in instance.trackPlayers)
                player.FadeOut(time, interrupt);
        }
        else
        {
            instance.trackPlayers[(int)track].FadeOut(time, interrupt);
        }

    }

    public static void FadeTo(TrackType track, AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        // Does nothing for Both or without an instance. It runs FadeOutTo, so time is split evenly
        // between fading out and fading in.
        if (!instance || track == TrackType.Both) return;
        instance.trackPlayers[(int)track].FadeOutTo(clip, time, volume, startTime, interrupt);
    }

    public static void CrossFade(TrackType track, AudioClip clip, float time = 1, float volume = 1, float startTime = 0, bool interrupt = false)
    {
        if (!instance || track == TrackType.Both) return;
        instance.trackPlayers[(int)track].CrossFade(clip, time, volume, startTime, interrupt);
    }

    public static void OverlaySound(TrackType track, AudioClip clip, float time, float dampen = 0.25f, bool interrupt = false)
    {
        if (!instance || track == TrackType.Both) return;
        // Overlay volume is fixed at 1.
        instance.trackPlayers[(int)track].OverlaySound(clip, time, 1, dampen, interrupt);
    }
    public static void Resume(TrackType track, float time, bool interrupt = false)
    {
        if (!instance) return;
        if (track == TrackType.Both)
        {
            foreach (TrackPlayer player in instance.trackPlayers)
                player.Resume(time, interrupt);
        }
        else
        {
            instance.trackPlayers[(int)track].Resume(time, interrupt);
        }
    }

    public static void SetMusicTracks(List<TrackTOD> tracks, List<TrackTOD> night = null)
    {
        if (!instance) return;
        // Night defaults to null, which makes DetermineTrackToUse fall back to the day list at
        // night. The indices are not reset.
        instance.musicPlayer.daytracks = tracks;
        instance.musicPlayer.nightTracks = night;
    }

    public static AudioClip Seek(string trackName, TrackType track)
    {
        if (!instance) return null;
        // Searches day and then night tracks by name; returns null when no track matches.
        return instance.musicPlayer.SeekClip(trackName);
    }
    public static bool TrackIsPlaying(AudioClip clip, TrackType track)
    {
        if (!instance) return false;
        return instance.music.PrimarySource.source.clip == clip;
    }

    public static TrackTOD GetTrackTODFromClip(AudioClip clip)
    {
        if (!instance) return null;
        return GetMusicTrackFromClip(clip);
    }
    public static TrackTOD GetMusicTrackFromClip(AudioClip clip)
    {
        if (!instance) return null;
        return instance.musicPlayer.GetTrackTODFromClip(clip);
    }
    #endregion

    #region WIND
    public static void SetWindVolume(float volume, float fadeTime = 5)
    {
        if (!instance) return;
        instance.StopCoroutine(instance.wind.FadeVolume(volume, fadeTime));
        instance.StartCoroutine(instance.wind.FadeVolume(volume, fadeTime));
    }
    #endregion WIND
}
