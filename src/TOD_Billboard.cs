using UnityEngine;

public class TOD_Billboard : MonoBehaviour
{
    public float Altitude;
    public float Azimuth;
    public float Distance = 1f;
    public float Size = 1f;

    /// <summary>
    /// Adaptation of the GetComponent function that searches in parent objects too.
    ///
    /// T: Component to search for.
    /// </summary>
    private T GetComponentInParents<T>() where T : Component
    {

        Transform parent = transform;
        // This object is checked before any parent.
        T comp = parent.GetComponent<T>();

        // Stops at the first match; returns null when no ancestor up to the root has T.
        while (comp == null && parent.parent != null)
        {
            parent = parent.parent;
            comp = parent.GetComponent<T>();
        }

        return comp;
    }
}
