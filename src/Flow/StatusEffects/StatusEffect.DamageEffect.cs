using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's damage
    /// </summary>
    public class DamageEffect : TimedEffect, IPlayerInfoEffect
    {
        private DamageEffectDescriptor descriptor;
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// The value is a whole percent from the descriptor; for example, 10 is shown as "+10%".
        /// </summary>
        internal int Modifier => this.descriptor.Modifier;

        public float modifier = 0.1f;

        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the damage effect descriptor</param>
        public DamageEffect(DamageEffectDescriptor desc) : base(desc)
        {
            this.descriptor = desc;
        }

        /// <summary>
        /// Registering with the player only while inactive keeps a repeated OnBegin from stacking
        /// this modifier twice.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
                // tell the player to modify it's damage
                this.playerInfo.AddDamageEffect(this);
            }
        }

        /// <summary>
        /// Removal happens only while active, so an OnEnd from the status effect after an earlier
        /// OnEnd does nothing.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                // tell the player to undo the damage modifier
                this.playerInfo.RemoveDamageEffect(this);
            }
        }

        /// <summary>
        /// Duration minus Elapsed is the time left; for example, 5 seconds with 3.5 elapsed shows
        /// 1.5.
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Damage : +200% for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0}% for {2:#0.0)}s", TypeName, Modifier, Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}%", TypeName, Modifier);
        }

        public override string ToString() => string.Format("{0:+#0;-#0;0}%", this.Modifier);
    }
}
