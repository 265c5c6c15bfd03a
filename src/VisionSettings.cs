/*
 * Line-of-sight check for a viewer: CheckForPlayer passes only when the target is within range of
 * the eye point, inside the field-of-view cone and not blocked along the line to a point above its
 * pivot, and then records lastKnownPosition. Start aims it at the Player instance when one exists,
 * and editor gizmos draw the cone and the current result.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class VisionSettings : MonoBehaviour
{
    public Transform target;
    [Tooltip("Optional Eye override, if eyes move")]
    public Transform eyes;
    public float _range = 20.0f;
    [Range(0, 360)]
    public float FOV = 90;
    public LayerMask sightBlockers = 268453889;
    public Vector3 eyeOffset;
    public Vector3 lastKnownPosition = Vector3.zero;

    /// <summary>
    /// A world position: the eyes transform if set, else the offset taken
    /// into world space.
    /// </summary>
    Vector3 eyePosition => eyes ? eyes.transform.position : transform.TransformPoint(eyeOffset);
    Transform checker => eyes ? eyes : transform;
    /// <summary>
    /// Effective range adds the integer modifier, so 20 + 5 gives 25; a negative modifier shrinks
    /// it.
    /// </summary>
    public float range => _range + rangeModifier;
    public int rangeModifier;
    public Vector3 directionToTarget => target ? target.position - checker.position : Vector3.zero;
    public float distanceToTarget => target ? Vector3.Distance(transform.position, target.position) : 0.0f;

    void Start()
    {
        if (Player.Instance)
            target = Player.Instance.transform;
    }

    /// <summary> Return true if the target can be seen.</summary>
    public bool CheckForPlayer()
    {
        if (target == null)
            return false;

        var myPosition = eyePosition;
        // Aims one unit above the target's pivot rather than at its feet.
        var otherPosition = target.position + Vector3.up;
        if (Vector3.Distance(myPosition, otherPosition) > range)
            return false;

        // The angle from forward is compared to half the FOV, so an FOV of 90 accepts targets up
        // to 45 degrees to either side.
        if (Vector3.Angle(checker.forward, directionToTarget.normalized) > FOV / 2)
            return false;

        // Any collider on the sightBlockers layers between the two points hides the target.
        if (Physics.Linecast(myPosition, otherPosition, sightBlockers))
            return false;

        lastKnownPosition = target.position;
        return true;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 1, 1, 1f);
        Gizmos.DrawSphere(eyePosition + transform.right * 0.05f, 0.05f);
        Gizmos.DrawSphere(eyePosition + -transform.right * 0.05f, 0.05f);

        var halfFov = FOV / 2;
        var treeStep = FOV / 12f;

        Gizmos.color = Color.magenta;

        for (var i = 0; i < 2; i++)
        {
            // A local angle of 90 degrees points forward along z, so for an FOV of 90 the edge
            // rays sit at 45 and 135 degrees.
            var angle = (90f - halfFov + FOV * i) * Mathf.Deg2Rad;
            var m = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            m = checker.TransformDirection(m);
            Gizmos.DrawRay(eyePosition, m * range);
        }

        for (var i = 0; i < 12; i++)
        {
            // Twelve chords of FOV/12 each, drawn at range, approximate the outer arc of the cone.
            var angle = (90f - halfFov + treeStep * i) * Mathf.Deg2Rad;
            var innerPoint = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            innerPoint = checker.TransformDirection(innerPoint) * range;

            angle = (90f - halfFov + treeStep * (i + 1)) * Mathf.Deg2Rad;
            var outerPoint = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            outerPoint = checker.TransformDirection(outerPoint) * range;

            Gizmos.DrawLine(eyePosition + innerPoint, eyePosition + outerPoint);
        }

        if (target)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(eyePosition, lastKnownPosition);
            Gizmos.DrawSphere(lastKnownPosition, 0.25f);

            // Calling CheckForPlayer here also updates lastKnownPosition when it succeeds.
            Gizmos.color = CheckForPlayer() ? Color.green : Color.red;
            Gizmos.DrawLine(eyePosition, target.position);
        }
    }
}
