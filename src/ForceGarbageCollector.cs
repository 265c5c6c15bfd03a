/*
 * Exposes two public methods that only raise the matching EventHandler garbage-collection events.
 */
using UnityEngine;

public class ForceGarbageCollector : MonoBehaviour
{
    public void CollectGarbage()
    {
        EventHandler.OnCollectGarbage();
    }

    public void TryCollectGarbage()
    {
        EventHandler.OnTryCollectGarbage();
    }
}
