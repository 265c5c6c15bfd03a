using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that that modifies (increases or decreases) the player's damage
    /// </summary>
    [Serializable]
    [InstanceType(typeof(DamageEffect))]
    public class DamageEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Modifier of damage in percent
        /// </summary>
        public int Modifier { get => this.modifier; set => this.modifier = value; }

        /// <summary>
        /// A whole percent of the base damage; for example, -25 lowers it by a quarter.
        /// </summary>
        [SerializeField, Tooltip("The damage boost/drop in terms of percent of the base damage")]
        private int modifier = 10;


        /// <summary>
        /// Construct the damage effect descriptor with defaults
        /// </summary>
        public DamageEffectDescriptor()
        {
            // This default name can be overridden in the inspector.
            this.Name = "Damage";
        }
    }
}
