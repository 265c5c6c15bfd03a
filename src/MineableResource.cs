/*
 * A mineable node that takes hits through its Health component. When it dies, it hides itself and
 * waits for game time to pass before respawning. Hits only jiggle it. Die records the gathered
 * time, starts every child death object, turns off the hit colliders and subscribes
 * CheckForRespawn to the half-hour clock event. It also tells any random spawner controller that
 * its spot is free. Respawn becomes due once the current time passes gatheredTime plus
 * respawnTime. If a building overlaps the node at that point, the wait restarts and the node stays
 * hidden. Save and Load store the gathered time under the node's world position, and Load hides
 * nodes that are still regrowing or built over.
 */
using UnityEngine;
using FIMSpace.Jiggling;

[RequireComponent(typeof(Health))]
public class MineableResource : MonoBehaviour, IKillable
{
    [SerializeField] private Health health;

    /// <summary>
    /// Duration added to gatheredTime to get the moment the node may return.
    /// </summary>
    [SerializeField] private TimeData respawnTime;

    [SerializeField] private Collider[] hitColliders = new Collider[0];

    [SerializeField] private MineableResource_DeathObject[] worldObjects = new MineableResource_DeathObject[0];

    [SerializeField] private ResourceObstructionChecker respawnChecker;

    [SerializeField] private MeshRenderer resourceNodeRemains;

    [SerializeField] private FJiggling_Simple jiggle;

    [SerializeField] private float minJiggle;

    [SerializeField] [Range(0, 100)] private int chanceToSpawn = 1;

    [SerializeField] private RandomlySpawnedResource rSpawn;

    /// <summary>
    /// Game time of the last gathering, or of the last check that found a building over the node;
    /// TimeData.zero stands for never gathered in Save and Load.
    /// </summary>
    [SerializeField] private TimeData gatheredTime;

    public bool DEBUG;

    /// <summary>
    /// For example, gathered on day 3 with a 2-day respawnTime, the node becomes due once the
    /// current time passes day 5.
    /// </summary>
    private TimeData timeToRespawn
    {
        get { return gatheredTime + respawnTime; }
    }

    private void Awake()
    {
        SearchForComponents();
        HandleSubscriptions();
        // These two lookups overwrite any Inspector values. GetComponentsInChildren skips inactive
        // children, and rSpawn is null when the component is absent, which Die checks.
        worldObjects = GetComponentsInChildren<MineableResource_DeathObject>();
        rSpawn = GetComponent<RandomlySpawnedResource>();
    }

    private bool SpawnChanceSucceed()
    {
        int roll = Random.Range(0, 100 + 1);

        return chanceToSpawn <= roll;
    }

    private void OnDestroy()
    {
        HandleUnsubscriptions();
    }

    private void SearchForComponents()
    {
        health = GetComponent<Health>();

        if (GetComponent<FJiggling_Simple>())
        {
            // The jiggle is replaced only when one exists on this GameObject, so an Inspector
            // reference to another object is otherwise kept.
            jiggle = GetComponent<FJiggling_Simple>();
        }
    }

    private bool IsBuiltOver()
    {
        if (respawnChecker.IsBuiltOver(transform))
        {
            // Being built over restarts the wait from now, which pushes the next respawn a full
            // respawnTime later.
            gatheredTime = TimeData.currentTime;
            return true;
        }

        return false;
    }

    public void ChildVisible()
    {
        // Every call adds another handler, so ChildVisible and ChildInvisible must alternate to
        // avoid duplicate callbacks.
        EventHandler.BuildingPlaced += RemoveNodeOnBuildingPlace;
    }

    public void ChildInvisible()
    {
        EventHandler.BuildingPlaced -= RemoveNodeOnBuildingPlace;
    }

