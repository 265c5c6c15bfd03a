using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that that modifies (increases or decreases) the player's passive defense
    /// </summary>
    [Serializable]
    [InstanceType(typeof(PassiveDefenseEffect))]
    public class PassiveDefenseEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Modifier of passive defense in percent
        /// </summary>
        public int Modifier { get => this.modifier; set => this.modifier = value; }

        /// <summary>
        /// A whole percent of the base passive defense.
        /// </summary>
        [SerializeField, Tooltip("The passive defense boost/drop in terms of percent of the base passive defense")]
        private int modifier = 10;


        /// <summary>
        /// Construct the passive defense effect descriptor with defaults
        /// </summary>
        public PassiveDefenseEffectDescriptor() => this.Name = "Passive Blocking";
    }
}
