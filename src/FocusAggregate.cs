/*
 * Tests whether a checker is near a target and inside the target's facing cone, and scores each
 * test from 0 to 1. WithinFocus runs the angle test only when the distance test passes, and
 * totalAggregate adds both scores for a range of 0 to 2. A limit of zero skips its test and leaves
 * its score unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class FocusAggregate
{
    [SerializeField]
    int _interactDistance = 1;
    [SerializeField]
    int interactionAngle = 90;

    [SerializeField]
    AxisCheckType distanceAxes;
    [SerializeField, Range(0f,1f)]
    float distanceScore;
    [SerializeField]
    AxisCheckType angleAxes;
    [SerializeField, Range(0f, 1f)]
    float angleScore;

    public int interactDistance
    {
        get
        {
            return _interactDistance;
        }
    }

    public float totalAggregate
    {
        get
        {
            return distanceScore + angleScore;
        }
    }

    public bool WithinFocus(Transform checker, Transform target)
    {
        return (this.ValidDistance(checker, target) && this.ValidAngle(checker, target));
    }

    private bool ValidDistance(Transform checker, Transform target)
    {
        if (interactDistance == 0)
        {
            return true;
        }
        float distNow = Vector3.Distance(checker.position, target.position);
        // The score falls from 1 at zero distance to 0 at the limit: a limit of 4 and a distance
        // of 1 give 0.75.
        distanceScore = Mathf.InverseLerp(interactDistance, 0.0f, distNow);
        return (distNow < this.interactDistance);
    }

    private bool ValidAngle(Transform checker, Transform target)
    {
        if (interactionAngle == 0)
        {
            return true;
        }
        // Compares the target's forward with the direction to the checker, both flattened to XZ,
        // so height is ignored.
        Vector3 vector = checker.position - target.position;
        Vector2 from = new Vector2(target.forward.x, target.forward.z);
        Vector2 to = new Vector2(vector.x, vector.z);
        float ang = Mathf.Abs(Vector2.Angle(from, to));
        angleScore = Mathf.InverseLerp(interactionAngle, 0.0f, ang);
        return (ang < this.interactionAngle || interactionAngle == 0);
    }
}
