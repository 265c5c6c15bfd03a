using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's critical hit multiplier
    /// </summary>
    public class CriticalHitMultiplierEffect : TimedEffect, IPlayerInfoEffect
    {
        private CriticalHitMultiplierEffectDescriptor descriptor;
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// This is a whole percent taken from the descriptor, for example 10 for a ten percent
        /// change.
        /// </summary>
        internal int Modifier => this.descriptor.Modifier;

        public float modifier = 0.1f;

        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the critical hit multiplier effect descriptor</param>
        public CriticalHitMultiplierEffect(CriticalHitMultiplierEffectDescriptor desc) : base(desc)
        {
            this.descriptor = desc;
        }

        /// <summary>
        /// OnBegin and OnEnd are guarded by IsActive, so a second call does not register or remove
        /// the effect with the player twice.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                // The base call flips IsActive first, so even if the registration below throws,
                // the effect counts as started.
                base.OnBegin();    // let base class know effect is starting
                // tell the player to modify it's critical multiplier
                this.playerInfo.AddCriticalHitMultiplierEffect(this);
            }
        }

        /// <summary>
        /// The same instance is passed to Add and Remove, so the player can match the entry it has
        /// to drop.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                // tell the player to undo the critical modifier
                this.playerInfo.RemoveCriticalHitMultiplierEffect(this);
            }
        }

        /// <summary>
        /// Duration zero means the effect never expires, so the remaining time is shown only for
        /// timed instances.
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Critical Hit : +200% for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0}% for {2:#0.0)}s", TypeName, Modifier, Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}%", TypeName, Modifier);
        }

        public override string ToString() => string.Format("{0:+#0;-#0;0}%", this.Modifier);
    }
}
