using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's passive defense
    /// </summary>
    public class PassiveDefenseEffect : TimedEffect, IPlayerInfoEffect
    {
        private PassiveDefenseEffectDescriptor descriptor;
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// A whole percent read from the descriptor.
        /// </summary>
        internal int Modifier => this.descriptor.Modifier;

        public float modifier = 0.1f;

        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the passive defense effect descriptor</param>
        public PassiveDefenseEffect(PassiveDefenseEffectDescriptor desc) : base(desc) => this.descriptor = desc;
        
        /// <summary>
        /// Only the active flag changes here; no player value is touched when this effect begins or
        /// ends.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
            }
        }

        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
            }
        }

        /// <summary>
        /// This format has no forced plus sign, so positive values show without "+".
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Passive Defense : +200% for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:#0;-#0;0}% for {2:#0.0)}s", TypeName, Modifier, Duration - Elapsed);
            return string.Format("{0}: {1:#0;-#0;0}%", TypeName, Modifier);
        }

        public override string ToString() => string.Format("{0:#0;-#0;0}%", this.Modifier);
    }
}
