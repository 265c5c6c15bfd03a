/*
 * Drives a zone's audio. Trigger colliders under the object mark the zone, and PlayTracks hands
 * ambience, music, a one-off jingle and combat tracks to this zone by updating static "current"
 * pointers that all zones share. Ambience cross-fades from the previous owner's player and follows
 * the hour event. Music runs through the shared static carryOverMusicPlayer, whose TrackEnded
 * event schedules the next song after a delay, and combat entry and exit unhook and re-hook that
 * handler. TrackActiveZones counts occupied volumes and falls back to the default zone at zero,
 * while save and load store and restore the ambience owner by object name.
 */
using Cinemachine;
using DG.Tweening;
using MackySoft.SerializeReferenceExtensions;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using ParadoxNotion;
using Stem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GarneZo.Audio
{
    public class AmbienceZone : MonoBehaviour
    {
        public bool isDefault = false;
        /// <summary>
        /// Shared by all zones. HandleDefaultZone sets it from Start when isDefault is ticked, and
        /// TrackActiveZones replays it when no volumes are occupied.
        /// </summary>
        public static AmbienceZone defaultZone;

        /// <summary>
        /// Zone whose ambience player is sounding now. SetAmbience cross-fades away from its player
        /// and moves the hour subscription off it.
        /// </summary>
        public static AmbienceZone currentAmbience;
        /// <summary>
        /// Clears the previous default's flag and pointer, then makes this zone the default only if
        /// its own isDefault flag is still true after that step.
        /// </summary>
        void SetDefaultZone()
        {
            if (defaultZone)
            {
                defaultZone.isDefault = false;
                defaultZone = null;
            }

            defaultZone = isDefault ? this : defaultZone;
        }

        #region AMBIENCE
        public static AmbienceZone currentMusic;
        public static AmbienceZone currentCombat;

        /// <summary>
        /// Previous ambience owner, kept so ChangeAmbienceTOD can fade its player out on later hour
        /// changes.
        /// </summary>
        public static AmbienceZone lastAmbience;
        /// <summary>
        /// One music player shared by every zone. Nothing in this class assigns it, so it must be
        /// set before SetJingle, SetMusic or a Music subscription runs.
        /// </summary>
        public static TrackPlayer carryOverMusicPlayer;

        public AudioSourceController windController;
        /// <summary>
        /// Set once a jingle starts, so each zone instance plays a jingle at most once.
        /// </summary>
        public bool jingleTriggered;
        /// <summary>
        /// True from SetJingle until the next OnTrackEnded. While it is true, SetMusic starts no
        /// song, and OnTrackEnded waits initialDelay instead of timeBetweenTracks.
        /// </summary>
        public bool playingJingle;
        public TrackSettings[] jingleTracks;

        public bool subbed;

        public TrackPlayer ambience;
        public TrackSettings dayAmbience;
        public TrackSettings nightAmbience;

        TrackSettings ambienceTrack
        {
            get
            {
                // Uses night ambience only at night, while nobody sleeps and a night clip is
                // assigned. Otherwise it uses dayAmbience, or null if that has no clip. For
                // example, at night with only a day clip set, dayAmbience is returned.
                return TimeData.IsDay() || Interactable_Bed.isSleeping == true || !nightAmbience.track
                    ? !dayAmbience.track
                        ? null
                        : dayAmbience
                    : nightAmbience;
            }
        }

        /// <summary>
        /// Proxy to the ambience player's controllers. It reads as null, and ignores writes, when
        /// no ambience player is assigned.
        /// </summary>
        public AudioSourceController[] ambienceControllers
        {
            get
            {
                if (!ambience)
                    return null;
                return ambience.controllers;
            }
            set
            {
                if (ambience)
                    ambience.controllers = value;
            }
        }
        #endregion

        #region MUSIC
        /// <summary>
        /// -1 means no track has been picked yet, so the first increment in GetNextTrack wraps to
        /// index 0.
        /// </summary>
        int curDayTrack = -1;
        int curNightTrack = -1;

        public int CurrentDayTrack
        {
            get { return curDayTrack; }
            // Mathf.Repeat wraps the index into 0..Count-1. With 3 tracks, setting 3 gives 0 and
            // setting -1 gives 2.
            set { curDayTrack = (int)Mathf.Repeat(value, dayTracks.Count); }
        }
        public int CurrentNightTrack
        {
            get { return curNightTrack; }
            set { curNightTrack = (int)Mathf.Repeat(value, nightTracks.Count); }
        }

        /// <summary>
        /// Seconds to wait before the first song on a fresh start, after combat ends, and after a
        /// jingle ends.
        /// </summary>
        public int initialDelay = 60;
        /// <summary>
        /// Seconds of silence after an ordinary song ends.
        /// </summary>
        public int timeBetweenTracks = 180;

        public List<TrackSettings> dayTracks;
        public List<TrackSettings> nightTracks;
        public bool hasMusicTracks
        {
            get { return dayTracks.Count > 0 || nightTracks.Count > 0; }
        }
        #endregion

        #region COMBAT
        public TrackPlayer combat;
        public TrackSettings battleTrack;
        public TrackSettings tensionTrack;
        /// <summary>
        /// True if either combat slot has a clip. SetCombat only takes combat ownership for zones
        /// where this holds.
        /// </summary>
        bool hasCombatTracks
        {
            get { return (bool)battleTrack.track || (bool)tensionTrack.track; }
        }
        public AudioSourceController[] combatControllers
        {
            get
            {
                if (!combat)
                    return null;
                return combat.controllers;
            }
            set
            {
                if (combat)
                    combat.controllers = value;
            }
        }
        #endregion

        /// <summary>
        /// Changed through TrackActiveZones and clamped to 0..triggerVolumes.Length, so extra
        /// decrements cannot push it below zero.
        /// </summary>
        int activeZones;
        public int ActiveZones
        {
            get
            {
                return activeZones;
            }
            set
            {
                activeZones = Mathf.Clamp(value, 0, triggerVolumes.Length);
            }
        }

        bool lockZoneCount = true;

        /// <summary>
        /// Pending delay before the next song. Another zone's SetMusic stops it when it takes over
        /// music.
        /// </summary>
        Coroutine waitRoutine;

        public LocationTitleZone title;

        public Collider[] triggerVolumes;

        void Awake()
        {
            // GetComponentsInChildren includes this object's own colliders. All of them start
            // disabled, so nothing triggers before the delayed re-enable.
            triggerVolumes = GetComponentsInChildren<Collider>();
            EnableColliders(false);

            // Each playlist is shuffled once per load. GetNextTrack then cycles through that fixed
            // order.
            if (dayTracks.Count > 0)
                dayTracks = ShufflePlayListList(dayTracks);

            if(nightTracks.Count > 0)
                nightTracks = ShufflePlayListList(nightTracks);

            if (ambience)
                ambience.forceLoop = true;

            if (combat)
                combat.forceLoop = true;

            // Removed again in OnDisable.
            EventHandler.SaveMiscLevelInfo += OnMiscSave;
            EventHandler.LoadMiscLevelInfo += OnMiscLoad;
        }
        void Start()
        {
            activeZones = 0;

            if (isDefault)
                HandleDefaultZone();

            // Half-second delay before the volumes turn on. Invoke finds the method by its name
            // string, so ColliderEnableDelay must keep that name.
            Invoke("ColliderEnableDelay", 0.5f);
        }

        void ColliderEnableDelay()
        {
            EnableColliders(true);
        }

        void HandleDefaultZone()
        {
            // Registers this zone as the default and at once claims ambience, music, jingle and
            // combat.
            defaultZone = this;
            PlayTracks();
        }
        void OnEnable()
        {
        }
        void OnDisable()
        {
            // Cancels any pending song delay and drops both event subscriptions, so a disabled
            // zone stops reacting to hour changes and track ends.
            StopAllCoroutines();
            Unsubscribe(ZoneSubscription.All);
            EventHandler.SaveMiscLevelInfo -= OnMiscSave;
            EventHandler.LoadMiscLevelInfo -= OnMiscLoad;
        }

        /// <summary>
        /// Flags can be combined. Ambience hooks the hour event for day/night swaps, and Music
        /// hooks the shared player's track-end event. Unsubscribe with the same flags undoes each.
        /// </summary>
        public void Subscribe(ZoneSubscription sub)
        {
            if (sub.HasFlag(ZoneSubscription.Ambience))
            {
                subbed = true;
                TOD_Time.OnHour += ChangeAmbienceTOD;
            }
            if (sub.HasFlag(ZoneSubscription.Music))
                carryOverMusicPlayer.TrackEnded += OnTrackEnded;
            
        }
        public void Unsubscribe(ZoneSubscription unsub)
        {
            if (unsub.HasFlag(ZoneSubscription.Ambience))
            {
                subbed = false;
                TOD_Time.OnHour -= ChangeAmbienceTOD;
            }
            if (unsub.HasFlag(ZoneSubscription.Music))
                carryOverMusicPlayer.TrackEnded -= OnTrackEnded;
        }

        void EnableColliders(bool state)
        {
            foreach (Collider c in triggerVolumes)
            {
                c.enabled = state;
            }
        }

        public void PlayTracks()
        {
            SetAmbience();
            SetMusic();
            SetJingle();
            SetCombat();
        }

        void SetJingle()
        {
            if (!jingleTriggered && jingleTracks.Length > 0)
            {
                jingleTriggered = true;
                // Picks a random jingle and plays it as an overlay on the shared music player.
                carryOverMusicPlayer.Play(jingleTracks[UnityEngine.Random.Range(0, jingleTracks.Length)], FadeType.Overlay, true);
                playingJingle = true;
            }
        }
        void SetAmbience()
        {
            if (!ambience)
                return;

            // True when there is no current ambience owner, or the owner is another zone.
            bool ambNotCurrentOrIsthis = (!(bool)currentAmbience || currentAmbience != this);

            
            if (ambNotCurrentOrIsthis && ambienceTrack != null)
            {

                if (currentAmbience)
                {
                    // The old owner stops following hour changes and its queue is interrupted
                    // before its player cross-fades into this zone's track.
                    currentAmbience.Unsubscribe(ZoneSubscription.Ambience);
                    currentAmbience.ambience.InterruptQueue();
                    ambience.CrossFadeBetween(currentAmbience.ambience, ambienceTrack, ambienceTrack.fadeTime);
                    // Remembered so hour changes in this zone can fade the old player out.
                    lastAmbience = currentAmbience;
                }
                else
                {
                    // No previous owner, so the track starts directly without a fade.
                    ambience.InterruptQueue();
                    ambience.Play(ambienceTrack, FadeType.None, true);
                }
                
                currentAmbience = this;
                Subscribe(ZoneSubscription.Ambience);
            }
        }
        void SetMusic()
        {
            // Runs only when this zone has music and is not already the music owner.
            if (((bool)currentMusic && currentMusic != this || !currentMusic) && hasMusicTracks)
            {
                if ((bool)currentMusic)
                {
                    // Switching from another zone: unhook its handler and cancel its pending
                    // delay, then, outside an encounter, fade straight into this zone's next
                    // track.
                    currentMusic.Unsubscribe(ZoneSubscription.Music);

                    if (currentMusic.waitRoutine != null)
                    {
                        currentMusic.StopCoroutine(currentMusic.waitRoutine);
                    }
                    if (EnemyManager.instance.encounterState == EncounterState.OutOfEncounter)
                    {
                        carryOverMusicPlayer.Play(GetNextTrack(), FadeType.FadeInTo, true);
                    }
                }
                else if (CarryOverTrackPlayer.carryOverSettings != null)
                {
                    // No previous owner but a carried-over track is set, so it resumes unless an
                    // encounter is running.
                    if (EnemyManager.instance.encounterState == EncounterState.OutOfEncounter)
                    {
                        carryOverMusicPlayer.Play(CarryOverTrackPlayer.carryOverSettings, FadeType.None, true);
                    }
                }
                else
                {
                    // Fresh start. PlayTracks calls SetJingle after this, so playingJingle here
                    // only reflects a jingle from an earlier call. With nothing playing and no
                    // encounter, the first song waits initialDelay seconds, or plays at once if
                    // that is zero or less.
                    if (!playingJingle && !carryOverMusicPlayer.PrimarySource.source.isPlaying)
                    {
                        if (EnemyManager.instance.encounterState == EncounterState.OutOfEncounter)
                        {
                            if (initialDelay > 0)
                                waitRoutine = StartCoroutine(WaitBeforePlaying(initialDelay));
                            else
                            {
                                PlayNextSong();
                            }
                        }
                        
                    }
                }
                    
                // Ownership passes even during an encounter, so EndCombat later restarts this
                // zone's music.
                currentMusic = this;

                Subscribe(ZoneSubscription.Music);
            }
            else if(CarryOverTrackPlayer.carryOverSettings != null)
            {
                // A zone without music tracks still becomes the owner while a carried-over track
                // is set.
                currentMusic = this;
            }
        }
        void SetCombat()
        {
            // Takes combat ownership when this zone has combat tracks and is not the owner yet.
            // The previous owner's combat player fades out over 5 seconds.
            if (((bool)currentCombat && currentCombat != this || !currentCombat) && hasCombatTracks)
            {
                if ((bool)currentCombat)
                {
                    currentCombat.combat.FadeOut(5f, true, false);
                }

                currentCombat = this;
            }
        }

        /// <summary>
        /// Hour handler. It is ignored while sleeping and in zones that are not the ambience owner,
        /// and it restarts ambience with a fade only when the day/night choice names a clip other
        /// than the one playing.
        /// </summary>
        public void ChangeAmbienceTOD()
        {
            if (Interactable_Bed.isSleeping) return;
            if (currentAmbience == this)
            {
                if (ambience && ambienceTrack != null && ambienceTrack.track != ambience.PrimarySource.track)
                {
                    ambience.Play(ambienceTrack, FadeType.FadeInTo);
                }

                // Every hour change also fades the previous owner's ambience player out over one
                // second.
                if (lastAmbience)
                    lastAmbience.ambience.FadeOut(1f, true, false);
            }
        }

        /// <summary>
        /// Adds change to the clamped count, and the default zone reclaims audio when the count
        /// reaches 0. For example, +1, +1 and -1 leave 1, and a final -1 gives 0 and triggers the
        /// default.
        /// </summary>
        public void TrackActiveZones(int change)
        {
            ActiveZones += change;

            if (defaultZone && ActiveZones == 0)
            {
                defaultZone.PlayTracks();
            }
        }

        /// <summary>
        /// Callers store the returned coroutine in waitRoutine so another zone can cancel it.
        /// </summary>
        IEnumerator WaitBeforePlaying(int t)
        {
            yield return new WaitForSeconds(t);

            PlayNextSong();
        }

        public void PlayNextSong()
        {
            // Does nothing without a shared player or tracks. A null from GetNextTrack also stops
            // here.
            if(!carryOverMusicPlayer || (dayTracks.Count == 0 && nightTracks.Count == 0))
                return;

            TrackSettings ts = GetNextTrack();
            if (ts == null)
                return;

            carryOverMusicPlayer.Play(ts, FadeType.None);
        }

        /// <summary>
        /// At night it advances through night tracks if any exist; otherwise it uses day tracks,
        /// and it returns null if that list is empty. With 2 day tracks, the index runs -1, 0, 1,
        /// 0.
        /// </summary>
        public TrackSettings GetNextTrack()
        {
            TrackSettings trk = null;
            if (!TimeData.IsDay() && nightTracks.Count > 0)
            {
                CurrentNightTrack++;
                trk = nightTracks[CurrentNightTrack];
            }
            else if (dayTracks.Count > 0)
            {
                CurrentDayTrack++;
                trk = dayTracks[CurrentDayTrack];
            }

            return trk;
        }

        public void EnterCombat(TrackSettings overrideSettings = null)
        {
            // Starts the override track, or the battle track, without a fade. The shared music
            // then fades out over battleTrack.fadeTime, and the owner's track-end handler is
            // unhooked so no new song is scheduled.
            TrackSettings settings = overrideSettings != null ? overrideSettings : battleTrack;

            combat.Play(settings, FadeType.None);
            if (currentMusic)
            {
                carryOverMusicPlayer.StopAllCoroutines();
                carryOverMusicPlayer.FadeOut(battleTrack.fadeTime, true, true);
                currentMusic.Unsubscribe(ZoneSubscription.Music);
            }
        }
        public void EnterTension()
        {
            // Same as EnterCombat but cross-fades into the tension track. The music fade still
            // uses battleTrack.fadeTime.
            combat.Play(tensionTrack, FadeType.Cross);
            if (currentMusic)
            {
                carryOverMusicPlayer.StopAllCoroutines();
                carryOverMusicPlayer.FadeOut(battleTrack.fadeTime, true, false);
                currentMusic.Unsubscribe(ZoneSubscription.Music);
            }
        }
        public void EndCombat()
        {
            // Fades combat out over 5 seconds, then re-hooks the music owner and schedules its
            // next song after that zone's initialDelay.
            combat.FadeOut(5f, false, false);

            if (currentMusic)
            {
                currentMusic.Subscribe(ZoneSubscription.Music);
                currentMusic.waitRoutine = currentMusic.StartCoroutine(currentMusic.WaitBeforePlaying(currentMusic.initialDelay));
            }
        }

        List<TrackSettings> ShufflePlayListList(List<TrackSettings> playList)
        {
            var r = new System.Random();
            // OrderBy with random keys builds a new list and leaves the input as it was.
            playList = playList.OrderBy(x => r.Next()).ToList();
            return playList;
        }

        public void OnTrackEnded()
        {
            // Runs on the shared player's TrackEnded. Outside an encounter, the next song waits
            // initialDelay after a jingle and timeBetweenTracks after a song, and both flags reset
            // either way.
            if(EnemyManager.instance.encounterState == EncounterState.OutOfEncounter)
                waitRoutine = StartCoroutine(WaitBeforePlaying(playingJingle ? initialDelay : timeBetweenTracks));
            playingJingle = false;
            CarryOverTrackPlayer.carryOverSettings = null;
        }

        public void SetWindVolume(float volume, float fadeTime = 5f)
        {
            StopCoroutine(windController.FadeVolume(volume, fadeTime));
            StartCoroutine(windController.FadeVolume(volume, fadeTime));
        }

        void OnMiscSave()
        {
            // Only the current ambience owner writes its object name into the save. Load matches
            // on that name, so zones need unique object names.
            if (currentAmbience && currentAmbience == this)
            {
                SaveManager.activeSave.ambienceTrack = name;
            }
        }

        void OnMiscLoad()
        {
            // The zone whose name was saved reclaims all audio and shows its title, so title must
            // be assigned.
            if (SaveManager.activeSave.ambienceTrack == name)
            {
                PlayTracks();
                title.ShowTitle();
            }
        }
    }

    /// <summary>
    /// Holds a track that a zone resumes when it takes music with no previous owner. OnTrackEnded
    /// clears it.
    /// </summary>
    public static class CarryOverTrackPlayer
    {
        public static TrackSettings carryOverSettings;

        public static void CarryOverMusic()
        {
        }
    }

}
