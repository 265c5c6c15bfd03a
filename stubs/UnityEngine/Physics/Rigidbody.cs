// Stand-in for the Unity engine (UnityEngine): Rigidbody, moved by its velocity each fixed step (no collision response).
namespace UnityEngine
{
    /// <summary>A body that moves by its velocity, with gravity, drag, forces and frozen axes.</summary>
    public class Rigidbody : Component
    {
        private Vector3 linearVelocity;
        private Vector3 spin;
        private bool sleeping;

        public Rigidbody()
        {
            Physics.Track(this);
        }

        public Vector3 velocity
        {
            get => linearVelocity;
            set
            {
                linearVelocity = value;
                sleeping = false;
            }
        }

        public Vector3 angularVelocity
        {
            get => spin;
            set
            {
                spin = value;
                sleeping = false;
            }
        }

        public float maxAngularVelocity { get; set; } = 7f;

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public RigidbodyConstraints constraints { get; set; }

        public RigidbodyInterpolation interpolation { get; set; }

        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MovePosition(Vector3 position)
        {
            // Moves the transform at once, whereas Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // The change is added to velocity at once, so reading velocity shows it straight
                // away; Unity applies added forces during the next physics step.
                velocity += VelocityChange(force, mode);
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                // For Force and Impulse the torque is divided by mass here, whereas Unity scales
                // torque by the body's inertia tensor.
                angularVelocity = Vector3.ClampMagnitude(angularVelocity + VelocityChange(torque, mode), maxAngularVelocity);
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = transform.position;
            Vector3 source = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 away = center - source;
            float distance = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = away.sqrMagnitude > 0f ? away.normalized : Vector3.up;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        public void Sleep()
        {
            linearVelocity = Vector3.zero;
            spin = Vector3.zero;
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }

        public bool IsSleeping()
        {
            return sleeping;
        }

        internal override void EngineActiveChanged(bool active)
        {
            if (active)
            {
                Physics.Track(this);
            }
        }

        /// <summary>One fixed step: gravity, drag, frozen axes, then the move.</summary>
        internal void Simulate(float deltaTime)
        {
            // Bodies sleep only through Sleep here; Unity also puts bodies below its sleep
            // threshold to sleep on its own.
            if (isKinematic || sleeping)
            {
                return;
            }
            if (useGravity)
            {
                linearVelocity += Physics.gravity * deltaTime;
            }
            linearVelocity *= Mathf.Clamp01(1f - drag * deltaTime);
            spin *= Mathf.Clamp01(1f - angularDrag * deltaTime);
            linearVelocity = Freeze(linearVelocity, RigidbodyConstraints.FreezePositionX,
                RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            spin = Freeze(spin, RigidbodyConstraints.FreezeRotationX,
                RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            transform.position += linearVelocity * deltaTime;
            float speed = spin.magnitude;
            if (speed > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * deltaTime * Mathf.Rad2Deg, spin / speed) * transform.rotation;
            }
        }

        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force:
                    return amount * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount / mass;
                default:
                    return amount;
            }
        }

        private Vector3 Freeze(Vector3 value, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            return new Vector3(
                (constraints & x) != 0 ? 0f : value.x,
                (constraints & y) != 0 ? 0f : value.y,
                (constraints & z) != 0 ? 0f : value.z);
        }
    }
}
