/*
 * Periodically finds colliders on occlusionLayers around the occludee or between it and the main
 * camera. The occludee is the player unless one is assigned. Three shapes are available: a box
 * overlap around the occludee, a box cast toward the camera, or a sphere cast toward the camera.
 * Update runs a check at most once every checkFrequency seconds. Each check refills
 * occludersThisFrame, raises EventHandler.OnAggregateOcclude, and then drops from unoccluders
 * every Occluder that has reached Construct.opaqueValue. Gizmos draw the chosen shape.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class PlayerOcclusionHandler : MonoBehaviour
{
    /// <summary>
    /// Seconds between checks; 0.25 allows at most four checks a second.
    /// </summary>
    [SerializeField]
    private float checkFrequency = 0.25f;
    [SerializeField]
    private Transform occludee;
    [SerializeField]
    private LayerMask occlusionLayers = 0;
    public Vector3 boxPos = Vector3.zero;
    public Vector3 boxSize = Vector3.one;

    public Vector3 sCastOffset = Vector3.zero;
    public float radius = 2;
    public int sCastDistance = 10;

    [SerializeField]
    private OccluderShape shape = OccluderShape.Box;

    public Mesh cubeMesh;
    public bool angledBox;
    public Vector3 bCastOffset;
    public Vector3 bCastSize;
    public float bCastDistance = 10;

    /// <summary>
    /// The Box offset is applied in world space, while the cast offsets are rotated by the camera
    /// so they follow the view. For example, a bCastOffset of (1,0,0) points along the camera's
    /// right.
    /// </summary>
    Vector3 combinedPos
    {
        get
        {
            Vector3 offset = Vector3.zero;
            switch (shape)
            {
                case OccluderShape.Box:
                    offset = boxPos;
                    break;
                case OccluderShape.BoxCast:
                    offset = Camera.main.transform.TransformDirection(bCastOffset);
                    break;
                case OccluderShape.SphereCast:
                    offset = Camera.main.transform.TransformDirection(sCastOffset);
                    break;
            }
            return occludee.position + offset;
        }
    }
    /// <summary>
    /// Zero for SphereCast; OverlapBox and the BoxCast gizmo rays read this.
    /// </summary>
    Vector3 halfSize
    {
        get
        {
            Vector3 half = Vector3.zero;
            if (shape == OccluderShape.Box)
            {
                 half = boxSize / 2;
            }
            else if (shape == OccluderShape.BoxCast)
            {
                 half = bCastSize / 2;
            }

            return half;
        }
    }
    /// <summary>
    /// Unit vector from combinedPos toward the camera, recomputed from Camera.main on every access.
    /// </summary>
    Vector3 rayDir
    {
        get
        {
            return (Camera.main.transform.position - combinedPos).normalized;
        }
    }

    public enum OccluderShape
    {
        Box,
        BoxCast,
        SphereCast
    }

    /// <summary>
    /// Set in Start, so the most recently started handler is the one referenced.
    /// </summary>
    public static PlayerOcclusionHandler instance;

    public List<Occluder> occluders = new List<Occluder>();
    public List<Occluder> unoccluders = new List<Occluder>();
    public List<Collider> occludersThisFrame = new List<Collider>();
    private float nextCheck;

    void Start()
    {
        instance = this;
        // Falls back to the player when no occludee is assigned in the inspector.
        occludee = (occludee? occludee : Player.Instance.transform);
    }

    void Update()
    {
        PerformOcclusionCheck();
    }

    private void PerformOcclusionCheck()
    {
        // Example: a check at 1.0 sets nextCheck to 1.25, frames at 1.1 and 1.2 return here, and
        // the frame at 1.26 runs a check.
        if (Time.time < nextCheck)
            return;
        else
            nextCheck = Time.time + checkFrequency;
        GetOccluders();
        FadeObjects();
    }
    private void GetOccluders()
    {
        if (shape == OccluderShape.Box)
        {
            // The box uses identity rotation, so it stays world-axis aligned whatever the camera
            // does; this path replaces the list instead of clearing it.
            occludersThisFrame = Physics.OverlapBox(combinedPos, halfSize, Quaternion.identity, occlusionLayers).ToList();
        }
        else if (shape == OccluderShape.BoxCast)
        {
            // Without angledBox, the vertical part is dropped so the box only yaws toward the
            // camera, although the cast still travels along the full rayDir.
            Quaternion bOrientation = Quaternion.LookRotation(angledBox ? rayDir : new Vector3(rayDir.x, 0, rayDir.z));
            RaycastHit[] hits = Physics.BoxCastAll(combinedPos, bCastSize / 2, rayDir, bOrientation, bCastDistance, occlusionLayers);
            ProcessCollidersFromRayCast(hits);
        }
        else if (shape == OccluderShape.SphereCast)
        {
            // The ray starts at combinedPos and points at the camera, so hits are limited to
            // sCastDistance along that line.
            RaycastHit[] hits = Physics.SphereCastAll(new Ray(combinedPos, rayDir), radius , sCastDistance, occlusionLayers);
            ProcessCollidersFromRayCast(hits);
        }
        // Raised after every check, even when no colliders were found.
        EventHandler.OnAggregateOcclude();
    }

    private void ProcessCollidersFromRayCast(RaycastHit[] hits)
    {
        // Cleared and refilled in place, so holders of this list see the new hits.
        occludersThisFrame.Clear();
        foreach (RaycastHit hit in hits)
        {
            occludersThisFrame.Add(hit.collider);
        }
    }

    private void FadeObjects()
    {
        RemoveFinishedUnoccluders();
    }

    /// <summary>
    /// Builds a new list of occluders not yet at the opaque value and swaps it in, which avoids
    /// removing items from the list while iterating it.
    /// </summary>
    private void RemoveFinishedUnoccluders()
    {
        List<Occluder> remaining = new List<Occluder>();
        foreach (Occluder occluder in unoccluders)
        {
            if (!occluder.AtTarget(Construct.opaqueValue))
            {
                remaining.Add(occluder);
            }
        }

        unoccluders = remaining;
    }

    /// <summary>
    /// The cast shapes read Camera.main here, so the gizmos need a main camera whenever an occludee
    /// is set.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (occludee)
        {
            Gizmos.color = Color.red;

            if (shape == OccluderShape.Box)
            {
                Gizmos.DrawWireCube(combinedPos, boxSize);
            }
            else if (shape == OccluderShape.BoxCast)
            {
                if (cubeMesh)
                {
                    // The angled box is centred halfway along the cast and stretched to its
                    // length; with a distance of 10 it sits 5 units toward the camera and is 10
                    // deep.
                    Vector3 pos = combinedPos + (angledBox ? rayDir * (bCastDistance / 2) : Vector3.zero);
                    Quaternion bOrientation = Quaternion.LookRotation(angledBox? rayDir: new Vector3( rayDir.x, 0, rayDir.z));

                    if (angledBox)
                    {
                        Vector3 size = new Vector3(bCastSize.x, bCastSize.y, bCastDistance);
                        Gizmos.DrawWireMesh(cubeMesh, pos, bOrientation, size);
                    }
                    else
                    {
                        // The upright variant shows the start and end boxes joined by four rays
                        // from corners offset along the camera's right and world up.
                        Gizmos.DrawWireMesh(cubeMesh, pos, bOrientation, bCastSize);

                        Gizmos.DrawWireMesh(cubeMesh, pos + rayDir * bCastDistance, bOrientation, bCastSize);
                        Gizmos.DrawRay(combinedPos + Camera.main.transform.right * halfSize.x + Vector3.up * halfSize.y, rayDir * bCastDistance);
                        Gizmos.DrawRay(combinedPos + (-Camera.main.transform.right * halfSize.x) + Vector3.up * halfSize.y, rayDir * bCastDistance);

                        Gizmos.DrawRay(combinedPos + Camera.main.transform.right * halfSize.x + -(Vector3.up * halfSize.y), rayDir * bCastDistance);
                        Gizmos.DrawRay(combinedPos + (-Camera.main.transform.right * halfSize.x) + -(Vector3.up * halfSize.y), rayDir * bCastDistance);
                    }
                }
            }

            else if (shape == OccluderShape.SphereCast)
            {
                // Start and end spheres joined by the centre ray outline the swept volume.
                Gizmos.DrawWireSphere(combinedPos, radius);

                Gizmos.DrawWireSphere(combinedPos + rayDir * sCastDistance, radius);
                Gizmos.DrawRay(combinedPos, rayDir * sCastDistance);
            }
        }
        
    }
}
