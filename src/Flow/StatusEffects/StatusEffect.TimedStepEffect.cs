using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Timed effects that apply one or more step operations every increment step, calling it's step functions
    /// </summary>
    public abstract class TimedStepEffect : TimedEffect
    {
        private TimedStepEffectDescriptor descriptor;
        private float stepTime;


        /// <summary>
        /// Internal, so only subclasses in this assembly can be built.
        /// </summary>
        internal TimedStepEffect(TimedStepEffectDescriptor desc) : base(desc) => this.descriptor = desc;

        /// <summary>
        /// Called every step
        /// </summary>
        protected abstract void OnStep();

        /// <summary>
        /// Step is called when stepTime exceeds descriptor.step value
        /// </summary>
        /// <param name="time">Amount of time to apply to the effec</param>
        /// <returns>True if the effect is still active</returns>
        public override bool Apply(float time)
        {
            this.stepTime += time;
            // At most one step fires per call; a frame longer than Step leaves the remainder to
            // fire on later frames.
            if (this.stepTime >= this.descriptor.Step)
            {
                this.OnStep();
                // Subtracting rather than resetting keeps the leftover time; for example, 1.3
                // accumulated with Step 1 leaves 0.3.
                this.stepTime -= this.descriptor.Step;
            }
            
            // The step runs before the expiry check, so the frame that ends the effect can still
            // apply a step.
            return base.Apply(time);
        }
    }
}
