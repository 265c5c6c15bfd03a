// Stand-in for the Unity engine (UnityEngine.AI): a flat world where every point is on the navmesh and paths are straight.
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

    /// <summary>Navmesh queries over a flat, open world.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        private static readonly string[] areaNames = { "Walkable", "Not Walkable", "Jump" };

        /// <summary>Every point is on the navmesh: the answer is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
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
