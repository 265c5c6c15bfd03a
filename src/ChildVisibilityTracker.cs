/*
 * Combines the visibility of many child VisibilityNotifier components into one pair of events.
 * OnVisible fires when the first child becomes visible, and OnInvisible fires when the last
 * visible one stops. Children are gathered in Awake and subscribed only while this component is
 * enabled. A clamped counter tracks how many of them are visible now.
 */
using MackySoft.SerializeReferenceExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class ChildVisibilityTracker : MonoBehaviour
{
    public VisibilityNotifier[] children;
    public UnityEvent OnVisible;
    public UnityEvent OnInvisible;
    private int _visibleChildren;

    public int visibleChildren
    {
        get { return _visibleChildren; }
        private set
        {
            // Clamped to the range 0 to children.Length, so extra invisible callbacks cannot drive
            // the count below zero.
            _visibleChildren = Mathf.Clamp(value, 0, children.Length);
        }
    }

    private void Awake()
    {
        children = GetComponentsInChildren<VisibilityNotifier>();
    }

    private void OnEnable()
    {
        foreach (VisibilityNotifier c in children)
        {
            c.OnVisible   += OnVisibleCallBack;
            c.OnInvisible += OnInvisibleCallBack;
        }
    }

    private void OnDisable()
    {
        foreach (VisibilityNotifier c in children)
        {
            c.OnVisible   -= OnVisibleCallBack;
            c.OnInvisible -= OnInvisibleCallBack;
        }
    }

    private void OnBecameVisible()
    {
        OnVisible.Invoke();
    }

    private void OnBecameInvisible()
    {
        OnInvisible.Invoke();
    }

    private void OnVisibleCallBack()
    {
        visibleChildren++;
        // Only the step from 0 to 1 raises OnVisible; a second visible child just raises the
        // count.
        if (visibleChildren == 1)
        {
            OnBecameVisible();
        }
    }

    private void OnInvisibleCallBack()
    {
        visibleChildren--;
        if (visibleChildren == 0)
        {
            OnBecameInvisible();
        }
    }
}
