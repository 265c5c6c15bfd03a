/*
 * On Awake, asks each SpawnItem to place its pickups, pairing spawnItems[i] with spawnAmounts[i];
 * spawnAmounts needs at least as many entries as spawnItems.
 */
using UnityEngine;
using Stem;


public class DestructiblesSpawnController : MonoBehaviour
{
    public SpawnItem[] spawnItems;
    public int[] spawnAmounts;

    private void Awake()
    {
        LoadSaveData();
    }

    private void OnDestroy()
    {
    }

    void LoadItems()
	{
        for (int i = 0; i < spawnItems.Length; i++)
        {
            spawnItems[i].LoadSpawns(spawnAmounts[i]);
        }
    }

    void LoadSaveData()
    {
        LoadItems();
    }
}
