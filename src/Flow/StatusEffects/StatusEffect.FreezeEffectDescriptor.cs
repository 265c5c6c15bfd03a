using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that freezes the player's joystick input
    /// </summary>
    [Serializable]
    [InstanceType(typeof(FreezeEffect))]
    public class FreezeEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Construct the freeze effect descriptor with defaults
        /// </summary>
        public FreezeEffectDescriptor()
        {
            // This is a default that the inspector value can replace.
            this.Name = "Freeze";
            // A freeze is ended on death by default, so a player who dies frozen is not left
            // frozen.
            this.DestroyOnDeath = true;
        }
    }
}
