// Stand-in for the Unity engine (UnityEngine): Collider, seen by the physics queries as its world axis-aligned box.
namespace UnityEngine
{
    /// <summary>Base of every collider: a world box the queries and trigger checks use.</summary>
    public class Collider : Component
    {
        private PhysicMaterial physicMaterial;

        public Collider()
        {
            Physics.Track(this);
        }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public PhysicMaterial sharedMaterial
        {
            get => physicMaterial;
            set => physicMaterial = value;
        }

        public PhysicMaterial material
        {
            get
            {
                // When a shared material is set, this returns that same object, so edits reach
                // every collider sharing it; Unity instead copies a shared material on first
                // access.
                if (physicMaterial == null)
                {
                    physicMaterial = new PhysicMaterial();
                }
                return physicMaterial;
            }
            set => physicMaterial = value;
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            // Clamps to the world axis-aligned box, not to the collider's own shape as Unity does,
            // so a rotated or capsule collider gets a point off its surface.
            GetWorldBox(out Vector3 min, out Vector3 max);
            return Physics.Clamp(position, min, max);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return ClosestPoint(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 direction = ray.direction.normalized;
            GetWorldBox(out Vector3 min, out Vector3 max);
            // Hits the world box, not the collider's shape.
            if (!Physics.IntersectRay(ray.origin, direction, min, max, out float distance, out Vector3 normal)
                || distance < 0f || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.origin + direction * distance, normal, distance);
            return true;
        }

        internal override void EngineActiveChanged(bool active)
        {
            if (active)
            {
                Physics.Track(this);
            }
        }

        internal bool Counts => this != null && enabled && gameObject.activeInHierarchy;

        /// <summary>The collider's box in its own space.</summary>
        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        /// <summary>The world axis-aligned box enclosing the local box as the transform places it.</summary>
        internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            GetLocalBox(out Vector3 center, out Vector3 size);
            Vector3 half = size * 0.5f;
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3(
                    (i & 1) == 0 ? -half.x : half.x,
                    (i & 2) == 0 ? -half.y : half.y,
                    (i & 4) == 0 ? -half.z : half.z);
                Vector3 world = transform.TransformPoint(corner);
                min = Vector3.Min(min, world);
                max = Vector3.Max(max, world);
            }
        }

        /// <summary>The local box of a capsule along axis 0 (x), 1 (y) or 2 (z).</summary>
        internal static Vector3 CapsuleSize(float radius, float height, int direction)
        {
            float length = Mathf.Max(height, radius * 2f);
            return new Vector3(
                direction == 0 ? length : radius * 2f,
                direction == 1 ? length : radius * 2f,
                direction == 2 ? length : radius * 2f);
        }
    }
}
