using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's health every step over time
    /// </summary>
    [Serializable]
    [InstanceType(typeof(HealthOverTimeEffect))]
    public class HealthOverTimeEffectDescriptor : TimedStepEffectDescriptor
    {
        /// <summary>
        /// Modifier of health in points per step
        /// </summary>
        public float HealthPointsPerStep {get => this.healthPointsPerStep; set => this.healthPointsPerStep = value; }

        /// <summary>
        /// Points per step; a negative value drains health.
        /// </summary>
        [SerializeField, Tooltip("The amount of health to add or subtract each step")]
        private float healthPointsPerStep = 5f;


        /// <summary>
        /// Construct the health effect descriptor with defaults
        /// </summary>
        public HealthOverTimeEffectDescriptor()
        {
            // This default name can be overridden in the inspector.
            this.Name = "Health";
        }
    }
}
