// Stand-in for the Unity Input System package (UnityEngine.InputSystem): InputBinding.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>One binding of an action: its path, the player's override and the groups (control schemes) it is in.</summary>
    [Serializable]
    public struct InputBinding
    {
        public string name { get; set; }

        public string path { get; set; }

        public string overridePath { get; set; }

        public string groups { get; set; }

        /// <summary>Name of the action the binding triggers.</summary>
        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public Guid id { get; set; }

        public string effectivePath => overridePath ?? path;

        public bool hasOverrides => overridePath != null;
    }
}
