// Stand-in for Kinematic Character Controller (KinematicCharacterController): the reports a motor fills.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>What the motor found under the character.</summary>
    public struct CharacterGroundingReport
    {
        public bool FoundAnyGround;
        public bool IsStableOnGround;
        public bool SnappingPrevented;
        public Vector3 GroundNormal;
        public Vector3 InnerGroundNormal;
        public Vector3 OuterGroundNormal;
        public Collider GroundCollider;
        public Vector3 GroundPoint;
    }

    /// <summary>Whether a hit surface can be stood on; the controller may change it.</summary>
    public struct HitStabilityReport
    {
        public bool IsStable;
    }

    /// <summary>A collider the character overlaps and the direction out of it.</summary>
    public struct OverlapResult
    {
        public Vector3 Normal;
        public Collider Collider;

        public OverlapResult(Vector3 normal, Collider collider)
        {
            Normal = normal;
            Collider = collider;
        }
    }
}
