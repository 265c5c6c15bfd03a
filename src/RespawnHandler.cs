/*
 * Despawns an object, records when, and respawns it once enough in-game time has passed, saving
 * that time per level. The position captured in Awake is the save key. Despawn records the start
 * time and saves it. StartRespawn subscribes CheckForRespawn to the half-hour tick. Load restores
 * the saved time and decides whether the object stays despawned or respawns.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class RespawnHandler : MonoBehaviour
{
    [SerializeField] private TimeData respawnTime = new(0, 0, 3);
    public           bool             saveOnDeath = true;
    public           bool             destroyOnDespawn;
    public           bool             leaveRemains;
    public           UnityEvent       OnDespawn;
    public           UnityEvent       OnRespawn;
    public           UnityEvent       OnLoadDespawn;
    public           UnityEvent       OnLoadRespawn;

    private TimeData             timeStart;
    private TimeData             timeToRespawn => timeStart + respawnTime;


    private Vector3 posID = Vector3.zero;

    public void Awake()
    {
        // Captured once in Awake; moving the object later does not change its save key.
        posID = transform.position;

        // Instantiated copies carry "(Clone)" in their name and never take part in saving or
        // loading.
        if (!gameObject.name.Contains("(Clone)") && saveOnDeath)
        {
            EventHandler.SaveMiscLevelInfo += Save;
            EventHandler.LoadMiscLevelInfo += Load;
        }
    }

    private void OnDestroy()
    {
        EventHandler.SaveMiscLevelInfo -= Save;
        EventHandler.LoadMiscLevelInfo -= Load;
        StopRespawnChecks();
    }


    public void StartRespawn()
    {
        UpdateCheckFrequency();
    }

    private void UpdateCheckFrequency()
    {
        StopRespawnChecks();
        // Removing the handler first means repeated StartRespawn calls leave a single
        // subscription. The tick is a static event, so checks keep running while the object is
        // inactive.
        TOD_Time.OnHalfHour += CheckForRespawn;
    }

    private void StopRespawnChecks()
    {
        TOD_Time.OnHalfHour -= CheckForRespawn;
    }

    private void CheckForRespawn()
    {
        if (TimeData.currentTime > timeToRespawn)
        {
            // Once it fires the handler is removed; the next respawn needs StartRespawn again.
            StopRespawnChecks();
            OnRespawn.Invoke();
        }
        else
        {
            UpdateCheckFrequency();
        }
    }

    public void Despawn(bool isLoadDespawn = false)
    {
        if (isLoadDespawn)
        {
            OnLoadDespawn.Invoke();
        }
        else
        {
            OnDespawn.Invoke();
        }

        if (!isLoadDespawn)
        {
            // Only a real despawn stamps the start time; a load despawn keeps the time that was
            // read from the save.
            timeStart = TimeData.currentTime;
            if (saveOnDeath)
            {
                Save();
            }
        }

        if (destroyOnDespawn)
        {
            Destroy(gameObject);
        }
        else if (!leaveRemains)
        {
            gameObject.SetActive(false);
        } 
    }

    #region Saving
    public void Save()
    {
        if (SaveManager.activeSave == null || SaveManager.activeLevelData == null || gameObject.name.Contains("(Clone)") || !saveOnDeath)
        {
            return;
        }

        SerializableVector3 key = new SerializableVector3(posID);

        SaveManager.activeLevelData.respawnTimers[key] = timeStart;
    }

    public void Load()
    {
        if (SaveManager.activeSave == null || SaveManager.activeLevelData == null)
        {
            return;
        }

        SerializableVector3 key = new SerializableVector3(posID);

        // This load path never subscribes to the half-hour tick, so respawn checks begin only when
        // StartRespawn is called.
        if (SaveManager.activeLevelData.respawnTimers.TryGetValue(key, out timeStart))
        {
            // A zero start time counts as never despawned. Otherwise the object stays despawned
            // while the current time is before start plus respawnTime.
            if (timeStart != TimeData.zero && TimeData.currentTime < timeToRespawn)
            {
                Despawn(true);
            }
            else
            {
                OnLoadRespawn.Invoke();
            }
        }
        else
        {
            OnLoadRespawn.Invoke();
        }
    }

    #endregion
}
