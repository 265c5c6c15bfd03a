/*
 * Tells its spawn randomizer, when one is set, that the resource at spawnTransform has despawned.
 */
using UnityEngine;

public class RandomlySpawnedResource : MonoBehaviour
{

    public Transform spawnTransform;
    public MineableResourceSpawnRandomizer controller;

    public void OnDeath()
    {
        if (controller)
        {
            controller.OnResourceDespawned(spawnTransform);
        }
    }
}
