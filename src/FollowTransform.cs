/*
 * Each frame places this object at a followed position plus offset, preferring the player when
 * followPlayer is set and a player instance exists.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
    public Transform followThisTransform;
    public Vector3 offset;
    public bool followPlayer;
    Vector3 curPos;

    private void Update()
    {
        if (followPlayer && Player.Instance)
        {
            curPos = Player.Instance.transform.position; ;
        }
        else if (followThisTransform)
        {
            curPos = followThisTransform.transform.position;
        }
        // With neither source present, curPos keeps its last value, which starts at zero.
        transform.position = new Vector3((curPos.x) + offset.x, (curPos.y) + offset.y, (curPos.z) + offset.z);
    }
}
