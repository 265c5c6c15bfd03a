/*
 * Switches the listed behaviours and colliders on when this object's renderer becomes visible and
 * off when it becomes invisible.
 */
using UnityEngine;

public class VisibilityDisabler : MonoBehaviour
{
    public MonoBehaviour[] behaviours;
    public Collider[] colliders;

    private void OnBecameVisible()
    {
        EnableComponents(true);
    }

    private void OnBecameInvisible()
    {
        EnableComponents(false);
    }

    void EnableComponents(bool enable)
    {
        foreach (var bh in behaviours)
            bh.enabled = enable;

        foreach (var cld in colliders)
            cld.enabled = enable;
    }
}
