using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Descriptor for timed step effects, which have a step time and duration
    /// </summary>
    [Serializable]
    public class TimedStepEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// Increment time in seconds.
        /// </summary>
        public float Step { get => this.step; set => this.step = value; }

        /// <summary>
        /// Seconds between steps; zero makes a step fire on every Apply.
        /// </summary>
        [SerializeField, Tooltip("The duration of a single step in seconds")]
        private float step = 1f;
    }
}
