using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that that modifies (increases or decreases) the player's critical hit multiplier
    /// </summary>
    [Serializable]
    [InstanceType(typeof(CriticalHitMultiplierEffect))]
    public class CriticalHitMultiplierEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Modifier of critical hit in percent
        /// </summary>
        public int Modifier { get => this.modifier; set => this.modifier = value; }

        /// <summary>
        /// A whole percent of the base critical multiplier; a negative value lowers it.
        /// </summary>
        [SerializeField, Tooltip("The critical hit boost/drop in terms of percent of the base critical hit")]
        private int modifier = 10;


        /// <summary>
        /// Construct the critical hit multiplier effect descriptor with defaults
        /// </summary>
        public CriticalHitMultiplierEffectDescriptor()
        {
            // This default name can be overridden in the inspector, because the serialized name
            // field sits on the base descriptor.
            this.Name = "Critical Hit";
        }
    }
}
