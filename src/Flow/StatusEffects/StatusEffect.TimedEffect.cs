using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Base class of effects that have a duration
    /// </summary>
    public class TimedEffect : IEffect
    {
        /// <summary>
        /// Duration of effect in seconds
        /// </summary>
        public float Duration => this.descriptor.Duration;
        /// <summary>
        /// Public and set by Apply; the status sums it up as the maximum across its effects.
        /// </summary>
        public float Elapsed;

        private TimedEffectDescriptor descriptor;
        /// <summary>
        /// Has effect been started and has not yet been completed
        /// </summary>
        public bool IsActive => this.active;
        private bool active;
        /// <summary>
        /// Should this effect be destoyed if player dies
        /// </summary>
        public bool DestroyOnDeath => this.descriptor.DestroyOnDeath;
        public string Name => this.descriptor.Name;
        public string TypeName
        {
            get
            {
                // Built lazily and cached; a "*" prefix marks effects that end on death.
                if (this.typeName == null)
                {
                    this.typeName = (this.DestroyOnDeath ? "*" : string.Empty) + GetType().Name;
                }
                return this.typeName;
            }
        }
        private string typeName;
        public Sprite Icon => this.descriptor.Icon;

        /// <summary>
        /// Subclasses keep their own typed descriptor; this base keeps the same object for its
        /// shared fields.
        /// </summary>
        public TimedEffect(TimedEffectDescriptor desc) => this.descriptor = desc;

        /// <summary>
        /// Effect is running this frame
        /// </summary>
        /// <param name="time">Amount of time to apply to the effect</param>
        /// <returns>True if the effect is still active</returns>
        public virtual bool Apply(float time)
        {
            // A zero Duration never expires; otherwise the effect lasts through the frame where
            // Elapsed equals Duration.
            this.Elapsed += time;
            return this.Duration == 0 || this.Elapsed <= this.Duration;
        }

        /// <summary>
        /// Effect is beginning
        /// </summary>
        public virtual void OnBegin() => this.active = true;

        /// <summary>
        /// Effect is done
        /// </summary>
        public virtual void OnEnd() => this.active = false;

        public virtual string ToDebugString()
        {
            if (this.Duration > 0)
                return string.Format("{0}: {1:#0.0)}s", TypeName, Duration - Elapsed);
            return string.Format("{0}", TypeName);
        }

        public override string ToString() => String.Empty;
    }
}
