/*
 * Drives the ambient sound and optional music of a trigger region, fading between a day clip and a
 * night clip as the hour and the zone's presence count change. Awake subscribes to save, load and
 * hourly time events. Start turns the body and child colliders into fixed triggers, registers the
 * zone with LevelSettings and starts both track players. ChangeActiveZoneCount is the entry for
 * presence changes: enter-type zones hand off one static current zone, while other zones count
 * overlapping colliders. The current enter zone's name goes into the save and is matched on load
 * to restore it.
 */
using UnityEngine;

public class AmbientZone : MonoBehaviour
{
    #region Fields

    public LocationTitleZone title;
    /// <summary>
    /// Shared by every AmbientZone: the enter-type zone whose ambience currently plays.
    /// HandleEnterZone replaces it, and OnMiscSave stores its name.
    /// </summary>
    public static AmbientZone currentEnterZone;
    public AmbientZoneType zoneType;

    [Range(0, 1)]
    public float volume = 1;
    public float ambfadeTime = 2f;

    [Range(0, 1)]
    public float nightVolume;
    private bool lastDayCheck;

    [Range(0, 1)]
    public float musicVol = 1;
    public float musicfadeTime = 20;
    public float musicStartRange = .5f;

    public AudioClip encounterMusic;
    public AudioClip tensionMusic;

    /// <summary>
    /// Used by non-enter zones as a count of overlapping colliders, which HandleWhileInZone keeps
    /// between 0 and colliders.Length. ChangeTimeAmbience treats any value above zero as active,
    /// and HandleEnterZone never changes it.
    /// </summary>
    public int activeZones;
    public TrackPlayer trackPlayer;
    public TrackPlayer musicPlayer;

    /// <summary>
    /// Replaced in Start by every collider on this object and its children; its length is the
    /// ceiling for activeZones.
    /// </summary>
    public Collider[] colliders = new Collider[0];
    private Rigidbody RB;
    #endregion

    #region Subscription and Awake
    private void Awake()
    {
        Subscribe();

        if (GetComponent<LocationTitleZone>())
        {
            title = GetComponent<LocationTitleZone>();
        }
    }
    private void Start()
    {
        GetComponents();

        LevelSettings.instance.ambientZones.Add(this);

        trackPlayer.PrimarySource.StartTrackWithinRange(0.75f, false);
        trackPlayer.SecondarySource.StartTrackWithinRange(0.75f, false);

        if (musicPlayer)
        {
            musicPlayer.PrimarySource.StartTrackWithinRange(musicStartRange, false);
            musicPlayer.SecondarySource.StartTrackWithinRange(musicStartRange, false);
        }
    }
    private void GetComponents()
    {
        if (GetComponent<Rigidbody>())
        {
            RB = GetComponent<Rigidbody>();

            // With gravity off and position and rotation frozen, the body cannot be moved by
            // physics while its colliders act as triggers.
            RB.useGravity = false;
            RB.constraints = RigidbodyConstraints.FreezeAll;
        }

        colliders = GetComponentsInChildren<Collider>();
        foreach (Collider coll in colliders)
        {
            coll.isTrigger = true;
        }

        // Falls back to a TrackPlayer on this object when none is assigned. Start uses it right
        // after this call.
        if (!trackPlayer)
        {
            trackPlayer = GetComponent<TrackPlayer>();
        }
    }
    private void OnDestroy()
    {
        Unsubscribe();
    }
    private void Subscribe()
    {
        EventHandler.SaveMiscLevelInfo += OnMiscSave;
        EventHandler.LoadMiscLevelInfo += OnMiscLoad;
        TOD_Time.OnHour += ChangeTimeAmbience;
    }
    private void Unsubscribe()
    {
        EventHandler.SaveMiscLevelInfo -= OnMiscSave;
        EventHandler.LoadMiscLevelInfo -= OnMiscLoad;
        TOD_Time.OnHour -= ChangeTimeAmbience;
    }
    #endregion

    #region Ambience Handling
    /// <summary>
    /// Runs on each TOD_Time.OnHour so the day or night clip is reselected. A zone with no active
    /// count hands the hour change to the level's default zone instead.
    /// </summary>
    public void ChangeTimeAmbience()
    {
        if (activeZones > 0)
        {
            PlayAmbience();
        }
        else
        {
            if (LevelSettings.instance.defaultZone)
            {
                LevelSettings.instance.defaultZone.PlayAmbience();
            }
        }
    }
    public void ChangeActiveZoneCount(int increment)
    {
        // Enter zones react only to positive increments, so leaving their colliders does nothing;
        // they stay current until another enter zone takes over.
        if (zoneType == AmbientZoneType.EnterZone)
        {
            if (increment > 0)
            {
                HandleEnterZone();
            }
        }
        else
        {
            HandleWhileInZone(increment);
        }
    }

