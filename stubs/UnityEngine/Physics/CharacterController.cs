// Stand-in for the Unity engine (UnityEngine): CharacterController, seen only as its capsule's box.
namespace UnityEngine
{
    /// <summary>An upright capsule collider of a character (no movement solving).</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = CapsuleSize(radius, height, 1);
        }
    }
}
