/*
 * Holds serializable data for spawning loot and for costs, alongside an empty GenericSpawner
 * component. ResourceSpawnPoint turns a local point into a world position and rotation and asks
 * each ItemDrop to spawn around it. ItemDrop first snaps that position onto nearby ground, then
 * rolls its chance. On success it either credits the player directly or instantiates its prefab
 * the rolled number of times.
 */
using UnityEngine;

public class GenericSpawner : MonoBehaviour
{
}

[System.Serializable]
public class ResourceSpawnPoint
{
    public float         radius    = 0.5f;
    public Vector3       spawnPoint      = Vector3.zero;
    public Vector3       spawnRotation   = Vector3.zero;
    public Color         debugColor = Color.white;
    [Range(0f, 360f)][SerializeField] int randomRotation = 0;
    public float spawnYOffset = 0.5f;
    [Stem.SoundID]
    public Stem.ID       sound;
    public ItemDrop[]    spawnedResources = new ItemDrop[0];

    public void SpawnResources(Transform t, bool forceSuccess = false)
    {
        // spawnPoint is local to t and is then lifted by spawnYOffset along world up; spawnPoint
        // (0,0,1) with offset 0.5, on an unrotated t at the origin, gives (0,0.5,1).
        Vector3 realSpawnPos    = t.TransformPoint(spawnPoint) + (Vector3.up * spawnYOffset);
        Quaternion realRotation = Quaternion.Euler(t.eulerAngles + spawnRotation);

        foreach (ItemDrop resourceToSpawn in spawnedResources)
        {
            // randomRotation is an integer slider value passed on as the rotation variance in
            // degrees.
            resourceToSpawn.SpawnDrops(realSpawnPos, radius, realRotation, randomRotation,
                                       forceSuccess);
        }
    }
}

[System.Serializable]
public class ResourceSpawnInfo
{
    public GameObject resource;
    public int amount = 1;
}

[System.Serializable]
public class Cost
{
    public Scriptable_Resource resource;
    public int amount;
    public int maxAmount;
    public TMPro.TextMeshProUGUI text;
    public UnityEngine.UI.Image container;
}

[System.Serializable]
public class ItemDrop
{
    public ItemAwardType awardType;
    public GameObject    itemPrefab;
    public Scriptable_Resource resource;
    [Range(0f, 1f)] public float      dropChance = 1.00F;
    public  Vector2Int          dropRange  = new(0, 3);

    public void SpawnDrops(Vector3 spawnPos = default, float spawnRadius = 0f, Quaternion spawnRot = default,
                           float rotationVariance = 0f, bool forceSuccess = false)
    {
        spawnPos = PreventUnderTerrainSpawn(spawnPos);

        if (DropChanceSucceeded() || forceSuccess)
        {
            // Integer Random.Range excludes its maximum, so the +1 matters: dropRange (0,3) yields
            // 0, 1, 2 or 3.
            int amountToSpawn = UnityEngine.Random.Range(dropRange.x, dropRange.y + 1); // Inclusive
            if (awardType == ItemAwardType.GiveDirectlyToPlayer)
            {
                Player.Instance.playerRecources.AddResource(resource, amountToSpawn, true);
            }
            else
            {
                for (int i = 0; i < amountToSpawn; i++)
                {
                    // Each copy gets its own offset inside a sphere of spawnRadius and its own
                    // Euler jitter of up to rotationVariance degrees.
                    Vector3    itemSpawnPos = spawnPos + UnityEngine.Random.insideUnitSphere * spawnRadius;
                    Quaternion itemRotation = Quaternion.Euler(spawnRot.eulerAngles + UnityEngine.Random.insideUnitSphere*rotationVariance);

                    GarbageManager.InstantiateDestructible(itemPrefab, itemSpawnPos, itemRotation);
                }
            }
        }
    }

    private Vector3 PreventUnderTerrainSpawn(Vector3 spawnPos)
    {
        if (Terrain.activeTerrain == null)
        {
            return spawnPos;
        }

        return SpawnPosition(spawnPos);
    }

    private float DistanceToPointOnTerrain(int terrainIndex, Vector3 point, out Vector3 terrainPos)
    {
        TerrainCollider tCollider = Terrain.activeTerrains[terrainIndex].GetComponent<TerrainCollider>();
        terrainPos = tCollider.ClosestPointOnBounds(point);
        return Vector3.Distance(point, terrainPos);
    }

    private Vector3 SpawnPosition(Vector3 pos)
    {
        // The ray starts one unit above pos and is 2 units long, so it only finds ground between
        // one unit above and one unit below pos. With pos.y at 5 and ground at 4.5, the item moves
        // to y 5.5.
        Ray ray = new(pos + Vector3.up, Vector3.down);
        var layer =
            LayerMask.GetMask("Default", "Ground", "Terrain", "Obsctale", "Construct", "ConstructIgnore",
                              "Decoration", "DecorationIgnore");
        if (Physics.Raycast(ray, out RaycastHit hit, 2f, layer))
        {
            pos = hit.point + Vector3.up;
        }

        return pos;
    }

    private bool DropChanceSucceeded()
    {
        // Range(0, 101) rolls an integer from 0 to 100; a dropChance of 0.5 passes on rolls 0 to
        // 50, which is 51 of the 101 values.
        return (UnityEngine.Random.Range(0, 101) <= dropChance * 100f);
    }
}
