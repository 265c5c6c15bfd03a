using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player health every step over time
    /// </summary>
    public class HealthOverTimeEffect : TimedStepEffect, IHealthEffect
    {
        private HealthOverTimeEffectDescriptor descriptor;
        public Health health { get; set; }

        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the health effect descriptor</param>
        public HealthOverTimeEffect(HealthOverTimeEffectDescriptor desc) : base(desc)
        {
            this.descriptor = desc;
        }

        /// <summary>
        /// The Health is looked up on the player here, which replaces any health reference given at
        /// creation.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
                this.health = Player.Instance.GetComponent<Health>();
            }
        }

        /// <summary>
        /// The reference is cleared on end, so a step after end would fail instead of changing
        /// health.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                this.health = null;
            }
        }

        /// <summary>
        /// Runs at most once per Apply call, whenever the accumulated step time reaches Step.
        /// </summary>
        protected override void OnStep()    // called on step time
        {
            // A negative amount hurts the player; for example, -5 every 1 second over 10 seconds
            // removes about 50 points.
            this.health.Modify(this.descriptor.HealthPointsPerStep);
        }

        public override string ToDebugString()
        {
            // example: "Health : +10/1.0s for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0}/{2:#0} for {3:#0)}", 
                    TypeName, 
                    this.descriptor.HealthPointsPerStep, 
                    this.descriptor.Step, 
                    Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}/{2:#0}", 
                TypeName, 
                this.descriptor.HealthPointsPerStep, 
                this.descriptor.Step);
        }

        public override string ToString() => string.Format("{0:+#0;-#0;0} / {1:#0}", 
            this.descriptor.HealthPointsPerStep, 
            this.descriptor.Step);
    }
}