    private void RemoveNodeOnBuildingPlace()
    {
        if (resourceNodeRemains)
        {
            // The remains are shown only while the node is still waiting to respawn and no
            // building overlaps it; after the respawn time, the remains are left as they are.
            if (TimeData.currentTime < timeToRespawn)
            {
                resourceNodeRemains.gameObject.SetActive(!respawnChecker.IsBuiltOver(transform));
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 origin = Vector3.zero;

        if (respawnChecker.draw)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            // The checker's center is in local space, so it is moved into world space and drawn
            // with the object's rotation.
            origin = transform.TransformPoint(respawnChecker.center);
            Gizmos.DrawMesh(respawnChecker.cubeMesh, origin, transform.rotation, respawnChecker.size);
        }
    }

    #region SAVING AND LOADING

    private void HandleSubscriptions()
    {
        EventHandler.SaveResources += Save;
        EventHandler.LoadResources += Load;
    }

    private void HandleUnsubscriptions()
    {
        EventHandler.SaveResources -= Save;
        EventHandler.LoadResources -= Load;
        // Also drops the half-hour subscription so that a destroyed node receives no more clock
        // ticks.
        StopRespawnChecks();
    }

    #endregion

    public bool PreHitChecks(ref HitInformation info)
    {
        // Every hit is allowed and the hit information is left unchanged.
        return true;
    }

    public void Hit(HitInformation info)
    {
        Jiggle(info);
    }

    public void Die(HitInformation info)
    {
        if (jiggle)
        {
            jiggle.enabled = false;
        }

        gatheredTime = TimeData.currentTime;

        foreach (MineableResource_DeathObject deathObj in worldObjects)
        {
            deathObj.StartDeathSequence(info);
        }

        // Colliders go off after the death objects start, so the dead node cannot be hit again
        // until Respawn turns them back on.
        EnableColliders(false);

        UpdateCheckFrequency();

        TOD_Time.OnHalfHour += CheckForRespawn;

        if (DEBUG)
        {
            Debug.Log("Setting Respawn");
            Debug.LogFormat("CurT: {0} ({1}days) | RespawT: {2} ({3}days)", TimeData.currentTime, TimeData.currentTime.timeInDays, timeToRespawn,
                timeToRespawn.timeInDays);
            Debug.LogFormat("CurT > RespawnY = {0}", TimeData.currentTime > timeToRespawn);
        }

        if (rSpawn)
        {
            if (rSpawn.controller)
            {
                rSpawn.controller.OnResourceDespawned(rSpawn.spawnTransform);
            }
        }
    }

    private void Jiggle(HitInformation info)
    {
        if (!jiggle)
        {
            return;
        }

        // A critical hit doubles the tilt; a minJiggle of 0.5 gives 1.0 on a crit.
        float str = minJiggle * (info.isCrit ? 2 : 1);

        jiggle.JiggleTiltValue = str;
        jiggle.StartJiggle();
    }

    private void EnableColliders(bool b)
    {
        foreach (Collider col in hitColliders)
        {
            col.enabled = b;
        }
    }

    /// <summary>
    /// Hides the death objects outright without running their death sequence; used when loading a
    /// node that is still regrowing and when a building blocks respawning.
    /// </summary>
    private void InstantDisable()
    {
        EnableColliders(false);

        foreach (MineableResource_DeathObject deathObj in worldObjects)
        {
            deathObj.gameObject.SetActive(false);
        }
    }

    private void UpdateCheckFrequency()
    {
    }

    private void CheckForRespawn()
    {
        // The comparison is strict, so a node whose respawn time equals the current time waits for
        // the next tick.
        if (TimeData.currentTime > timeToRespawn)
        {
            if (DEBUG)
            {
                Debug.LogFormat("CurT: {0} ({1}days) | RespawT: {2} ({3}days)", TimeData.currentTime, TimeData.currentTime.timeInDays, timeToRespawn,
                    timeToRespawn.timeInDays);
                Debug.LogFormat("CurT > RespawnY = {0}", TimeData.currentTime > timeToRespawn);
            }

            Respawn();
        }
        else
        {
            UpdateCheckFrequency();
        }
    }

    private void Respawn()
    {
        if (IsBuiltOver())
        {
            // This branch keeps the half-hour subscription, so the node keeps checking and can
            // respawn later once the building is gone.
            InstantDisable();
            RemoveNodeOnBuildingPlace();
        }
        else
        {
            if (DEBUG)
            {
                Debug.LogFormat("{0} at {1}: Respawning", name, transform.localPosition.ToString("F2"));
            }

            EnableColliders(true);
            // Health is refilled to its maximum before OnSpawn fires, so listeners see a full
            // node.
            health.SetHP(health.maxHP);
            health.OnSpawn.Invoke();

            StopRespawnChecks();

            if (resourceNodeRemains)
            {
                resourceNodeRemains.gameObject.SetActive(true);
            }

            for (int i = 0; i < worldObjects.Length; i++)
            {
                worldObjects[i].ResetPosition();
                // Each death object is moved back and its spawnLock is cleared so that it can be
                // used for the next death.
                worldObjects[i].spawnLock = false;
            }
        }
    }

    private void StopRespawnChecks()
    {
        TOD_Time.OnHalfHour -= CheckForRespawn;
    }

    private void Save()
    {
        // The key is the world position, so two nodes at the same position write to the same
        // entry.
        SerializableVector3 key = new SerializableVector3(transform.position);
        ResourceData saveRes =
            new ResourceData(gatheredTime, TimeData.currentTime >= timeToRespawn || gatheredTime == TimeData.zero);
        SaveManager.worldResourceData.resources[key] = saveRes;
    }

    private void Load()
    {
        Vector3 pos = transform.localPosition;
        SerializableVector3 key = new SerializableVector3(transform.position);
        ResourceData retVal = null;
        SaveManager.worldResourceData.resources.TryGetValue(key, out retVal);


        if (retVal != null)
        {
            if (retVal.gatheredTime > TimeData.currentTime) //Saved from a different timeline
            {
                // Setting the time to now minus respawnTime makes the node due right away. If that
                // works out to zero, the time is bumped to a tiny non-zero value so that it is not
                // read as never gathered.
                gatheredTime = TimeData.currentTime - respawnTime;

                if (gatheredTime == TimeData.zero)
                {
                    gatheredTime = new TimeData(0, 0, 0, 1);
                }
            }
            else
            {
                gatheredTime = retVal.gatheredTime;
            }
        }
        else
        {
            // With no saved entry, the node counts as never gathered and stays visible.
            gatheredTime = TimeData.zero;
        }

        bool needsNewRespawnTime = TimeData.currentTime >= timeToRespawn ||
                                   gatheredTime == TimeData.zero;
        bool isBuiltOver = IsBuiltOver();

        // A node that is still regrowing or built over is hidden and starts half-hour checks; an
        // available node only drops its Load handler when the event handler asks for that.
        if (!needsNewRespawnTime || isBuiltOver)
        {
            InstantDisable();

            if (isBuiltOver)
            {
                RemoveNodeOnBuildingPlace();
            }

            UpdateCheckFrequency();
            TOD_Time.OnHalfHour += CheckForRespawn;
        }
        else
        {
            if (EventHandler.UnsubAfterLoad)
            {
                EventHandler.LoadResources -= Load;
            }
        }
    }
}
