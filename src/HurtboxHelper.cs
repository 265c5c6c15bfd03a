/*
 * Forwards a child mesh's visibility callbacks to its Hurtbox's hit subscription.
 */
using UnityEngine;

public class HurtboxHelper : MonoBehaviour
{
    internal Hurtbox hurtbox;

    private void OnBecameVisible()
    {
        hurtbox.OnBecameVisible();
    }

    private void OnBecameInvisible()
    {
        hurtbox.OnBecameInvisible();
    }
}
