/*
 * Holds a single instance that, on Awake, goes through every zone and spawner type and activates
 * random inactive spawners until a random target count is active. When a spawner's last creature
 * is gone, the spawner reports back here. If that leaves its type with no active spawners, a
 * respawn of that zone and type is scheduled after a random delay. A type's SpawnRates and
 * SpawnerTypes entries share one index, and that index must equal the cast Creature.Kind used by
 * DeactivateSpawner.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace WildLife
{
    public class Manager : MonoBehaviour
    {
        public static Manager Instance { get; private set; }

        [SerializeField]
        private Vector2Int m_RespawnTime = new Vector2Int(300, 300);

        [SerializeField]
        private List<Zone> zones = new List<Zone>();

        private bool _highlight = false;
        /// <summary>
        /// This holds one pending zone index and type index. A second deactivation before Respawn
        /// runs overwrites it.
        /// </summary>
        private Vector2Int _respawnZoneAndType = new Vector2Int(0, 0);

        private void Highlight()
        {
            _highlight = !_highlight;
        }

        private static List<Spawner> allSpawners = new List<Spawner>();

        [Serializable]
        public class Zone
        {
            
            [Min(1f)]
            public int Number;
            public Vector3 ZoneCenter;

            /// <summary>
            /// This comparison sorts zones by Number in ascending order when used with List.Sort.
            /// </summary>
            public static int SortByNumber(Zone zone1, Zone zone2)
            {
                return zone1.Number.CompareTo(zone2.Number);
            }

            [Space]
            public List<SpawnRate> SpawnRates = new List<SpawnRate>();
            [Space]
            public List<SpawnerType> SpawnerTypes = new List<SpawnerType>();
        }

        [Serializable]
        public class SpawnerType
        {
            public Creature.Kind Kind;
            public List<Spawner> ActiveSpawners = new List<Spawner>();
            public List<Spawner> InactiveSpawners = new List<Spawner>();
        }

        [Serializable]
        public class SpawnRate
        {
            public Creature.Kind m_Kind;
            public Vector2Int m_MinMax = new Vector2Int(1, 1);
        }

        public List<Zone> Zones { get { return zones; } }

        /// <summary>
        /// A second Manager destroys its own object and stops here, so only the first one spawns.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            if (zones.Count == 0) return;

            SelectZoneToSpawn();
        }

        private void SelectZoneToSpawn(int zonenr = -1, int typenr = -1)
        {
            if (zonenr >= 0 && typenr >= 0)
            {
                SelectTypeToSpawn(zonenr, typenr);
                return;
            }
            for (int i = 0; i < zones.Count; i++)
            {
                SelectTypeToSpawn(i);
            }
        }

        private void SelectTypeToSpawn(int zonenr, int typenr = -1)
        {
            if (typenr >= 0)
            {
                Spawn(zonenr, typenr);
                return;
            }
            for (int i = 0; i < zones[zonenr].SpawnerTypes.Count; i++)
            {
                Spawn(zonenr, i);
            }
        }

        private void Spawn(int zonenr, int typenr)
        {
            // The Random.Range upper bound is exclusive with ints, hence the + 1; a min-max of (1,
            // 3) asks for 1, 2 or 3 active spawners.
            int amount = UnityEngine.Random.Range(zones[zonenr].SpawnRates[typenr].m_MinMax.x, zones[zonenr].SpawnRates[typenr].m_MinMax.y + 1);
            int emergencyCounter = 0;
            // Stops once enough spawners are active, none are left, or more than 10 null entries
            // or empty spawns have been hit.
            while (amount > zones[zonenr].SpawnerTypes[typenr].ActiveSpawners.Count && zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.Count > 0 && emergencyCounter <= 10)
            {
                // A random inactive spawner is picked; null entries are skipped and counted
                // against the emergency limit.
                Spawner spawner = zones[zonenr].SpawnerTypes[typenr].InactiveSpawners[UnityEngine.Random.Range(0, zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.Count)];
                if (spawner != null)
                {
                    zones[zonenr].SpawnerTypes[typenr].ActiveSpawners.Add(spawner);
                    zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.Remove(spawner);
                    zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.TrimExcess();
                    spawner.Spawn();
                    // A spawner that placed no creatures goes back to the inactive pool and counts as
                    // a failed try.
                    if (spawner.Creatures.Count == 0)
                    {
                        emergencyCounter++;
                        zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.Add(spawner);
                        zones[zonenr].SpawnerTypes[typenr].ActiveSpawners.Remove(spawner);
                        zones[zonenr].SpawnerTypes[typenr].InactiveSpawners.TrimExcess();
                    }
                }
                else
                {
                    emergencyCounter++;
                }
            }
        }

        /// <summary>
        /// Spawner zone numbers start at 1, so subtracting one gives the list index; zone 1 is
        /// zones[0].
        /// </summary>
        public void DeactivateSpawner(Spawner spawner)
        {
            zones[spawner.Zone - 1].SpawnerTypes[(int)spawner.Kind].InactiveSpawners.Add(spawner);
            zones[spawner.Zone - 1].SpawnerTypes[(int)spawner.Kind].ActiveSpawners.Remove(spawner);
            zones[spawner.Zone - 1].SpawnerTypes[(int)spawner.Kind].ActiveSpawners.TrimExcess();
            if (zones[spawner.Zone - 1].SpawnerTypes[(int)spawner.Kind].ActiveSpawners.Count == 0)
            {
                _respawnZoneAndType.x = spawner.Zone - 1;
                _respawnZoneAndType.y = (int)spawner.Kind;
                // A respawn is only scheduled once this type has no active spawners left in the
                // zone.
                Invoke("Respawn", UnityEngine.Random.Range(m_RespawnTime.x, m_RespawnTime.y + 1));
            }
        }

        private void Respawn()
        {
            // After respawning, the pair is reset to zone 0, type 0.
            SelectZoneToSpawn(_respawnZoneAndType.x, _respawnZoneAndType.y);
            _respawnZoneAndType = Vector2Int.zero;
        }
    }
}
