/*
 * Loops a shuffled list of clips through one TrackPlayer and exposes the last awakened instance as
 * Current. Start waits a fixed fade-in time, plus the level jingle's length on full or new-game
 * loads. PlayTracks then fades in the current clip, waits for its length, advances the index and
 * starts itself again after TimeBetweenTracks. PlayClip interrupts the list for a looping or
 * one-shot clip, and a one-shot resumes the list afterwards. SceneLoadOut clears Current, fades
 * out and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine;
using Stem;

namespace GarneZo.Audio
{
    public class MusicPlayer : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared by SceneLoadOut.
        /// </summary>
        public static MusicPlayer Current { get; private set; }

        [SoundID]
        [SerializeField] Stem.ID levelJingle;

        [SerializeField] List<AudioClip> _tracks = new List<AudioClip>();
        [SerializeField] int _currentTrackIndex;

        [SerializeField] TrackPlayer _player;

        public const float FADE_IN_TIME = 10f;
        /// <summary>
        /// Gap between list tracks, shared by all instances. Nothing here assigns it, so it stays 0
        /// unless set elsewhere.
        /// </summary>
        public static float TimeBetweenTracks;
        public const float FADE_OUT_TIME = 3f;

        public int CurrentTrackIndex
        {
            get
            {
                return _currentTrackIndex;
            }
            private set
            {
                // Wraps into 0..Count-1, so with 4 tracks, incrementing index 3 gives 0.
                _currentTrackIndex = (int)Mathf.Repeat(value, Tracks.Count);
            }
        }
        public List<AudioClip> Tracks
        {
            get
            {
                return _tracks;
            }
            private set
            {
                _tracks = value;
            }
        }

        public TrackPlayer Player
        {
            get
            {
                return _player;
            }
            set
            {
                _player = value;
            }
        }
        AudioClip CurrentTrack
        {
            get
            {
                // Null when the list is empty.
                if (Tracks == null || !Tracks.Any())
                {
                    return null;
                }

                return Tracks[CurrentTrackIndex];
            }
        }

        void Awake()
        {
            Current = this;

            Tracks = ShuffleTracks(Tracks);

            if (!Player)
            {
                Player = GetComponent<TrackPlayer>();
            }
        }

        void Start()
        {
            float delay = 0f;
            // The jingle and its extra wait only apply on full or new-game loads, and the wait
            // stays 0 without a jingle ID. A 4-second jingle gives a 14-second total wait.
            if (SaveManager.loadMask == SaveLoadMask.All || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
            {
                Stem.SoundManager.Play(levelJingle);

                delay = levelJingle != Stem.ID.None
                    ? Stem.SoundManager.GetSound(levelJingle).GetAudioClip().length
                    : 0;
            }
            StartCoroutine(PlayTracks(FADE_IN_TIME + delay));
        }
        void OnDisable()
        {
            StopAllCoroutines();
        }

        static List<AudioClip> ShuffleTracks(List<AudioClip> trackList)
        {
            var rnd = new System.Random();
            trackList = trackList.OrderBy(track => rnd.Next()).ToList();

            return trackList;
        }

        /// <summary>
        /// One cycle: wait, fade the clip in, wait for its length, advance the index, fade out over
        /// 1 second, pause 2 seconds. The next cycle then starts as a new coroutine with
        /// TimeBetweenTracks as its delay.
        /// </summary>
        IEnumerator PlayTracks(float delay)
        {
            yield return new WaitForSeconds(delay);

            Player.FadeIn(CurrentTrack);
            yield return new WaitForSeconds(CurrentTrack.length);

            CurrentTrackIndex++;
            Player.FadeOut(1f, false, false);
            yield return new WaitForSeconds(2f);

            StartCoroutine(PlayTracks(TimeBetweenTracks));
        }
        public void Stop(float t = 0)
        {
            // Cancels the list cycle before fading the player out over t seconds.
            StopAllCoroutines();
            Player.FadeOut(t, true, false);
        }

        public void SceneLoadOut()
        {
            Current = null;
            Stop(FADE_OUT_TIME);
            StartCoroutine(FadeOutAndDelete());
        }
        IEnumerator FadeOutAndDelete()
        {
            // Waits FADE_OUT_TIME so the fade finishes before the object is destroyed.
            yield return new WaitForSeconds(FADE_OUT_TIME);
            Destroy(gameObject);
        }

        void PlayClip(AudioClip clip, bool loop = false)
        {
            // Cancels the list cycle. A one-shot clip schedules the list to resume after its
            // length plus TimeBetweenTracks, while a looped clip holds until ResumeTrackList is
            // called.
            StopAllCoroutines();
            Player.FadeInTo(clip);
            Player.forceLoop = loop;
            if (!loop)
                ResumeTrackList(clip.length + TimeBetweenTracks);
        }
        public void ResumeTrackList(float delay = 0)
        {
            // Clears the forceLoop flag that PlayClip may have set before the list cycle restarts.
            Player.forceLoop = false;
            StartCoroutine(PlayTracks(delay));
        }

        public void PlayTrackOnLoop(AudioClip clip)
        {
            PlayClip(clip,true);
        }

        public void PlayTrackOneShot(AudioClip clip)
        {
            PlayClip(clip, false);
        }
    }

    /// <summary>
    /// Serialized per-track data. Zones read track and fadeTime and pass the whole object to
    /// TrackPlayer.Play.
    /// </summary>
    [Serializable]
    public class TrackSettings
    {
        public bool interrupt;
        public float startRange;
        public FadeType fadeType;
        public AudioClip track;
        [Range(0, 1f)]
        public float volume = 1f;
        public int fadeTime = 1;
        public LoopSetting loop;

        [Range(0, 1f)]
        public float dampen = 0.25f;
    }
}
