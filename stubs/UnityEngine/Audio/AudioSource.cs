// Stand-in for the Unity engine (UnityEngine): audio sources, clips and the listener keep values and play nothing.
namespace UnityEngine
{
    /// <summary>An audio asset: its length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>The listener; volume is kept.</summary>
    public class AudioListener : Component
    {
        public static float volume { get; set; } = 1f;

        static AudioListener()
        {
            Engine.RegisterReset(() => volume = 1f);
        }
    }

    /// <summary>
    /// Audio source: values kept, nothing heard. After Play it reports isPlaying, its time running on the unscaled
    /// clock, until Stop or, for a clip that does not loop, until the clip's length has passed.
    /// </summary>
    public class AudioSource : Component
    {
        private bool playing;
        private float startClock;
        private float startOffset;

        public bool enabled { get; set; } = true;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        private float Elapsed => startOffset + (Time.unscaledTime - startClock);

        public bool isPlaying
        {
            get
            {
                if (playing && (clip == null || (!loop && Elapsed >= clip.length)))
                {
                    playing = false;
                    startOffset = 0f;
                }
                return playing;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying)
                {
                    return startOffset;
                }
                return loop && clip.length > 0f ? Elapsed % clip.length : Elapsed;
            }
            set
            {
                startOffset = value;
                startClock = Time.unscaledTime;
            }
        }

        public void Play()
        {
            playing = true;
            startOffset = 0f;
            startClock = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            startOffset = 0f;
        }

        /// <summary>Nothing pauses a source here, so there is nothing to resume.</summary>
        public void UnPause()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }
}
