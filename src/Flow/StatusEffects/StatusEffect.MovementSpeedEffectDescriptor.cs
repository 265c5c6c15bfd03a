using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies (increases or decreases) the player's movement speed
    /// </summary>
    [Serializable]
    [InstanceType(typeof(MovementSpeedEffect))]
    public class MovementSpeedEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Modifier of movement speed in percent
        /// </summary>
        public int Modifier { get => this.modifier; set => this.modifier = value; }

        /// <summary>
        /// A whole percent of the base speed; a negative value slows the player.
        /// </summary>
        [SerializeField, Tooltip("The movement speed boost/drop in terms of percent of the base speed")]
        private int modifier = 10;


        /// <summary>
        /// Construct the movement speed effect descriptor with defaults
        /// </summary>
        public MovementSpeedEffectDescriptor() => this.Name = "Move Speed";
    }
}
