// Stand-in for Stem (audio): SoundManager, which plays nothing here, keeps what it was asked to play and looks sounds up in the banks.
using System.Collections.Generic;
using UnityEngine;

namespace Stem
{
    /// <summary>Plays sounds by ID (silently here, keeping each ID in Played) and finds a sound's data in the banks.</summary>
    public static class SoundManager
    {
        private static readonly List<SoundBank> banks = new List<SoundBank>();

        /// <summary>Stand-in: the IDs Play was asked for, in order (cleared by Engine.Reset).</summary>
        public static readonly List<ID> Played = new List<ID>();

        static SoundManager()
        {
            Engine.RegisterReset(() =>
            {
                banks.Clear();
                Played.Clear();
                PrimaryBank = null;
            });
        }

        public static SoundBank PrimaryBank { get; set; }

        public static void Play(ID id, float? volume = null, float? pitch = null, float? delay = null, float? panStereo = null)
        {
            Played.Add(id);
        }

        public static void Play3D(ID id, Vector3 position)
        {
        }

        public static Sound GetSound(ID id)
        {
            if (id == ID.None)
            {
                return null;
            }
            if (PrimaryBank != null)
            {
                Sound primary = PrimaryBank.Sounds.Find(s => s.ID == id);
                if (primary != null)
                {
                    return primary;
                }
            }
            foreach (SoundBank bank in banks)
            {
                Sound sound = bank.Sounds.Find(s => s.ID == id);
                if (sound != null)
                {
                    return sound;
                }
            }
            return null;
        }

        internal static void Register(SoundBank bank)
        {
            banks.Add(bank);
        }
    }
}
