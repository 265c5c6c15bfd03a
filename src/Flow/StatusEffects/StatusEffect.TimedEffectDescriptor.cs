using Stem;
using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Base descriptor for any effect that runs for a limited time
    /// </summary>
    [Serializable]
    public class TimedEffectDescriptor : IEffectDescriptor
    {
        /// <summary>
        /// Duration of status effect in seconds
        /// </summary>
        public float Duration { get => this.duration; set => this.duration = value; }

        /// <summary>
        /// Zero means infinite, and then StatusEffect gives the whole status infinite duration.
        /// </summary>
        [SerializeField, Tooltip("The duration of the effect in seconds. Zero means infinite")]
        private float duration;

        /// <summary>
        /// Status effect is cancelled if object dies
        /// </summary>
        public bool DestroyOnDeath { get => this.destroyOnDeath; set => this.destroyOnDeath = value; }

        /// <summary>
        /// Checked by StatusEffect.OnDeath, which ends and removes only effects with this flag set.
        /// </summary>
        [SerializeField, Tooltip("If true, the effect instance is destroyed on death of the target")] 
        private bool destroyOnDeath;

        public string Name { get => this.name; set => this.name = value; }

        /// <summary>
        /// TimedEffect.Name reads this, while debug text uses the class name instead.
        /// </summary>
        [SerializeField, Tooltip("The user-presentable name of the effect")]
        private string name;

        public Sprite Icon { get => this.icon; set => this.icon = value; }

        [SerializeField, Tooltip("The icon that visually represents the effect")]
        private Sprite icon;
    }
}
