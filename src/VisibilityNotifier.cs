/*
 * Forwards this renderer's visibility changes to the OnVisible and OnInvisible delegates, when
 * they are set.
 */
using UnityEngine;

public class VisibilityNotifier : MonoBehaviour
{
    public System.Action OnVisible;
    public System.Action OnInvisible;

    private void OnBecameVisible()
    {
        OnVisible?.Invoke();
    }

    private void OnBecameInvisible()
    {
        OnInvisible?.Invoke();
    }
}
