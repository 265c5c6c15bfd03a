/*
 * Tests whether a box placed relative to a transform overlaps colliders on the construction
 * layers, ignoring colliders in an exception list. The box is given in local space by a center and
 * a full size. DEBUG logs every overlap found.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class ResourceObstructionChecker
{
    public Vector3 center = Vector3.zero;
    public Vector3 size = Vector3.one;
    public Mesh cubeMesh;
    public bool draw = true, DEBUG;

    List<Collider> collisionExceptions = new List<Collider>();

    /// <summary>
    /// Bitmask of layers the overlap query considers. It is static, so all checkers share it.
    /// </summary>
    public static LayerMask constructionLayers = 1153433600;

    public bool IsBuiltOver(Transform t)
    {
        // center is moved to world space and the box takes the transform's rotation. OverlapBox
        // expects half extents, hence size / 2, and the transform's scale is not applied to size.
        List<Collider> results = Physics.OverlapBox(t.TransformPoint(center), size / 2, t.rotation, constructionLayers).ToList();

        if (DEBUG)
            PrintRespawnObstructions(t, results);

        if (results.Count == 0)
            return false;

        // Iterates backwards so RemoveAt does not shift unvisited entries.
        for(int i = results.Count - 1; i >= 0; i--)
        {
            if (collisionExceptions.Contains(results[i]))
                results.RemoveAt(i);
        }

        return results.Count > 0;
    }

    public void PrintRespawnObstructions(Transform checker, List<Collider> cols)
    {
        if (cols.Count == 0)
            return;

        Debug.LogFormat("----- {0} at {1} Checking for build obstructions -----", checker.name, checker.localPosition.ToString("F2"));
        foreach (Collider col in cols)
            Debug.LogFormat("- {0} at {1} overlapped by {2}", checker.name, checker.localPosition.ToString("F2"), col.name);
    }
}
