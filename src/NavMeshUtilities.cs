/*
 * Snaps given or random points onto the nearest NavMesh position.
 */
using UnityEngine;
using UnityEngine.AI;

public static class NavMeshUtilities
{
    public static Vector3 GetPoint(Vector3 point)
    {
        // Searches up to 10 units for the nearest NavMesh point in any area; if none is found, the
        // input is returned unchanged.
        if (NavMesh.SamplePosition(point, out NavMeshHit hit, 10, NavMesh.AllAreas))
        {
            point = hit.position;
        }

        return point;
    }

    public static Vector3 GetPointInArea(Vector3 centre, float radius)
    {
        return GetPoint(centre + Random.insideUnitSphere * radius);
    }
}
