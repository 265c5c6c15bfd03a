/*
 * Raises inspector-assigned UnityEvents whenever any collider enters or leaves this trigger, with
 * no filtering.
 */
using UnityEngine;
using UnityEngine.Events;
using Stem;

public class TriggerEventZone : MonoBehaviour
{
    public UnityEvent triggerEnter, triggerExit;

    private void OnTriggerEnter(Collider other)
    {
        triggerEnter.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        triggerExit.Invoke();
    }
}
