// Stand-in for the Unity engine (UnityEngine): RaycastHit, the result of a physics cast.
namespace UnityEngine
{
    /// <summary>What a ray or shape cast hit.</summary>
    public struct RaycastHit
    {
        private Collider hitCollider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider => hitCollider;

        public Rigidbody rigidbody => hitCollider != null ? hitCollider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                if (hitCollider == null)
                {
                    return null;
                }
                Rigidbody body = hitCollider.attachedRigidbody;
                return body != null ? body.transform : hitCollider.transform;
            }
        }
    }
}
