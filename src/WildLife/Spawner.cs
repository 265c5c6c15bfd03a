/*
 * Places a random number of creature instances on the NavMesh around itself when Manager activates
 * it, and tracks them in Creatures. Each creature keeps a reference back here and uses
 * _newSpawnPosition as its roaming centre. A hiding creature calls RemoveCreature; when the last
 * one leaves, the spawner tells Manager to move it to the inactive pool, which may schedule a
 * respawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace WildLife
{
    [AddComponentMenu("Wild Life/Spawner")]
    public class Spawner : MonoBehaviour
    {
        [SerializeField]
        [Min(1f)]
        private int m_Zone = 1;
        [SerializeField]
        private Creature.Kind m_Kind = Creature.Kind.Rabbit;
        [SerializeField]
        [Range(1, 10)]
        private int m_MinNrOfCreatures = 5;
        [SerializeField]
        [Range(1, 20)]
        private int m_MaxNrOfCreatures = 7;
        [SerializeField]
        private List<GameObject> m_Creatures = new List<GameObject>();
        [SerializeField]
        [Range(1f, 50f)]
        private float m_SpawnAreaSize = 20f;
        [SerializeField]
        [Range(1, 20)]
        private int m_MaxSpawnTries = 10;

        /// <summary>
        /// This flag is public and serialized, and nothing in this class reads it.
        /// </summary>
        public bool _flockingActivated = false;

        private int _nrOfCreatures = 1;
        [HideInInspector]
        public Vector3 _newSpawnPosition;

        public int Zone { get { return m_Zone; } }
        public Creature.Kind Kind { get { return m_Kind; } }

        public List<Creature> Creatures { get; private set; } = new List<Creature>();

        public void Spawn()
        {
            if (m_Creatures.Count <= 0)
            {
                return;
            }
            // The count is inclusive at both ends, so 5 and 7 give 5, 6 or 7.
            _nrOfCreatures = UnityEngine.Random.Range(m_MinNrOfCreatures, m_MaxNrOfCreatures + 1);
            // Every FindSpawnPosition call lowers the count by exactly one, on success or when it
            // gives up, so the loop runs exactly that many times.
            while (_nrOfCreatures > 0)
            {
                FindSpawnPosition();
            }
            _nrOfCreatures = 1;
        }

        /// <summary>
        /// Recursion allows tries 0 through m_MaxSpawnTries, so a setting of 10 samples up to 11
        /// random points. Each point lies within m_SpawnAreaSize on the flat plane and must be
        /// within 2 units of Walkable NavMesh.
        /// </summary>
        private void FindSpawnPosition(int tries = 0)
        {
            if (tries > m_MaxSpawnTries)
            {
                _nrOfCreatures--;
                return;
            }
            Vector2 _randomVec2 = UnityEngine.Random.insideUnitCircle * m_SpawnAreaSize;
            if (NavMesh.SamplePosition(transform.position + new Vector3(_randomVec2.x, 0f, _randomVec2.y), out NavMeshHit hit, 2f, 1 << NavMesh.GetAreaFromName("Walkable")))
            {
                SpawnCreature(hit.position);
                _nrOfCreatures--;
                return;
            }
            FindSpawnPosition(tries + 1);
        }

        private void SpawnCreature(Vector3 position)
        {
            // Only the first prefab whose Creature kind matches this spawner is used. If none
            // matches, nothing is created but the count still goes down, and an empty Creatures
            // list makes Manager treat this spawner as having failed.
            foreach (GameObject prefab in m_Creatures)
            {
                Creature _creature = prefab.GetComponent<Creature>();
                if (_creature != null && _creature.p_Kind == m_Kind)
                {
                    // The rotation is a random yaw in whole degrees from 0 to 359, and the new
                    // object becomes a child of the spawner.
                    GameObject creature = Instantiate(prefab, position, Quaternion.Euler(new Vector3(0f, UnityEngine.Random.Range(0, 360), 0f)), transform);
                    if (Creatures == null)
                    {
                        Creatures = new List<Creature>();
                    }
                    _creature = creature.GetComponent<Creature>();
                    Creatures.Add(_creature);
                    // This is called after Instantiate has already run the creature's Awake and
                    // OnEnable but before its Start, which reads the spawner reference.
                    _creature.SetSpawnPosition(this);
                    return;
                }
            }
        }

        public void RemoveCreature(Creature creature)
        {
            Creatures.Remove(creature);
            Creatures.TrimExcess();
            // The object is destroyed after five seconds. Until then it stays in the scene, but it
            // no longer counts toward this spawner.
            Destroy(creature.gameObject, 5f);
            if (Creatures.Count == 0)
            {
                Manager.Instance.DeactivateSpawner(this);
            }
        }
    }
}