    private void HandleWhileInZone(int increment)
    {
        // Clamping keeps the count consistent with the number of colliders. With 2 colliders, 2 +
        // 1 stays 2, and 0 - 1 stays 0.
        activeZones = Mathf.Clamp(activeZones + increment, 0, colliders.Length);

        if (activeZones > 0)
        {
            PlayAmbience();
            PlayMusic();

        }
        else
        {
            StopAll();
        }

        // Only zones with an ambience clip notify LevelSettings, so a music-only zone leaves the
        // default ambience alone.
        if (trackPlayer.HasTrackToPlay)
        {
            LevelSettings.instance.HandleDefaultAmbience();
        }
    }
    private void HandleEnterZone()
    {
        // Re-entering the current zone is ignored, so its fades are not restarted.
        if (currentEnterZone == this)
        {
            return;
        }
        else
        {
            // Only a zone with an ambience clip becomes current and fades out the previous one. A
            // zone without one still runs the calls below, and its music can start.
            if (trackPlayer.HasTrackToPlay)
            {
                if (currentEnterZone && currentEnterZone != this)
                {
                    currentEnterZone.StopAll();
                }

                currentEnterZone = this;
                LevelSettings.instance.HandleDefaultAmbience();
            }

            PlayAmbience();
            PlayMusic();
        }
    }
    public void PlayAmbience()
    {
        if (!trackPlayer.HasTrackToPlay)
            return;

        // By day the primary source is preferred and by night the secondary. GetSource falls back
        // to whichever source has a clip, so mainSource and otherSource can be the same source.
        AudioSourceController mainSource = GetSource(TimeData.IsDay(), trackPlayer);
        AudioSourceController otherSource = GetSource(!TimeData.IsDay(), trackPlayer);

        // A nightVolume of 0 means the day volume is used at night as well: volume 1 with
        // nightVolume 0 gives 1, and nightVolume 0.3 gives 0.3.
        float targetVol = TimeData.IsDay() ? volume : (nightVolume > 0 ? nightVolume : volume);

        // Stopping earlier fades first keeps an unfinished fade from fighting the new ones on the
        // same sources.
        trackPlayer.StopAllCoroutines();

        //TURN ON TRACK
        if (mainSource != null)
        {
            trackPlayer.StartCoroutine(mainSource.FadeVolume(targetVol, ambfadeTime));
        }
        //TURN OFF OTHER TRACK
        if (otherSource != null && otherSource.source.clip != mainSource.source.clip)
        {
            // Reached only when the two sources hold different clips. When both lookups return the
            // same source, that source keeps playing instead of being faded out.
            trackPlayer.StartCoroutine(otherSource.FadeVolume(0, ambfadeTime));
        }
    }
    public void PlayMusic()
    {
        if (!musicPlayer || !musicPlayer.HasTrackToPlay)
            return;

        // Only the primary music source is faded in, to musicVol over musicfadeTime.
        musicPlayer.StopAllCoroutines();

        //TURN ON TRACK
        musicPlayer.StartCoroutine(musicPlayer.PrimarySource.FadeVolume(musicVol, musicfadeTime));
    }

    /// <summary>
    /// Returns the preferred source if it has a clip, otherwise the other source if that one has a
    /// clip, otherwise null.
    /// </summary>
    private AudioSourceController GetSource(bool getMainFirst, TrackPlayer t)
    {
        AudioSourceController sFirst = getMainFirst ? t.PrimarySource : t.SecondarySource;
        AudioSourceController sLast = getMainFirst ? t.SecondarySource : t.PrimarySource;

        if (sFirst.source.clip)
        {
            return sFirst;
        }
        else
        if (sLast.source.clip)
        {
            return sLast;
        }
        return null;
    }
    /// <summary>
    /// Uses the opposite order to GetSource's day case: secondary first, then primary, then null.
    /// </summary>
    private AudioSourceController GetBackupSource()
    {
        if (trackPlayer.SecondarySource.source.clip)
        {
            return trackPlayer.SecondarySource;
        }
        else
        if (trackPlayer.PrimarySource.source.clip)
        {
            return trackPlayer.PrimarySource;
        }
        else
        {
            return null;
        }
    }

    public void StopAll()
    {
        StopAmbience();
        StopMusic();

    }
    public void StopAmbience()
    {
        // Cancels any running fades before fading both ambience sources to zero over ambfadeTime.
        trackPlayer.StopAllCoroutines();

        trackPlayer.StartCoroutine(trackPlayer.PrimarySource.FadeVolume(0, ambfadeTime));
        trackPlayer.StartCoroutine(trackPlayer.SecondarySource.FadeVolume(0, ambfadeTime));
    }
    public void StopMusic()
    {
        if (!musicPlayer)
            return;

        musicPlayer.StopAllCoroutines();

        musicPlayer.StartCoroutine(musicPlayer.PrimarySource.FadeVolume(0, musicfadeTime));
        musicPlayer.StartCoroutine(musicPlayer.SecondarySource.FadeVolume(0, musicfadeTime));
    }
    public override string ToString()
    {
        string d = (trackPlayer.PrimarySource.source.clip) ? trackPlayer.PrimarySource.source.clip.name : "N/A";
        string n = (trackPlayer.SecondarySource.source.clip) ? trackPlayer.SecondarySource.source.clip.name : "N/A";

        // Lists the primary clip as D and the secondary as N, with "N/A" for a missing clip and
        // volume to one decimal, such as "Zone:Cave[D:Drip | N:N/A] Vol: 1.0".
        return string.Format("Zone:{0}[D:{1} | N:{2}] Vol: {3}", name, d, n, volume.ToString("F1"));
    }
    #endregion

    #region Save Handling

    private void OnMiscSave()
    {
        if (zoneType == AmbientZoneType.EnterZone)
        {
            // Saves the GameObject name, so only the zone that is current writes to ambienceTrack.
            if (currentEnterZone == this)
                SaveManager.activeSave.ambienceTrack = name;
        }
    }
    private void OnMiscLoad()
    {
        // Matching is by GameObject name, so every enter zone that shares the saved name reacts.
        if (SaveManager.activeSave.ambienceTrack == name && zoneType == AmbientZoneType.EnterZone)
        {
            HandleEnterZone();

            if (title)
            {
                title.ShowTitle();
            }
        }
    }
    #endregion
}
