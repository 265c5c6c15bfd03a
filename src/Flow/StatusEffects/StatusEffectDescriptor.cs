using Stem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Describes the status effect without any runtime data.
    /// </summary>
    [Serializable]
    public class StatusEffectDescriptor
    {
        [Tooltip("The name of the status effect shown in the HUD tooltip")]
        public string name;
        [Tooltip("The icon shown in the HUD")]
        public Sprite icon;
        [Tooltip("The color used as the background of the icon and the HUD tooltip")]
        public Color color = Color.gray;
        [SerializeReference, SubclassSelector, Tooltip("The effects that make up this status effect")]
        public IEffectDescriptor[] effects = Array.Empty<IEffectDescriptor>();

        /// <summary>
        /// A static table shared by all descriptors, keyed by name and case-sensitive.
        /// </summary>
        private static Dictionary<String, StatusEffectDescriptor> registry = new Dictionary<string, StatusEffectDescriptor>();

        /// <summary>
        /// Add a status effect descriptor instance to the registry table, indexed with the name property
        /// </summary>
        /// <param name="sed">the status effect descriptor</param>
        public static void AddToRegistry(StatusEffectDescriptor sed) => registry[sed.name] = sed;

        /// <summary>
        /// Remove a status effect descriptor instance from the registry table
        /// </summary>
        /// <param name="sed">the status effect descriptor</param>
        /// <remarks>No error if the status effect descriptor is not found</remarks>
        public static void RemoveFromRegistry(StatusEffectDescriptor sed)
        {
            // Removal goes by name, so it also drops a different descriptor that was registered
            // under the same name.
            if (registry.ContainsKey(sed.name))
                registry.Remove(sed.name);
        }

        /// <summary>
        /// Search the registry table for the identifier name of the status effect descriptor, returns null if the name is not found
        /// </summary>
        /// <param name="name">the table index for the status effect descriptor</param>
        /// <returns>The status effect descriptor instance with the given name</returns>
        public static StatusEffectDescriptor FindInRegistry(string name)
        {
            // A null name makes TryGetValue throw instead of returning null.
            if (registry.TryGetValue(name, out StatusEffectDescriptor sed))
                return sed;
            return null;
        }
    }
}
