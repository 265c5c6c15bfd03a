/*
 * Snaps fence posts to the ground below their cast points, keeps them a fixed distance apart, then
 * turns the beams and a pointer to match. Awake stores the posts' local start positions as
 * fallbacks. AdjustFence runs PositionAnchors, which raycasts down, clamps heights and moves the
 * posts, relying on SetPostDistance for spacing.
 */
using UnityEngine;

public class FencePositioner : MonoBehaviour
{
    public LayerMask groundMask;
    public float heightVariance = 0.75f;
    public float groundCheckDist = 3.0f;
    public Transform[] castPoints = new Transform[2];
    public Transform[] posts = new Transform[2];
    public Beam[] beams;
    public Transform pointer;
    public float postDistance = 2.357f;
    public Transform buildSettingReaderObject;
    public Vector3[] anchors = new Vector3[2];
    public Vector3[] startPos = new Vector3[2];

    public void Awake()
    {
        for (int i = 0; i < posts.Length; i++)
        {
            startPos[i] = posts[i].localPosition;
        }
    }

    public void AdjustFence()
    {
        foreach (Beam beam in beams)
        {
            PositionAnchors();
        }
    }

    private void PositionAnchors()
    {
        for (int i = 0; i < castPoints.Length; i++)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(castPoints[i].position, Vector3.down), out hit, groundCheckDist, groundMask))
            {
                anchors[i] = hit.point;
            }
            else
            {
                // With no ground hit within groundCheckDist, the post's stored start position,
                // converted to world space, is used.
                anchors[i] = transform.TransformPoint(startPos[i]);
            }

            // Keeps each anchor within heightVariance of the fence's own height: at y=10 with
            // 0.75, a hit at 8.9 becomes 9.25.
            anchors[i].y = Mathf.Clamp(anchors[i].y, transform.position.y - heightVariance, transform.position.y + heightVariance);

            SetPostDistance();
            
            posts[i].position = anchors[i];
            // Raising the cast point to half groundCheckDist above the anchor lets the next
            // raycast start above the ground.
            castPoints[i].position = anchors[i] + (Vector3.up * groundCheckDist / 2f);
            beams[i].RotateToAnchors();
        }

        // Runs after every beam has turned, so the pointer copies the first crossbeam's final
        // rotation.
        pointer.rotation = beams[0].crossBeam.rotation;
    }

    private void SetPostDistance()
    {
        Vector3 vector = anchors[1] - anchors[0];
        // Anchors at (0,0,0) and (4,0,0) with postDistance 2.357 move anchors[1] to (2.357,0,0).
        anchors[1] = anchors[0] + vector.normalized * postDistance;

        buildSettingReaderObject.position = anchors[0] + (vector.normalized * (postDistance / 2f));
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < castPoints.Length; i++)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(castPoints[i].position, 0.125f);
            Gizmos.DrawRay(castPoints[i].position, Vector3.down * groundCheckDist);

            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(anchors[i], 0.125f);
            Gizmos.DrawLine(castPoints[i].position, anchors[i]);
        }
    }
}

[System.Serializable]
public class Beam
{
    public Transform crossBeam;
    public Transform targetAnchor;
    public void RotateToAnchors()
    {
        crossBeam.LookAt(targetAnchor.position);
    }
}
