// Stand-in for the Unity engine (UnityEngine): BoxCollider.
namespace UnityEngine
{
    /// <summary>A box collider of the given center and size in local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = this.size;
        }
    }
}
