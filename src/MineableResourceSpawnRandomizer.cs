/*
 * Spawns resource objects at random child points of a holder transform. Each spawn uses either one
 * prefab or a prefab picked from rolled percentage pools. Points move from the available list to
 * the taken list when something spawns there, and back when the spawned resource reports its
 * despawn. In Replenish mode the spawner listens to a game clock event, chosen from the respawn
 * time, and adds spawnPerTick objects once nextRespawn has passed. At start it adds one spawn for
 * each whole respawn period that elapsed while the level was closed. Save writes the taken points
 * under the spawner's world position; Load rebuilds them, or fills up to maxAmount when no record
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MineableResourceSpawnRandomizer : MonoBehaviour
{
    public RandomlySpawnedResource resourcePrefab;

    public bool useResourcePool;

    public ResourcePool[] resourcePool;

    /// <summary>
    /// Counts spawns per prefab name made by SpawnResource. It exists only when pools are used, and
    /// ToString reads it.
    /// </summary>
    public Dictionary<string, int> amountFromPools;

    public bool saveObjects;

    public Transform spawnedObjectHolder;

    public Transform spawnTransformHolder;

    /// <summary>
    /// The lists work as a pair: spawning moves a point from available to taken, and
    /// OnResourceDespawned moves it back.
    /// </summary>
    private List<Transform> availablePositions, takenPositions;

    public GizmoType gizmoType;

    public SpawnBehaviour behaviour;

    /// <summary>
    /// maxAmount caps the number of taken points; spawnPerTick is how many spawns each clock-driven
    /// respawn attempts.
    /// </summary>
    public int maxAmount, spawnPerTick;

    public TimeData respawnTime;

    public TimeData nextRespawn;

    private TimeUnit updateFrequency;

    public bool debugSaveInfo;

    public int currentAmount
    {
        get { return takenPositions.Count; }
    }
    
    private void Awake()
    {
        // Positions are gathered before the save and load handlers are attached, because Load
        // reads availablePositions.
        GetAllPositions();

        if (useResourcePool)
        {
            amountFromPools = new Dictionary<string, int>();
        }

        HandleSubscriptions();
    }

    private void Start()
    {
        if (behaviour == SpawnBehaviour.Replenish)
        {
            // Only Replenish hooks the clock, but the catch-up spawn below runs for every
            // behaviour.
            UpdateCheckFrequency();
        }

        SpawnItemsSinceTimePassed();
    }

    private void SpawnItemsSinceTimePassed()
    {
        if (SaveManager.activeSave == null) 
        {
            return;
        }

        if (!SaveManager.activeSave.levels.ContainsKey(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)) 
        {
            return;
        }

        // A respawn year of 9000 or more also turns off catch-up spawning.
        if (respawnTime.year >= 9000 || respawnTime.timeInDays <= 0)
        {
            return;
        }

        // Days elapsed since the saved exit time of the current scene.
        float timeSinceLastExited = TimeData.currentTime.timeInDays - SaveManager.activeSave.levels
            [UnityEngine.SceneManagement.SceneManager.GetActiveScene().name].timeLevelExited.timeInDays;

        int amountToRespawn = 0;
        // Counts whole respawn periods elapsed while the level was closed. For example, 5 days
        // away with a 2-day period gives 2 spawns. Zero or negative periods return early above.
        while (timeSinceLastExited > 0)
        {
            timeSinceLastExited -= respawnTime.timeInDays;

            if (timeSinceLastExited >= 0)
            {
                amountToRespawn++;
            }
        }

        // The requested count is clamped inside SpawnResource by free points and by maxAmount.
        SpawnResource(amountToRespawn);
    }

    private void OnDestroy()
    {
        HandleUnsubscriptions();
        StopRespawnChecks();
    }

    private void HandleSubscriptions()
    {
        EventHandler.SaveResources += Save;
        EventHandler.LoadResources += Load;
    }

    private void HandleUnsubscriptions()
    {
        EventHandler.SaveResources -= Save;
        EventHandler.LoadResources -= Load;
    }

    private void GetAllPositions()
    {
        // GetComponentsInChildren returns the holder itself and all active descendants, nested
        // ones included, so only the holder is removed.
        availablePositions = spawnTransformHolder.GetComponentsInChildren<Transform>().ToList();

        if (availablePositions.Contains(spawnTransformHolder))
        {
            availablePositions.Remove(spawnTransformHolder);
        }

        takenPositions = new List<Transform>();
    }

    private void SpawnResource(int numberToRespawn)
    {
        // Asking for 5 spawns with 3 free points runs 3 iterations.
        numberToRespawn = numberToRespawn > availablePositions.Count ? availablePositions.Count : numberToRespawn;
        for (int i = 0; i < numberToRespawn; i++)
        {
            // Stops as soon as the taken count reaches maxAmount.
            if (currentAmount == maxAmount || availablePositions.Count == 0)
            {
                break;
            }

            // The position is taken before the pool roll. If no pool range matches the roll, the
            // spot is released again and stays available.
            int posInd = Random.Range(0, availablePositions.Count);
            Transform pos = availablePositions[posInd];
            takenPositions.Add(pos);

            if (!useResourcePool)
            {
                RandomlySpawnedResource newSpawn = Instantiate(resourcePrefab, pos.position, pos.rotation,
                    spawnedObjectHolder);
                newSpawn.controller = this;
                newSpawn.spawnTransform = pos;
            }
            else
            {
                // The roll is 1 to 100 and each range includes its minimum but not its maximum.
                // With the default range of 1 to 100, rolls 1 to 99 match and a roll of 100
                // matches nothing.
                int randomNum = Random.Range(1, 100 + 1);
                bool spawned = false;

                for (int j = 0; j < resourcePool.Length; j++)
                {
                    // A counter entry is created for every pool before testing the roll.
                    if (!amountFromPools.ContainsKey(resourcePool[j].resourcePrefab.name))
                    {
                        amountFromPools.Add(resourcePool[j].resourcePrefab.name, 0);
                    }

                    // Every pool whose range contains the roll spawns, so overlapping ranges place
                    // more than one object on the same point.
                    if (randomNum >= resourcePool[j].minSpawnChance && randomNum < resourcePool[j].maxSpawnChance)
                    {
                        amountFromPools[resourcePool[j].resourcePrefab.name] += 1;
                        RandomlySpawnedResource newSpawn = Instantiate(resourcePool[j].resourcePrefab, pos.position, pos.rotation,
                            spawnedObjectHolder);
                        newSpawn.controller = this;
                        newSpawn.spawnTransform = pos;
                        // Giving the object the prefab's name drops the "(Clone)" suffix that
                        // Instantiate adds.
                        newSpawn.name = resourcePool[j].resourcePrefab.name;
                        spawned = true;
                    }
                }

                if (!spawned)
                {
                    takenPositions.Remove(pos);
                    continue;
                }
            }

            availablePositions.RemoveAt(posInd);
        }
    }
    
    public void OnResourceDespawned(Transform t)
    {
        if (takenPositions.Contains(t))
        {
            takenPositions.Remove(t);
        }

        if (!availablePositions.Contains(t))
        {
            availablePositions.Add(t);
        }

        // nextRespawn is reset only once it has passed, so several despawns within one period do
        // not keep pushing it back.
        if (TimeData.currentTime > nextRespawn)
        {
            nextRespawn = TimeData.currentTime + respawnTime;
        }
    }

    private void UpdateCheckFrequency()
    {
        updateFrequency = TimeData.GetUpdateFrequency(respawnTime, nextRespawn);

        // All earlier subscriptions are cleared first so that the handler is attached to at most
        // one clock event. Minute maps to the half-hour event, and any other unit leaves it
        // unsubscribed.
        StopRespawnChecks();

        switch (updateFrequency)
        {
            case TimeUnit.Year:
                TOD_Time.OnYear += CheckForRespawn;
                break;
            case TimeUnit.Month:
                TOD_Time.OnMonth += CheckForRespawn;
                break;
            case TimeUnit.Day:
                TOD_Time.OnDay += CheckForRespawn;
                break;
            case TimeUnit.Hour:
                TOD_Time.OnHour += CheckForRespawn;
                break;

            case TimeUnit.Minute:
                TOD_Time.OnHalfHour += CheckForRespawn;
                break;
        }
    }

    #region SAVING & LOADING
    private void CheckForRespawn()
    {
        if (TimeData.currentTime > nextRespawn)
        {
            Respawn();
        }
        else
        {
            // When a respawn is not yet due, the listened-to event is chosen again from the
            // current nextRespawn.
            UpdateCheckFrequency();
        }
    }

    private void Respawn()
    {
        SpawnResource(spawnPerTick);
        // The next respawn is scheduled from now. The clock subscription is left on its current
        // event.
        nextRespawn = TimeData.currentTime + respawnTime;
    }

    private void StopRespawnChecks()
    {
        // Removing a handler that is not subscribed has no effect in C#, so clearing all five
        // events is harmless.
        TOD_Time.OnYear -= CheckForRespawn;
        TOD_Time.OnMonth -= CheckForRespawn;
        TOD_Time.OnDay -= CheckForRespawn;
        TOD_Time.OnHour -= CheckForRespawn;
        TOD_Time.OnHalfHour -= CheckForRespawn;
    }

    //SAVING AND LOADING
    private void Save()
    {
        RandomResourceControllerSaveData saveData = PositionsToSave();
        // Overwrites any earlier entry for this spawner's world position.
        SaveManager.worldResourceData.randomResources[saveData.ID] = saveData.takenPositions;
    }

    private void Load()
    {
        SerializableVector3 id = new SerializableVector3(transform.position);

        if (SaveManager.worldResourceData.randomResources.ContainsKey(id))
        {
            foreach (SerializableVector3 savedPos in SaveManager.worldResourceData.randomResources[id])
            {
                foreach (Transform pos in availablePositions)
                {
                    SerializableVector3 posID = new SerializableVector3(pos.position);

                    // Each saved position claims at most one matching point, because of the break
                    // below. Saved positions with no matching free point are skipped.
                    if (posID.IsEqualTo(savedPos))
                    {
                        takenPositions.Add(pos);
                        availablePositions.Remove(pos);

                        RandomlySpawnedResource spawn = null;

                        if (!useResourcePool)
                        {
                            spawn = resourcePrefab;
                        }
                        else
                        {
                            // The load roll uses 0..100 with inclusive ranges, unlike
                            // SpawnResource, so a pooled type may differ from the one that was
                            // saved. If nothing matches, the position is returned to the free
                            // list.
                            int randomNum = Random.Range(0, 100 + 1);

                            for (int j = 0; j < resourcePool.Length; j++)
                            {
                                if (randomNum >= resourcePool[j].minSpawnChance && randomNum <= resourcePool[j].maxSpawnChance)
                                {
                                    spawn = resourcePool[j].resourcePrefab;
                                }
                            }
                        }

                        if (!spawn)
                        {
                            takenPositions.Remove(pos);
                            availablePositions.Add(pos);
                            break;
                        }

                        // Loaded spawns are not added to amountFromPools, and they keep the
                        // "(Clone)" name.
                        RandomlySpawnedResource newSpawn = Instantiate(spawn, pos.position, pos.rotation,
                            spawnedObjectHolder);
                        newSpawn.controller = this;
                        newSpawn.spawnTransform = pos;

                        break;
                    }
                }
            }
        }
        else
        {
            // With no saved record, the spawner fills up to maxAmount, limited by the free points.
            SpawnResource(maxAmount);
        }

        if (EventHandler.UnsubAfterLoad)
        {
            EventHandler.LoadResources -= Load;
        }
    }

    public RandomResourceControllerSaveData PositionsToSave()
    {
        List<SerializableVector3> posList = new List<SerializableVector3>();

        foreach (Transform pos in takenPositions)
        {
            // The Unity null check skips spawn points whose transforms have been destroyed.
            if (pos)
            {
                posList.Add(new SerializableVector3(pos.position));
            }
        }

        return new RandomResourceControllerSaveData(new SerializableVector3(transform.position), posList);
    }

    private void PrintSaveData()
    {
        SerializableVector3 id = new SerializableVector3(transform.position);
        if (SaveManager.worldResourceData.randomResources.ContainsKey(id))
        {
            List<SerializableVector3> posList = SaveManager.worldResourceData.randomResources[id];

            // Debug helper that logs the stored positions for this spawner's key.
            Debug.LogFormat("{0} has {1} saved elements", name, posList.Count);

            foreach (SerializableVector3 pos in posList)
            {
                Debug.LogFormat("Saved Pos: {0}", pos.ToString("F2"));
            }
        }
        else
        {
            Debug.LogFormat("{0} has no save information", name);
        }
    }
    #endregion

    public override string ToString()
    {
        string s = string.Format("{0}\n", name);

        if (!useResourcePool)
        {
            return s;
        }

        // Pool counts are appended one after another, without separators between entries.
        foreach (string key in amountFromPools.Keys)
        {
            s += string.Format("{0} has {1} instances", key, amountFromPools[key]);
        }

        return s;
    }
}

/// <summary>
/// A prefab and the roll range that selects it; the defaults cover 1 to 100.
/// </summary>
[System.Serializable]
public class ResourcePool
{
    public RandomlySpawnedResource resourcePrefab;

    public float maxSpawnChance = 100, minSpawnChance = 1;
}
