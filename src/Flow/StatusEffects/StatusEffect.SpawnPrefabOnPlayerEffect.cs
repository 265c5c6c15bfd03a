using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that that modifies (spawns or destroys) a prefab on the player
    /// </summary>
    public class SpawnPrefabOnPlayerEffect : TimedEffect, IPlayerEffect
    {
        private SpawnPrefabOnPlayerEffectDescriptor descriptor;
        public Player player { get; set; }
        internal GameObject Prefab => this.descriptor.Prefab;
        /// <summary>
        /// Holds the spawned instance, or null while the effect is inactive.
        /// </summary>
        private GameObject clone;

        /// <summary>
        /// Construct the spawn prefab on player effect 
        /// </summary>
        /// <param name="desc">the spawn prefab on player effect descriptor</param>
        public SpawnPrefabOnPlayerEffect(SpawnPrefabOnPlayerEffectDescriptor desc) : base(desc) => this.descriptor = desc;
        
        /// <summary>
        /// The clone is parented to the player transform, so it follows the player until the effect
        /// ends.
        /// </summary>
        public override void OnBegin()
        {
            if (!this.IsActive)
            {
                base.OnBegin();    // let base class know effect is starting
                this.clone = GameObject.Instantiate(this.Prefab, this.player.transform);
            }
        }

        /// <summary>
        /// The clone is destroyed and its reference cleared only while active, so a second OnEnd
        /// does nothing.
        /// </summary>
        public override void OnEnd()
        {
            if (this.IsActive)
            {
                base.OnEnd();    // let base class know effect is ending
                GameObject.Destroy(clone);
                this.clone = null;
            }
        }

        /// <summary>
        /// The prefab name is placed in a numeric format slot; a string value ignores the numeric
        /// pattern.
        /// </summary>
        public override string ToDebugString()
        {
            if (this.Duration > 0)
                return string.Format("{0}: {1:+#0;-#0;0} for {2:#0.0)}s", TypeName, this.Prefab.name, Duration - Elapsed);
            return string.Format("{0}: {1:+#0;-#0;0}%", TypeName, this.Prefab.name);
        }

        public override string ToString() => string.Empty;
    }
}
