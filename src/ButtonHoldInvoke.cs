/*
 * Turns a held button into auto-repeat: after ClickDown, Update counts roughly half a second, then
 * invokes onRepeat every repeatRate seconds until ClickUp or the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonHoldInvoke : MonoBehaviour
{
    public UnityEvent onRepeat;
    public float repeatRate = 0.05f;

    float t;
    bool clicked;

    private void Update()
    {
        if (clicked)
        {
            // Nothing fires during the first half second, so a release before then produces no
            // invoke at all.
            if (t <= 0.5f)
            {
                t += 1 * Time.deltaTime;
            }
            else
            {
                clicked = false;
                InvokeRepeating("RepeatMethod", 0, repeatRate);
            }
        }
    }

    public void ClickDown()
    {
        t = 0;
        clicked = true;
    }

    public void ClickUp()
    {
        clicked = false;
        CancelInvoke("RepeatMethod");
    }

    private void OnDisable()
    {
        ClickUp();
    }

    void RepeatMethod()
    {
        onRepeat.Invoke();
    }
}
