/*
 * Keeps a single manager that tracks enemies in three sets: all enemies, those in combat and those
 * hunting. The add methods move an enemy between the last two, so it is never in both. Each frame
 * Update prunes inactive enemies from the sets, calls Toggle on all enemies at optimizeCheckRate,
 * and recomputes the combat state, which starts or ends combat music through
 * AmbienceZone.currentCombat. In cave scenes it can also spawn chase-down enemies near the player
 * at growing intervals. Loading a scene clears the combat and hunting sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using GarneZo.Audio;

public class EnemyManager : MonoBehaviour
{
    #region Statics
    /// <summary>
    /// Only the first manager to wake sets this static, so later ones neither replace it nor
    /// subscribe to scene loads.
    /// </summary>
    public static EnemyManager instance;

    public float nextOptimizeCheck;

    private float listCleanRate = 1.0f;
    private float nextClean = 1.0f;

    public float optimizeCheckRate = 1.0f;

    public EncounterState encounterState;
    /// <summary>
    /// With the default of 3, combat starts once three enemies are in enemiesInCombat.
    /// </summary>
    public int combatBeginThreshold = 3;

    public float tensionCoolDown = 10;
    public float tensionEndTime;

    public TrackFadeSettings encounterTrackSettings;

    public float T { get { return Time.time; } }
    #endregion

    public HashSet<Enemy_Navmesh> totalEnemies = new HashSet<Enemy_Navmesh>();

    public HashSet<Enemy_Navmesh> enemiesInCombat = new HashSet<Enemy_Navmesh>();
    public HashSet<Enemy_Navmesh> enemiesHunting = new HashSet<Enemy_Navmesh>();

    //Chase Down Stuff
    public bool useChaseDownEnemy;
    public int initialSpawn = 300;
    /// <summary>
    /// Chase-down waits grow by this step up to maxIncrements; with 60 and 3 the waits are 60, 120,
    /// 180, 180 and so on.
    /// </summary>
    public int increasePerSpawn = 60;
    public int maxIncrements = 3;
    public int radius = 50;

    /// <summary>
    /// This starts at 0, so the first chase-down spawn happens on the first eligible Update.
    /// </summary>
    [SerializeField] private float nextSpawn;
    [SerializeField] private int curSpawnIncrements;
    public bool spawnChaseDownEnemy;
    public Enemy_Navmesh chaseDownEnemy;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            SceneManager.sceneLoaded += LoadLevel;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so a manager that is not the
        // instance can run this too.
        SceneManager.sceneLoaded -= LoadLevel;
    }

    private void LoadLevel(Scene s, LoadSceneMode mode)
    {
        enemiesInCombat.Clear();
        enemiesHunting.Clear();

        // Chase-down spawning turns on or off per scene, from SceneUtils.IsCave.
        spawnChaseDownEnemy = SceneUtils.IsCave();

    }

    #region Enemy Management
    public static bool HasInstance()
    {
        return instance != null;
    }

    public static void AddEnemyToManager(Enemy_Navmesh enemy)
    {
        if (!HasInstance()) { return; }
        if (!instance.totalEnemies.Contains(enemy))
        {
            instance.totalEnemies.Add(enemy);
        }
    }

    public static void RemoveEnemyFromManager(Enemy_Navmesh enemy)
    {
        if (!HasInstance()) { return; }
        // Removing an enemy from the manager also takes it out of the combat and hunting sets.
        RemoveEnemyFromEncounter(enemy);
        if (instance.totalEnemies.Contains(enemy))
            instance.totalEnemies.Remove(enemy);
    }

    public static void AddEnemyToCombat(Enemy_Navmesh enemy)
    {
        // An enemy that is already in combat returns early, and otherwise it moves over from
        // hunting.
        if (!HasInstance() || instance.enemiesInCombat.Contains(enemy)) { return; }
        if (instance.enemiesHunting.Contains(enemy))
            instance.enemiesHunting.Remove(enemy);
        instance.enemiesInCombat.Add(enemy);
    }

    public static void AddEnemyToHunting(Enemy_Navmesh enemy)
    {
        if (!HasInstance() || instance.enemiesHunting.Contains(enemy)) { return; }
        if (instance.enemiesInCombat.Contains(enemy))
            instance.enemiesInCombat.Remove(enemy);
        instance.enemiesHunting.Add(enemy);
    }

    public static void RemoveEnemyFromEncounter(Enemy_Navmesh enemy)
    {
        if (!HasInstance()) { return; }
        if (instance.enemiesInCombat.Contains(enemy))
            instance.enemiesInCombat.Remove(enemy);
        if (instance.enemiesHunting.Contains(enemy))
            instance.enemiesHunting.Remove(enemy);
    }

    public static void SetEncounterState()
    {
        if (!HasInstance()) { return; }

        // Enter combat only from a non-combat state, and leave only from combat. Music therefore
        // changes only on a real transition. For example, with a threshold of 3, two enemies in
        // combat and no CurrentEncounter, the state drops to OutOfEncounter.
        bool notInCombat = !(instance.encounterState == EncounterState.InCombat);
        bool breakCombatThreshold = instance.enemiesInCombat.Count >= instance.combatBeginThreshold;

        if (notInCombat && (breakCombatThreshold || (bool)EncounterSelector.CurrentEncounter))
        {
            instance.encounterState = EncounterState.InCombat;
            PlayEncounterMusic();
        }
        else if (!notInCombat && !breakCombatThreshold && !(bool)EncounterSelector.CurrentEncounter)
        {
            instance.encounterState = EncounterState.OutOfEncounter;
            PlayEncounterMusic();
        }
    }

    /// <summary>
    /// The zone holding the combat music plays it while in combat and ends it after.
    /// </summary>
    public static void PlayEncounterMusic()
    {
        // With no instance or no active combat zone, this does nothing.
        if (!(bool)instance || !AmbienceZone.currentCombat) { return; }
        if (instance.encounterState == EncounterState.InCombat)
        {
            AmbienceZone.currentCombat.EnterCombat();
        }
        else
        {
            AmbienceZone.currentCombat.EndCombat();
        }
    }

    public static void PlayTensionMusic()
    {
        if (AmbienceZone.currentCombat)
        {
            AmbienceZone.currentCombat.EnterTension();
        }
    }
    #endregion

    private void Update()
    {
        // The sets are cleaned first, so the toggle pass and the state check see the pruned sets.
        CleanLists();
        ToggleEnemies();
        SetEncounterState();

        if (useChaseDownEnemy &&
            spawnChaseDownEnemy &&
            Time.time > nextSpawn)
        {
            curSpawnIncrements = Mathf.Clamp(curSpawnIncrements + 1, 0, maxIncrements);
            // After curSpawnIncrements reaches maxIncrements, the wait stays fixed at
            // increasePerSpawn times maxIncrements.
            nextSpawn = Time.time + increasePerSpawn * curSpawnIncrements;
            SpawnChaseDownEnemy();
        }
        
    }

    private void CleanLists()
    {
        if (Time.time > nextClean)
        {
            for (int i = totalEnemies.Count - 1; i > -1; i--)
            {
                if (totalEnemies.Contains(null))
                {
                    totalEnemies.Remove(null);
                }
            }

            // The enemies go into a list first, because removing from a HashSet inside its own
            // foreach throws InvalidOperationException.
            List<Enemy_Navmesh> toRemove = new List<Enemy_Navmesh>();

            foreach (var enemy in enemiesInCombat)
            {
                // Deactivated enemies, such as pooled spawner enemies after death, no longer count
                // toward combat.
                if (!enemy.gameObject.activeSelf)
                {
                    toRemove.Add(enemy);
                }
            }

            foreach (var enemy in toRemove)
            {
                enemiesInCombat.Remove(enemy);
            }

            toRemove.Clear();

            foreach (var enemy in enemiesHunting)
            {
                if (!enemy.gameObject.activeSelf)
                {
                    toRemove.Add(enemy);
                }
            }

            foreach (var enemy in toRemove)
            {
                enemiesHunting.Remove(enemy);
            }

            nextClean = Time.time + listCleanRate;
        }
    }

    private void ToggleEnemies()
    {
        // Toggle runs on every tracked enemy only once per optimizeCheckRate, not every frame.
        if (Time.time > nextOptimizeCheck)
        {
            foreach (var enemy in totalEnemies)
            {
                if (enemy != null)
                {
                    enemy.Toggle();
                }
            }

            //Optimize Checks to Enemies Less Often
            nextOptimizeCheck = Time.time + optimizeCheckRate;
        }

    }

    private void SpawnChaseDownEnemy()
    {
        Vector3 p = Vector3.zero;
        // This snaps a random point within radius of the player to the nearest navmesh point,
        // using all areas (mask -1) with no distance limit. If the sample fails, nothing spawns,
        // but the timer has already advanced.
        if (NavMesh.SamplePosition
        (
            Player.Instance.transform.position + Random.insideUnitSphere * radius,
            out NavMeshHit hit,
            Mathf.Infinity, -1
        ))
        {
            p = hit.position;
        }
        else
        {
            return;
        }

        Enemy_Navmesh enemy = Instantiate(chaseDownEnemy, p, Quaternion.identity);

        // The spawned enemy hunts, and its roam center follows the player.
        enemy.idleType = IdleBehaviour.Hunt;
        enemy.roam._center = Player.Instance.transform;
    }

}
