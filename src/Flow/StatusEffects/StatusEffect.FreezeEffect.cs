using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that freezes the player's joystick input
    /// </summary>
    public class FreezeEffect : TimedEffect, IPlayerInfoEffect
    {
        private FreezeEffectDescriptor descriptor;
        public IPlayerInfo playerInfo { get; set; }

        /// <summary>
        /// Construct the freeze effect with the descriptor
        /// </summary>
        /// <param name="desc">the freeze effect descriptor</param>
        public FreezeEffect(FreezeEffectDescriptor desc) : base(desc) => this.descriptor = desc;
        
        /// <summary>
        /// The freeze is registered with the player only once, even if OnBegin runs again while
        /// active.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
                playerInfo.AddFreezeEffect(this);
            }
         
        }

        /// <summary>
        /// Ending is guarded by IsActive, so the freeze is removed once however often OnEnd is
        /// called.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                playerInfo.RemoveFreezeEffect(this);
            }
        }

        /// <summary>
        /// With no duration, only the type name is shown, since a freeze carries no amount.
        /// </summary>
        public override string ToDebugString()
        {
            // example: "Freeze : for 1.5s"
            if (this.Duration > 0)
                return string.Format("{0}: {1:#0.0)}s", TypeName, Duration - Elapsed);
            return TypeName;
        }

        public override string ToString() => string.Empty;
    }
}
