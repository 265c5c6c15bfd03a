// Stand-in for the Unity engine (UnityEngine.AI): a navmesh on the tops of the solid colliders, with straight paths.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Result of a navmesh query.</summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    /// <summary>A path: its corners.</summary>
    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    /// <summary>Navmesh queries over an open world whose walkable ground is the top of each solid collider.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        private static readonly string[] areaNames = { "Walkable", "Not Walkable", "Jump" };

        /// <summary>The nearest ground straight below or above the point (the top of a solid collider), within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            List<RaycastHit> found = new List<RaycastHit>(Physics.RaycastAll(sourcePosition, Vector3.down, maxDistance, Physics.AllLayers, QueryTriggerInteraction.Ignore));
            // A sweep of no size keeps the colliders the point is inside, as well as those above it.
            found.AddRange(Physics.SphereCastAll(sourcePosition, 0f, Vector3.up, maxDistance, Physics.AllLayers, QueryTriggerInteraction.Ignore));
            foreach (RaycastHit ground in found)
            {
                Vector3 top = new Vector3(sourcePosition.x, ground.collider.bounds.max.y, sourcePosition.z);
                if (Vector3.Distance(top, sourcePosition) <= maxDistance && (!hit.hit || Vector3.Distance(top, sourcePosition) < Vector3.Distance(hit.position, sourcePosition)))
                {
                    hit = new NavMeshHit { position = top, hit = true };
                }
            }
            return hit.hit;
        }

        /// <summary>A straight two-corner path.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }

        public static int GetAreaFromName(string areaName) => System.Array.IndexOf(areaNames, areaName);
    }
}
