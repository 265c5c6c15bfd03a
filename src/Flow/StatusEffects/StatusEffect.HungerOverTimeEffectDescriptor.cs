using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's hunger every step over time
    /// </summary>
    [Serializable]
    [InstanceType(typeof(HungerOverTimeEffect))]
    public class HungerOverTimeEffectDescriptor : TimedStepEffectDescriptor
    {
        /// <summary>
        /// Modifier of hunger in points per step
        /// </summary>
        public float HungerPointsPerStep {get => this.hungerPointsPerStep; set => this.hungerPointsPerStep = value; }

        /// <summary>
        /// Points added to hunger each step; the sign sets the direction.
        /// </summary>
        [SerializeField, Tooltip("The amount of hunger to add or subtract each step")]
        private float hungerPointsPerStep = 5f;


        /// <summary>
        /// Construct the hunger effect descriptor with defaults
        /// </summary>
        public HungerOverTimeEffectDescriptor()
        {
            // This default name can be overridden in the inspector.
            this.Name = "Hunger";
        }
    }
}
