// Stand-in for the Unity engine (UnityEngine): MeshCollider, seen as the box of its mesh.
namespace UnityEngine
{
    /// <summary>A mesh collider: the bounds of its shared mesh, or a unit box without one.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public bool convex { get; set; }

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            if (sharedMesh != null)
            {
                Bounds meshBounds = sharedMesh.bounds;
                center = meshBounds.center;
                size = meshBounds.size;
            }
            else
            {
                center = Vector3.zero;
                size = Vector3.one;
            }
        }
    }
}
