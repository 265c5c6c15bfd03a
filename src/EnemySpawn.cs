/*
 * Pairs a spawn transform with the enemy prefab instantiated there.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpawn
{
    public Transform spawnPos;
    public Enemy_Navmesh enemy;
}
