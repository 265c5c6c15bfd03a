/*
 * Holds one encounter's fixed enemy spawns and spawner components, which EncounterSelector reads.
 * When the object is selected in the editor, it draws red lines and spheres to each spawn point
 * and magenta ones to each spawner.
 */
using UnityEngine;

public class EnemyEncounter : MonoBehaviour
{
    public EnemySpawn[] spawns = new EnemySpawn[0];
    public EnemySpawner[] spawners = new EnemySpawner[0];

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        foreach (var spawn in spawns)
        {
            // Entries with no spawn position assigned are skipped.
            if (spawn.spawnPos)
            {
                Gizmos.DrawLine(transform.position, spawn.spawnPos.position);
                Gizmos.DrawSphere(spawn.spawnPos.position, 0.25f);
            }
        }

        Gizmos.color = Color.magenta;
        foreach (var spawner in spawners)
        {
            if (spawner)
            {
                Gizmos.DrawLine(transform.position, spawner.transform.position);
                Gizmos.DrawSphere(spawner.transform.position, 0.25f);
            }
        }
    }
}
