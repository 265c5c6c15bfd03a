using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player hunger every step over time
    /// </summary>
    public class HungerOverTimeEffect : TimedStepEffect, IPlayerInfoEffect
    {
        private HungerOverTimeEffectDescriptor descriptor;
        /// <summary>
        /// Unlike the other effects, this one has no OnBegin or OnEnd override, so each step writes
        /// straight to playerInfo.
        /// </summary>
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the hunger effect</param>
        public HungerOverTimeEffect(HungerOverTimeEffectDescriptor desc) : base(desc) => this.descriptor = desc;

        /// <summary>
        /// Adds the value every step; for example, -1 each 1 second over 5 seconds changes hunger
        /// by about -5.
        /// </summary>
        protected override void OnStep() => playerInfo.hunger += this.descriptor.HungerPointsPerStep;    // called on step time

        /// <summary>
        /// Duration zero is infinite, so the time left is shown only for timed instances.
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Hunger : -1/1.0 for 5.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0}/{2:#0} for {3:#0)}", 
                    TypeName, 
                    this.descriptor.HungerPointsPerStep, 
                    this.descriptor.Step, 
                    Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}/{2:#0}", 
                TypeName, 
                this.descriptor.HungerPointsPerStep, 
                this.descriptor.Step);
        }

        public override string ToString() => string.Format("{0:+#0;-#0;0} / {1:#0}", 
            this.descriptor.HungerPointsPerStep, 
            this.descriptor.Step);
    }
}
