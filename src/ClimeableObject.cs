using UnityEngine;

/// <summary>
/// Ladder the player can climb. While the player is inside its trigger it is the static
/// activeLadder; the climbing line runs up transform.up from segmentBottom for segmentLength, and
/// top and bottom are the poses the player is released to at either end.
/// </summary>
public class ClimeableObject : MonoBehaviour
{
    public static ClimeableObject activeLadder;

    public Transform top;
    public Transform bottom;

    /// <summary>
    /// Start of the climbing line, in this object's local space.
    /// </summary>
    public Vector3 segmentBottom;
    public float segmentLength = 3f;

    private int playerColliders;

    private Vector3 SegmentStart => transform.TransformPoint(segmentBottom);

    /// <summary>
    /// Projects point onto the climbing line. onSegmentState is 0 on the line, otherwise the
    /// signed distance past its end: negative below the bottom, positive above the top.
    /// </summary>
    public Vector3 ClosestPointOnLadderSegment(Vector3 point, out float onSegmentState)
    {
        Vector3 start = SegmentStart;
        Vector3 up = transform.up;
        float along = Vector3.Dot(point - start, up);

        if (along < 0f)
        {
            onSegmentState = along;
            return start;
        }
        if (along > segmentLength)
        {
            onSegmentState = along - segmentLength;
            return start + up * segmentLength;
        }

        onSegmentState = 0f;
        return start + up * along;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerColliders++;
        activeLadder = this;
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerColliders = Mathf.Max(0, playerColliders - 1);
    }

    /// <summary>
    /// The ladder stays active while it is being climbed, even when the release pose lies outside
    /// the trigger; it is let go once the player is out of the trigger and off the ladder.
    /// </summary>
    void Update()
    {
        if (activeLadder != this || playerColliders > 0)
            return;

        bool climbing = PlayerInfo.player && PlayerInfo.playerState == States.Climbing;
        if (!climbing)
            activeLadder = null;
    }

    void OnDisable()
    {
        playerColliders = 0;
        if (activeLadder == this)
            activeLadder = null;
    }
}
