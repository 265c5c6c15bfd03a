/*
 * Pools enemies and spawns them while the player is near. Once per checkTime, Update compares the
 * player's distance with activeRadius. While the player is in range, Update starts a SpawnSequence
 * every spawnInterval. A sequence takes an inactive, unreserved pooled enemy, or makes one while
 * the pool is under maxActiveSpawns. It then shows telegraph particles at a random spawn point,
 * waits telegraphTime, and moves, heals and activates the enemy. Disabling the component stops
 * pending sequences and destroys inactive pooled enemies. EncounterSelector may set encounter and
 * toggle enabled, so deaths report to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RespawnHandler))]
public class EnemySpawner : MonoBehaviour
{
    public ParticleSystem waitParticles;
    public ParticleSystem spawnParticles;
    public Enemy_Navmesh enemyPrefab;
    public Transform[] spawnPoints;
    private float nextSpawn;
    public float spawnInterval = 5;

    /// <summary>
    /// This caps the pool size, inactive entries included, so at the cap the spawner only reuses
    /// dead or hidden enemies.
    /// </summary>
    public int maxActiveSpawns = 10;
    public float telegraphTime = 5;
    public List<Enemy_Navmesh> pool = new List<Enemy_Navmesh>();
    /// <summary>
    /// Sequences can overlap when spawnInterval is shorter than telegraphTime, for example 2
    /// against 5. Without this set, two sequences could claim the same inactive enemy.
    /// </summary>
    private readonly HashSet<Enemy_Navmesh> reserved = new HashSet<Enemy_Navmesh>();

    public EncounterSelector encounter;

    public Health health;
    public RespawnHandler respawner;
    public float activeRadius;
    private float checkTime = 1;
    private float nextCheck;
    public bool withinRange;

    private void Awake()
    {
        health = GetComponent<Health>();
        respawner = GetComponent<RespawnHandler>();
    }

    private void Update()
    {
        if(Time.time > nextCheck)
        {
            nextCheck = Time.time + checkTime;
            float dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
            // The comparison is inclusive, so a player exactly on activeRadius counts as in range.
            withinRange = dist <= activeRadius;
        }

        if (withinRange && Time.time > nextSpawn)
        {
            // The timer is set before the coroutine, so the interval counts from the start of the
            // telegraph, not from the spawn.
            nextSpawn = Time.time + spawnInterval;
            StartCoroutine(SpawnSequence());
        }
    }

    IEnumerator SpawnSequence()
    {
        // Taken at once but activated only after the telegraph, so it is reserved until then.
        Enemy_Navmesh e = GetEnemyFromPool();
        if(e != null)
        {
            reserved.Add(e);
            //Get Random Spawn
            int rNum = Random.Range(0, spawnPoints.Length);
            
            //Telegraph Effect
            Instantiate(waitParticles, spawnPoints[rNum].position, Quaternion.identity, transform);

            yield return new WaitForSeconds(telegraphTime);
            reserved.Remove(e);
            
            //Spawn Effect
            Instantiate(spawnParticles, spawnPoints[rNum].position, Quaternion.identity, transform);
            
            e.transform.position = spawnPoints[rNum].position;
            e.transform.rotation = spawnPoints[rNum].rotation;
            // Reused enemies may have died before, so their health is restored to the maximum
            // before activation.
            e.health.SetHP(e.health.maxHP);
            e.gameObject.SetActive(true);

            // The enemy joins the kill counter only when it appears, not while it waits in the
            // pool.
            if (encounter && encounter.counter)
            {
                encounter.counter.killables.Add(e.health);
            }
        }
    }

    Enemy_Navmesh GetEnemyFromPool()
    {
        foreach(var e in pool)
        {
            if(e.gameObject.activeSelf == false && !reserved.Contains(e))
            {
                return e;
            }
        }


        if (pool.Count < maxActiveSpawns)
        {
            // A new enemy appears one unit in front of the spawner and stays inactive until a
            // sequence activates it.
            Enemy_Navmesh e = Instantiate(enemyPrefab, transform.position + transform.forward, Quaternion.identity);
            pool.Add(e);
            
            e.tiedToSpawner = true;
            e.spawner = this;

            e.roam.initialPosition = e.transform.position;
            e.respawner.saveOnDeath = false;
            e.respawner.destroyOnDespawn = false;

            if (encounter)
            {
                // The listener is added once at creation, so a reused enemy reports every later
                // death without being hooked again.
                e.health.onDeath.AddListener(encounter.EnemyKillCallback);
            }
            
           
            e.gameObject.SetActive(false);

            return e;
        }
        return null;
    }

    private void OnDisable()
    {
        CleanUpPool();
        StopAllCoroutines();
        // Stopped coroutines never reach reserved.Remove, so the set is cleared here.
        reserved.Clear();
    }

    void CleanUpPool()
    {
        // Walking backward keeps indices valid while removing. Every entry leaves the list, but
        // only inactive enemies are destroyed.
        for(int i = pool.Count - 1; i > -1; i--)
        {
            if(pool[i] && pool[i].gameObject.activeSelf == false)
            {
                Destroy(pool[i].gameObject);
            }
            pool.RemoveAt(i);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        foreach(var p in spawnPoints)
        {
            Gizmos.DrawLine(transform.position, p.position);
        }
        Gizmos.DrawWireSphere(transform.position, activeRadius);
    }
}
