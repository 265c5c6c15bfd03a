/*
 * Snaps each child down onto the first terrainMask collider below it; children with nothing below
 * keep their place and are listed only in spawnPointPrefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPointCreator : MonoBehaviour
{
    public List<Transform> spawnPoints;
    public List<GameObject> spawnPointPrefabs = new List<GameObject>();
    public LayerMask terrainMask;
    private RaycastHit camHit;
    public Transform tempPos;

    public void CreateSpawnPoints()
    {
        foreach (Transform child in gameObject.transform)
        {
            spawnPointPrefabs.Add(child.gameObject);
            tempPos = child.transform;
            if (Physics.Raycast(tempPos.position, Vector3.down, out camHit, Mathf.Infinity, terrainMask))
            {
                // tempPos is the child's own Transform, so this moves the child itself.
                tempPos.position = camHit.point;
                spawnPoints.Add(tempPos);
            }
        }
    }

}
