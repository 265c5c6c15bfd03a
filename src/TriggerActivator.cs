/*
 * Raises the Enter and Exit UnityEvents when colliders pass through this trigger. Both events are
 * filtered by the tag list, and Enter can also match by layer mask.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerActivator : MonoBehaviour
{
    public bool useTags = true;
    public List<string> tags = new List<string>() { "Player" };
    public LayerMask layermask;

    public UnityEvent Enter;
    public UnityEvent Exit;

    private float lockTime = 0.5f;
    public bool useLock = false;

    /// <summary>
    /// True for the first lockTime seconds (0.5) after the level loads; Enter honours it only when
    /// useLock is set.
    /// </summary>
    private bool locked
    {
        get { return Time.timeSinceLevelLoad < lockTime; }
    }

    private bool ValidTag(string t)
    {
        // An empty tag list accepts every tag.
        if (tags.Count == 0)
            return true;

        return tags.Contains(t);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (locked && useLock)
        {
            return;
        }

        if (useTags && ValidTag(other.tag))
        {
            Enter.Invoke();
            return;
        }

        // A collider on layer 8 gives bit 256, which is then tested against the mask.
        int bitMask = 1 << other.gameObject.layer;
        bool inLayerMask = (bitMask & layermask) != 0;

        if (inLayerMask)
            Enter.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        if (locked)
            return;

        if (ValidTag(other.tag))
            Exit.Invoke();
    }
}
