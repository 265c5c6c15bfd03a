using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// A custom property attribute that allows to show the field in the inspector but in read-only mode.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute { }
}
