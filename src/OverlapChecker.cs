/*
 * Editor gizmo that tints a wire box red when no collider overlaps it and green otherwise.
 */
using UnityEngine;

public class OverlapChecker : MonoBehaviour
{
    public Vector3 boxSize;

    private void OnDrawGizmos()
    {
        // OverlapBox takes half extents, hence boxSize / 2.
        Gizmos.color = Physics.OverlapBox(transform.position, boxSize / 2, transform.rotation).Length == 0
                               ? Color.red
                               : Color.green;
        Gizmos.DrawWireCube(transform.position, boxSize);
    }
}
