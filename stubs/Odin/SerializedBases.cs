// Stand-in for Odin Inspector (Sirenix.OdinInspector): the serialized base classes; nothing is drawn.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>A MonoBehaviour whose fields Odin would serialize; here a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    /// <summary>A ScriptableObject whose fields Odin would serialize; here a plain ScriptableObject.</summary>
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
