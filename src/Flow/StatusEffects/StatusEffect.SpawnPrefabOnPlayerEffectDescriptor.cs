using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that spawns a prefab on the player
    /// </summary>
    [Serializable]
    [InstanceType(typeof(SpawnPrefabOnPlayerEffect))]
    public class SpawnPrefabOnPlayerEffectDescriptor : TimedEffectDescriptor
    {
        /// <summary>
        /// The prefab spawned on the player
        /// </summary>
        [SerializeField, Tooltip("The attack speed boost/drop in terms of percent of the base attack speed")]
        private GameObject prefab;
        /// <summary>
        /// The prefab that OnBegin clones under the player.
        /// </summary>
        public GameObject Prefab => this.prefab;


        /// <summary>
        /// Construct the spawn prefab on player effect descriptor with defaults
        /// </summary>
        public SpawnPrefabOnPlayerEffectDescriptor() => this.Name = "Spawn Prefab On Player";
    }
}
