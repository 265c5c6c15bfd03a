// Stand-in for Kinematic Character Controller (KinematicCharacterController): the motor that moves a character.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Moves its character each FixedUpdate, in the package's order: BeforeCharacterUpdate; ground probing
    /// (a ray down from the capsule centre through the Physics stand-in, snapping onto stable ground);
    /// PostGroundingUpdate; UpdateRotation; UpdateVelocity; the move by velocity * deltaTime, sideways then up/down,
    /// stopped and slid along what rays from the capsule meet; AfterCharacterUpdate. The transform then takes the result.
    /// </summary>
    [RequireComponent(typeof(CapsuleCollider))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        private const float SkinWidth = 0.01f;

        public CapsuleCollider Capsule;
        public float CapsuleRadius = 0.5f;
        public float CapsuleHeight = 2f;
        public float CapsuleYOffset = 1f;

        public float GroundDetectionExtraDistance = 0f;
        public float MaxStableSlopeAngle = 60f;
        public float MaxStepHeight = 0.5f;
        public bool AllowSteppingWithoutStableGrounding = false;
        public LayerMask CollidableLayers = -1;

        public ICharacterController CharacterController;

        public CharacterGroundingReport GroundingStatus;
        public CharacterGroundingReport LastGroundingStatus;

        public Vector3 BaseVelocity;

        private bool solveGrounding = true;
        private bool solveMovementCollisions = true;
        private bool mustUnground;
        private float mustUngroundTime;

        /// <summary>
        /// Here this is BaseVelocity alone; the package's motor also adds the velocity of an
        /// attached rigidbody the character stands on.
        /// </summary>
        public Vector3 Velocity => BaseVelocity;

        public Vector3 TransientPosition { get; private set; }

        public Quaternion TransientRotation { get; private set; } = Quaternion.identity;

        public Vector3 CharacterUp => TransientRotation * Vector3.up;

        public Vector3 CharacterForward => TransientRotation * Vector3.forward;

        private void Awake()
        {
            if (Capsule == null)
            {
                Capsule = GetComponent<CapsuleCollider>();
            }
            if (Capsule == null)
            {
                Capsule = gameObject.AddComponent<CapsuleCollider>();
            }
            Capsule.radius = CapsuleRadius;
            Capsule.height = CapsuleHeight;
            Capsule.center = new Vector3(0f, CapsuleYOffset, 0f);
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
            GroundingStatus.GroundNormal = GroundingStatus.InnerGroundNormal = GroundingStatus.OuterGroundNormal = Vector3.up;
        }

        /// <summary>
        /// Each motor steps itself here using Time.deltaTime; in the package,
        /// KinematicCharacterSystem drives every motor's update phases and interpolates the
        /// transforms between physics steps.
        /// </summary>
        private void FixedUpdate()
        {
            Simulate(Time.deltaTime);
        }

        /// <summary>
        /// The bypassInterpolation argument is ignored in this stub; the package's motor uses it to
        /// also reset its interpolation start pose, so a teleport is not smoothed.
        /// </summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
            TransientPosition = position;
        }

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.rotation = rotation;
            TransientRotation = rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            SetPosition(position);
            SetRotation(rotation);
        }

        /// <summary>Skips ground probing and snapping for the next update and for the given seconds.</summary>
        public void ForceUnground(float time = 0.1f)
        {
            mustUnground = true;
            mustUngroundTime = time;
        }

        public void SetGroundSolvingActivation(bool stabilitySolvingActive)
        {
            solveGrounding = stabilitySolvingActive;
        }

        public void SetMovementCollisionsSolvingActivation(bool movementCollisionsSolvingActive)
        {
            solveMovementCollisions = movementCollisionsSolvingActive;
        }

        /// <summary>The direction along the surface that keeps the heading of direction, seen from CharacterUp.</summary>
        public Vector3 GetDirectionTangentToSurface(Vector3 direction, Vector3 surfaceNormal)
        {
            Vector3 directionRight = Vector3.Cross(direction, CharacterUp);
            return Vector3.Cross(surfaceNormal, directionRight).normalized;
        }

        public Vector3 GetVelocityForMovePosition(Vector3 fromPosition, Vector3 toPosition, float deltaTime)
        {
            return deltaTime > 0f ? (toPosition - fromPosition) / deltaTime : Vector3.zero;
        }

        /// <summary>
        /// Unlike the package's motor, no step here pushes the capsule out of colliders it already
        /// overlaps before or after moving.
        /// </summary>
        private void Simulate(float deltaTime)
        {
            if (CharacterController == null)
            {
                return;
            }
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;

            CharacterController.BeforeCharacterUpdate(deltaTime);

            LastGroundingStatus = GroundingStatus;
            GroundingStatus = new CharacterGroundingReport();
            GroundingStatus.GroundNormal = GroundingStatus.InnerGroundNormal = GroundingStatus.OuterGroundNormal = CharacterUp;
            if (solveGrounding && !mustUnground && mustUngroundTime <= 0f)
            {
                ProbeGround();
                if (GroundingStatus.IsStableOnGround && !LastGroundingStatus.IsStableOnGround)
                {
                    float speed = Vector3.ProjectOnPlane(BaseVelocity, CharacterUp).magnitude;
                    BaseVelocity = GetDirectionTangentToSurface(BaseVelocity, GroundingStatus.GroundNormal) * speed;
                }
            }
            mustUnground = false;
            mustUngroundTime -= deltaTime;

            CharacterController.PostGroundingUpdate(deltaTime);

            Quaternion rotation = TransientRotation;
            CharacterController.UpdateRotation(ref rotation, deltaTime);
            TransientRotation = rotation;

            Vector3 velocity = BaseVelocity;
            CharacterController.UpdateVelocity(ref velocity, deltaTime);
            BaseVelocity = velocity;

            Move(BaseVelocity * deltaTime);

            CharacterController.AfterCharacterUpdate(deltaTime);

            transform.position = TransientPosition;
            transform.rotation = TransientRotation;
        }

        private void ProbeGround()
        {
            Vector3 up = CharacterUp;
            float halfHeight = CapsuleHeight * 0.5f;
            float reach = halfHeight + GroundDetectionExtraDistance + 5f * SkinWidth
                + (LastGroundingStatus.IsStableOnGround ? Mathf.Max(CapsuleRadius, MaxStepHeight) : 0f);
            if (!Cast(TransientPosition + up * CapsuleYOffset, -up, reach, out RaycastHit hit))
            {
                return;
            }
            HitStabilityReport report = new HitStabilityReport { IsStable = Vector3.Angle(up, hit.normal) <= MaxStableSlopeAngle };
            CharacterController.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, TransientPosition, TransientRotation, ref report);
            GroundingStatus.FoundAnyGround = true;
            GroundingStatus.IsStableOnGround = report.IsStable;
            GroundingStatus.GroundNormal = GroundingStatus.InnerGroundNormal = GroundingStatus.OuterGroundNormal = hit.normal;
            GroundingStatus.GroundPoint = hit.point;
            GroundingStatus.GroundCollider = hit.collider;
            if (report.IsStable)
            {
                TransientPosition -= up * (hit.distance - halfHeight);
            }
            CharacterController.OnGroundHit(hit.collider, hit.normal, hit.point, ref report);
        }

        /// <summary>Moves along the ground plane, then along CharacterUp, each stopped and slid by what it meets.</summary>
        private void Move(Vector3 displacement)
        {
            Vector3 vertical = Vector3.Project(displacement, CharacterUp);
            MoveAlong(displacement - vertical, CapsuleRadius);
            MoveAlong(vertical, CapsuleHeight * 0.5f);
        }

        private void MoveAlong(Vector3 displacement, float extent)
        {
            for (int i = 0; i < 3 && displacement.sqrMagnitude > 1e-12f; i++)
            {
                float distance = displacement.magnitude;
                Vector3 direction = displacement / distance;
                if (!solveMovementCollisions || !Sweep(direction, distance + extent + SkinWidth, out RaycastHit hit)
                    || hit.distance - extent - SkinWidth >= distance)
                {
                    TransientPosition += displacement;
                    return;
                }
                float allowed = Mathf.Max(0f, hit.distance - extent - SkinWidth);
                TransientPosition += direction * allowed;
                HitStabilityReport report = new HitStabilityReport { IsStable = Vector3.Angle(CharacterUp, hit.normal) <= MaxStableSlopeAngle };
                CharacterController.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, TransientPosition, TransientRotation, ref report);
                CharacterController.OnMovementHit(hit.collider, hit.normal, hit.point, ref report);
                if (Vector3.Dot(BaseVelocity, hit.normal) < 0f)
                {
                    BaseVelocity = Vector3.ProjectOnPlane(BaseVelocity, hit.normal);
                }
                displacement = Vector3.ProjectOnPlane(direction * (distance - allowed), hit.normal);
            }
        }

        /// <summary>
        /// The nearest solid collider met by rays from the capsule centre and, for sideways moves, from step height
        /// (lower obstacles are stepped onto by the ground probe).
        /// </summary>
        private bool Sweep(Vector3 direction, float distance, out RaycastHit closest)
        {
            Vector3 up = CharacterUp;
            bool found = Cast(TransientPosition + up * CapsuleYOffset, direction, distance, out closest);
            float stepHeight = CapsuleYOffset - CapsuleHeight * 0.5f + MaxStepHeight;
            if (Mathf.Abs(Vector3.Dot(direction, up)) < 0.01f && stepHeight < CapsuleYOffset
                && Cast(TransientPosition + up * stepHeight, direction, distance, out RaycastHit low) && (!found || low.distance < closest.distance))
            {
                closest = low;
                found = true;
            }
            return found;
        }

        /// <summary>The nearest solid collider a ray meets, leaving out the character's own and those the controller rejects.</summary>
        private bool Cast(Vector3 origin, Vector3 direction, float distance, out RaycastHit closest)
        {
            closest = default;
            bool found = false;
            // The package's motor sweeps the whole capsule with capsule casts; these single rays
            // can miss obstacles that pass beside them.
            foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, distance, CollidableLayers, QueryTriggerInteraction.Ignore))
            {
                if ((!found || hit.distance < closest.distance) && !hit.collider.transform.IsChildOf(transform)
                    && CharacterController.IsColliderValidForCollisions(hit.collider))
                {
                    closest = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
