// Stand-in for Stem (audio): SoundBank and Sound, the banks of named sounds.
using System.Collections.Generic;
using UnityEngine;

namespace Stem
{
    /// <summary>A named sound of a bank and its clip variations.</summary>
    public class Sound
    {
        public Sound(ID id)
        {
            ID = id;
        }

        public ID ID { get; }

        public List<AudioClip> Variations { get; } = new List<AudioClip>();

        public AudioClip GetAudioClip()
        {
            return Variations.Count > 0 ? Variations[0] : null;
        }
    }

    /// <summary>An asset holding sounds; every bank made is known to the SoundManager.</summary>
    public class SoundBank : ScriptableObject
    {
        public List<Sound> Sounds { get; } = new List<Sound>();

        public SoundBank()
        {
            SoundManager.Register(this);
        }

        public Sound AddSound(AudioClip clip)
        {
            Sound sound = new Sound(new ID(clip.name));
            sound.Variations.Add(clip);
            Sounds.Add(sound);
            return sound;
        }
    }
}
