/*
 * Runs one randomly chosen enemy encounter. Start picks an entry from encounters, turns off that
 * entry's spawners and hooks their deaths. BeginEncounter then instantiates the entry's fixed
 * spawns, enables its spawners and registers their health with the optional kill counter. Every
 * death calls EnemyKillCallback, which raises OnEnemyKilled and, once the counter's state is true,
 * ends the encounter and calls TrackManager to fade and stop looping music. The static
 * CurrentEncounter marks which encounter holds the combat state; Start must run before
 * BeginEncounter so chosenEncounter is set.
 */
using GarneZo.Audio;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(RespawnHandler))]
public class EncounterSelector : MonoBehaviour
{
    /// <summary>
    /// EnemyManager.SetEncounterState reads this static, and while it is non-null the manager stays
    /// in combat whatever the enemy count is.
    /// </summary>
    public static EncounterSelector CurrentEncounter;

    public TrackSettings combatTrackSettings;
    public bool encounterForcesCombat;
    public AudioClip encounterTrack;

    public int enemisKilled;
    public int enemiesToKill;
    public UnityEvent OnEnemyKilled;
    public UnityEvent OnEncounterBegin;
    public UnityEvent OnEncounterEnded;
    public EnemyEncounter[] encounters = new EnemyEncounter[0];
    public int chosenEncounter;

    public RespawnHandler respawner;
    public GarneZo.Logic.KillCounter counter;

    public void Start()
    {
        // The integer overload excludes the upper bound, so with three encounters rand is 0, 1 or
        // 2.
        int rand = Random.Range(0, encounters.Length);
        int i = 0;

        if (encounters == null || encounters.Length == 0)
        {
            return;
        }

        // The randomly picked encounter is the one BeginEncounter starts.
        chosenEncounter = rand;
        foreach (EnemySpawner spawner in encounters[rand].spawners)
        {
            // Spawners stay idle until BeginEncounter enables them, and the listener makes the
            // destruction of a spawner count as a kill.
            spawner.respawner.enabled = false;
            spawner.encounter = this;

            spawner.enabled = false;
            spawner.health.onDeath.AddListener(EnemyKillCallback);

            i++;
        }
    }

    public void BeginEncounter()
    {
        // The bool cast is Unity's object test, which is true when a clip is assigned.
        if (encounterForcesCombat || (bool)encounterTrack)
        {
            CurrentEncounter = this;
        }

        OnEncounterBegin.Invoke();

        if (encounters == null || encounters.Length == 0)
        {
            return;
        }

        foreach (EnemySpawn spawn in encounters[chosenEncounter].spawns)
        {
            var enemy = Instantiate(spawn.enemy, spawn.spawnPos.position, spawn.spawnPos.rotation);
            // Encounter enemies neither respawn nor save on death, and they report death to
            // EnemyKillCallback.
            enemy.respawner.enabled = false;
            enemy.respawner.saveOnDeath = false;
            enemy.health.onDeath.AddListener(EnemyKillCallback);

            // The kill counter is optional, and without it the encounter can begin but never ends
            // by kills.
            if (counter)
            {
                counter.killables.Add(enemy.health);
            }
        }

        foreach (EnemySpawner spawner in encounters[chosenEncounter].spawners)
        {
            spawner.enabled = true;
            if (counter)
            {
                counter.killables.Add(spawner.health);
            }
        }
    }

    public void ForceEndCounter()
    {
        // This clears only its own claim, so it leaves another encounter's claim in place.
        if (CurrentEncounter == this)
            CurrentEncounter = null;
        OnEncounterEnded.Invoke();
    }

    public void EnemyKillCallback()
    {

        OnEnemyKilled.Invoke();

        // The end check runs on each kill, so the encounter ends on the first kill after
        // counter.state turns true.
        if (counter && counter.state)
        {
            if (CurrentEncounter == this)
                CurrentEncounter = null;
            OnEncounterEnded.Invoke();
            TrackManager.FadeOut(5, true, TrackType.Music);
            TrackManager.LoopMusicTrack(false);
            counter.StopAllCoroutines();
        }
    }
}
