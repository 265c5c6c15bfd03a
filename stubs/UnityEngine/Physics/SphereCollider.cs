// Stand-in for the Unity engine (UnityEngine): SphereCollider.
namespace UnityEngine
{
    /// <summary>A sphere collider, seen as the box around the sphere.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        internal override void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = this.center;
            size = Vector3.one * (radius * 2f);
        }

        /// <summary>
        /// Queries see this box, so its corners count as hits; Unity tests the true sphere.
        /// </summary>
        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            float worldRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 worldCenter = transform.TransformPoint(center);
            Vector3 half = Vector3.one * worldRadius;
            min = worldCenter - half;
            max = worldCenter + half;
        }
    }
}
