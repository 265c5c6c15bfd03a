/*
 * Sets up each level's music playlists and ambient sound from Inspector data, and exposes the
 * active settings through a static instance. Awake registers the instance, takes the sibling
 * AmbientZone as the default zone and hooks the save event. OnEnable shuffles the day and night
 * playlists before handing them to TrackManager, and Start then decides whether the default
 * ambience plays. TrackTOD pairs a day clip with a night clip and picks between them by time of
 * day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(AmbientZone))]
public class LevelSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and Reset; currentAmbientZone reads it directly, so it is usable only after a
    /// LevelSettings has awoken or FindInstance has found one.
    /// </summary>
    public static LevelSettings instance;

    public bool autoPlay = true;
    public float initialTrackDelay = 180;
    public float timeBetweenTracks = 180;
    public float fadetime = 10.0f;
    public AudioClip levelJingle;
    public bool repeatMusic;
    public List<TrackTOD> dayTracks;
    public List<TrackTOD> nightTracks;

    public List<AmbientZone> ambientZones = new List<AmbientZone>();
    public AmbientZone defaultZone;

    /// <summary>
    /// Returns the zone the player last entered; when none is entered it falls back to the level
    /// default, which may itself be null.
    /// </summary>
    public static AmbientZone currentAmbientZone
    {
        get
        {
            if (!AmbientZone.currentEnterZone)
            {
                if (!instance.defaultZone) { return null; }
                return instance.defaultZone;
            }
            return AmbientZone.currentEnterZone;
        }
    }

    void Awake()
    {
        instance = this;
        if (GetComponent<AmbientZone>())
        {
            defaultZone = GetComponent<AmbientZone>();
        }
        EventHandler.SaveMiscLevelInfo += OnMiscSave;
    }

    void OnEnable()
    {
        // Each enable reshuffles both lists, so TrackManager gets a new random order every time.
        dayTracks = ShufflePlayListList(dayTracks);
        nightTracks = ShufflePlayListList(nightTracks);
        TrackManager.SetMusicTracks(dayTracks, nightTracks);
    }

    void Start()
    {
        HandleDefaultAmbience();
    }

    void OnDisable()
    {
        EventHandler.SaveMiscLevelInfo -= OnMiscSave;
    }

    /// <summary>
    /// Sorts by a fresh random key per element and returns a new list; the list passed in keeps its
    /// order.
    /// </summary>
    List<TrackTOD> ShufflePlayListList(List<TrackTOD> playList)
    {
        System.Random r = new System.Random();
        playList = playList.OrderBy(x => r.Next()).ToList();
        return playList;
    }

    /// <summary>
    /// Reports the entered zone and the default zone, then the other registered zones; the loop
    /// adds zones only while a default zone is set.
    /// </summary>
    void WriteToDebugger()
    {
        string s = "--- Ambience Zones ---";
        string newLine = "\n";
        s += newLine;

        string enterZoneName = (bool)AmbientZone.currentEnterZone ? AmbientZone.currentEnterZone.name : "N/A";
        s += $"CurEnterZone: {enterZoneName}";
        s += newLine;

        if (defaultZone)
        {
            s += $"Default Zone: {defaultZone}{newLine}";
        }

        foreach (AmbientZone a in ambientZones)
        {
            if (defaultZone && a != defaultZone)
            {
                s += a + newLine;
            }
        }
        CustomDebugger.WriteToDebugger(s);
    }

    /// <summary>
    /// The default ambience plays only when no entered zone has a track to play and no listed zone
    /// has activeZones above zero; otherwise it stops. Example: one zone with activeZones = 1 stops
    /// it.
    /// </summary>
    public void HandleDefaultAmbience()
    {
        if (!defaultZone) { return; }

        if (AmbientZone.currentEnterZone && AmbientZone.currentEnterZone.trackPlayer.HasTrackToPlay)
        {
            defaultZone.StopAmbience();
            return;
        }

        foreach (AmbientZone i in ambientZones)
        {
            if (i.activeZones > 0)
            {
                defaultZone.StopAmbience();
                return;
            }
        }
        defaultZone.PlayAmbience();
    }

    public void GetInstance()
    {
        FindInstance();
    }

    /// <summary>
    /// Returns the cached instance while its GameObject is active; otherwise searches the scene,
    /// caches any match and returns it, or null if none exists.
    /// </summary>
    public static LevelSettings FindInstance()
    {
        if (instance && instance.gameObject.activeSelf)
        {
            return instance;
        }
        else if (GameObject.FindObjectOfType<LevelSettings>())
        {
            instance = GameObject.FindObjectOfType<LevelSettings>();
            return instance;
        }
        return null;
    }

    /// <summary>
    /// Day tracks come first, then night tracks, each in its current shuffled order.
    /// </summary>
    public List<TrackTOD> GetCombinedMusicTrackLists()
    {
        List<TrackTOD> l = new List<TrackTOD>();
        l.AddRange(dayTracks);
        l.AddRange(nightTracks);
        return l;
    }

    public void StopAll()
    {
        foreach (AmbientZone a in ambientZones)
        {
            a.StopAll();
        }
    }

    void OnMiscSave()
    {
        // With no current track the saved name keeps its previous value, and the log prints that
        // value.
        if (TrackManager.MusicPlayer.GetCurrentTrack() != null)
        {
            SaveManager.activeSave.musicTrack = TrackManager.MusicPlayer.GetCurrentTrack().name;
        }

        Debug.LogFormat("Saved Music Track = {0}", SaveManager.activeSave.musicTrack);
    }

    void Reset() { instance = this; }
}

[Serializable]
public class TrackTOD
{
    public string name = "";
    public AudioClip track;
    public AudioClip night;
    [Range(0, 1)] public float volume = 1;

    /// <summary>
    /// If either clip is missing the other is returned whatever the time; only when both are set
    /// does TimeData.IsDay choose.
    /// </summary>
    public AudioClip GetClip()
    {
        if (!night)
        {
            return track;
        }

        if (!track)
        {
            return night;
        }

        if (!TimeData.IsDay())
        {
            return night;
        }
        else
        {
            return track;
        }
    }
}
