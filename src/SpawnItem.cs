/*
 * Places pickups at random child points of spawnPositions. Awake collects every child transform as
 * free. LoadSpawns then picks one free point per pickup and spawns a random prefab there under
 * spawningParent. It moves that point from the free list to the taken list, so no point is used
 * twice.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnItem : MonoBehaviour
{
    public int maxSpawnAmount;
    public int curSpawnAmount;

    public float spawnTimer;
    int listLength;


    public Transform spawningParent;
    public Transform spawnPositions;
    public List<Transform> availableSpawnPoints;
    public List<Transform> takenSpawnPoints;

    public GameObject[] pickupPrefab;

    private void Awake()
    {
        listLength = spawnPositions.childCount;
        availableSpawnPoints = new List<Transform>();

        for (int i = 0; i < listLength; i++)
        {
          Transform p = spawnPositions.transform.GetChild(i).transform;
          availableSpawnPoints.Add(p);
        }
    }

    public void LoadSpawns(int loadCount)
	{
        curSpawnAmount = loadCount;
        for (int i = 0; i < curSpawnAmount; i++)
        {
            // Integer Random.Range excludes the upper bound, here the count of points not yet
            // taken; e.g. 5 points with 2 taken picks an index from 0 to 2.
            int randomPos = Random.Range(0, (listLength - takenSpawnPoints.Count));
            int randomPrefab = Random.Range(0, pickupPrefab.Length);
            Instantiate(pickupPrefab[randomPrefab], availableSpawnPoints[randomPos].position, availableSpawnPoints[randomPos].rotation, spawningParent);
            takenSpawnPoints.Add(availableSpawnPoints[randomPos]);
            availableSpawnPoints.RemoveAt(randomPos);
        }
    }
}
