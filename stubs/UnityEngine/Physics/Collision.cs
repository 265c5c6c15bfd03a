// Stand-in for the Unity engine (UnityEngine): Collision and ContactPoint, what OnCollisionEnter receives.
namespace UnityEngine
{
    /// <summary>One contact of a collision.</summary>
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
            this.separation = separation;
        }

        public Vector3 point { get; }

        public Vector3 normal { get; }

        public Collider thisCollider { get; }

        public Collider otherCollider { get; }

        public float separation { get; }
    }

    /// <summary>What an OnCollision message describes: the other collider and the impact.</summary>
    public class Collision
    {
        private readonly ContactPoint[] contactPoints;

        public Collision()
        {
            contactPoints = new ContactPoint[0];
        }

        public Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts = null)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contactPoints = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }

        public Vector3 relativeVelocity { get; }

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        public GameObject gameObject => collider != null ? collider.gameObject : null;

        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;

        public ContactPoint[] contacts => (ContactPoint[])contactPoints.Clone();

        public int contactCount => contactPoints.Length;

        public ContactPoint GetContact(int index)
        {
            return contactPoints[index];
        }
    }
}
