// Stand-in for the Unity engine (UnityEngine.Audio): mixers keep their exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>Mixer: exposed parameters kept by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }

    /// <summary>A mixer group; its mixer is made on first use when none was given.</summary>
    public class AudioMixerGroup : Object
    {
        private AudioMixer mixer;

        public AudioMixer audioMixer
        {
            get { return mixer ?? (mixer = new AudioMixer()); }
            set { mixer = value; }
        }
    }
}
