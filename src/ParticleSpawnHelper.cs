/*
 * Serializable settings for spawning one particle system at a local offset from a transform, or at
 * the player's primary weapon hit point.
 */
using UnityEngine;

[System.Serializable]
public class ParticleSpawnHelper
{
    public bool childToParent = false;
    public bool spawnAtWeapon;
    public bool debug = true;
    public Color debugColor = Color.white;
    public Vector3 position;
    public ParticleSystem particles;

    public ParticleSystem SpawnRelativeTo(Transform t)
    {
        // The position is local to t, so (0,1,0) lands one unit along t's up axis and follows its
        // scale.
        Vector3 multipliedPosition = t.TransformPoint(position);
        Transform parent = childToParent ? t : null;

        if (spawnAtWeapon)
        {
            multipliedPosition = PlayerInfo.primaryWeapon.hitSpawn.position;
        }

        return GameObject.Instantiate(particles, multipliedPosition, t.rotation, parent);
    }

    public ParticleSystem SpawnAtPosition(Vector3 pos)
    {
        return GameObject.Instantiate(particles, pos, Quaternion.identity);
    }
}
