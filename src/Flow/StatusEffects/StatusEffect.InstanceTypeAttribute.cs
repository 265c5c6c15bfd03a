using System;
using UnityEngine;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Attribute used to associate instance type to it's descriptor type
    /// </summary>
    class InstanceTypeAttribute : Attribute
    {
        /// <summary>
        /// The effect class that StatusEffect builds from a descriptor carrying this attribute.
        /// </summary>
        public Type Type { get; private set; }


        /// <summary>
        /// The given type needs a public constructor that takes the descriptor as its only
        /// argument.
        /// </summary>
        public InstanceTypeAttribute(Type type) => this.Type = type;
    }
}
