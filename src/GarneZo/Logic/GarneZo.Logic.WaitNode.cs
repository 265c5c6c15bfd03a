/*
 * Passes each signal change on to the normal signal source handling after waitTime seconds, one
 * coroutine per change; with interruptDelayOnChange, a new change cancels pending delays so only
 * the latest one lands.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace GarneZo.Logic
{

public class WaitNode : SimpleMechanism
{
    public float waitTime = 1;
    public bool interruptDelayOnChange;

    public override void SetSignal(bool targetState)
    {
        if (interruptDelayOnChange)
            StopAllCoroutines();
        StartCoroutine(DelaySignal(targetState));
    }

    IEnumerator DelaySignal(bool targetState)
    {
        yield return new WaitForSeconds(waitTime);
        base.SetSignal(targetState);
    }
}

}
