// Stand-in for the Unity engine (UnityEngine): CapsuleCollider.
namespace UnityEngine
{
    /// <summary>A capsule collider along its direction axis (0 x, 1 y, 2 z), seen as its box.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public int direction { get; set; } = 1;

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = CapsuleSize(radius, height, direction);
        }
    }
}
