using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that modifies the player's movement speed
    /// </summary>
    public class MovementSpeedEffect : TimedEffect, IPlayerInfoEffect
    {
        private MovementSpeedEffectDescriptor descriptor;
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// A whole percent from the descriptor; for example, 10 means ten percent faster.
        /// </summary>
        internal int Modifier => this.descriptor.Modifier;


        /// <summary>
        /// Construct the effect with the descriptor
        /// </summary>
        /// <param name="desc">the movement speed effect descriptor</param>
        public MovementSpeedEffect(MovementSpeedEffectDescriptor desc) : base(desc) => this.descriptor = desc;

        /// <summary>
        /// Speed is registered with the player once, even if OnBegin runs again.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
                // tell the player to modify it's speed
                this.playerInfo.AddMovementSpeedEffect(this);
            }
        }

        /// <summary>
        /// Removal is guarded, so the speed change is undone once.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                // tell the player to undo the speed modifier
                this.playerInfo.RemoveMovementSpeedEffect(this);
            }
        }

        /// <summary>
        /// The time left is Duration minus Elapsed, shown only when Duration is above zero.
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Move Speed : +200% for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0}% for {2:#0.0)}s", TypeName, Modifier, Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}%", TypeName, Modifier);
        }

        public override string ToString() => string.Format("{0:+#0;-#0;0}%", this.Modifier);
    }
}
