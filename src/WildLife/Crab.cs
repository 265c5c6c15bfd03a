using UnityEngine;
using UnityEngine.AI;

namespace WildLife
{
    /// <summary>
    /// This class manages the crab behaviour. Child from Creature base class.
    /// </summary>
    [AddComponentMenu("Wild Life/Crab")]
    public class Crab : Creature
    {
        /* Makes this class to subscribe the Flock event and triggers via delegate */
        public delegate void FlockHandler(Spawner spawner);
        public static event FlockHandler Flock;

        public static void OnFlock(Spawner spawner)
        {
            Flock?.Invoke(spawner);
        }

        /* Makes this class to subscribe the FlockHide event and triggers via delegate */
        public delegate void FlockHideHandler(Spawner spawner);
        public static event FlockHideHandler FlockHide;

        public static void OnFlockHide(Spawner spawner)
        {
            FlockHide?.Invoke(spawner);
        }

        /* How much we want to wait before change different positions of each agent when we feel in danger */
        [SerializeField, Range(0.01f, 2.0f)] private float m_FlockingDelay;
        
        /* Goes away from the danger */
        private Vector3 _fleeDir;

        #region Unity methods.

        protected override void Awake()
        {
            m_Kind = Kind.Crab;
            base.Awake();
        }

        /* What to do when the mesh renderer is visible */
        protected override void OnBecameVisible()
        {
            // Only visible crabs listen to the static events, so offscreen crabs ignore flocking
            // and hiding.
            Flock += FlockToNewCenter;
            FlockHide += HideAsFlock;
            base.OnBecameVisible();
        }

        /* What to do when the mesh renderer stops being visible */
        protected override void OnBecameInvisible()
        {
            Flock -= FlockToNewCenter;
            FlockHide -= HideAsFlock;
            base.OnBecameInvisible();
        }

        #endregion

        #region Behaviour

        /// <summary>
        /// gets the new point the agent has to move if it state is Fleeing (aka, it is in danger) and
        /// confirms that the sampled point is valid in the NavMesh
        /// </summary>
        /// <param name="target">Represents a point in space where the agent needs to go. It doesn't need to be a destination</param>
        protected override void GetTargetAwayFromDanger(out Vector3 target)
        {
            // The direction mixes the push away from the group centre, the unnormalised danger
            // offset and the direction straight away from the danger.
            _fleeDir = (transform.position - Spawn._newSpawnPosition).normalized -
                       (_dangerCenter - Spawn._newSpawnPosition);
            _fleeDir = _fleeDir + (transform.position - _dangerCenter).normalized;
            _fleeDir = _fleeDir.normalized;
            _fleeDir *= m_EscapeDistance;

            target = transform.position + _fleeDir;

            if (GetNavMeshPoint(target))
            {
                target = _currentDestination;

                /* This flocking will be additional to the one which moves away from the danger.
               This one will define the new area where they are around */

                if (Spawn._flockingActivated == false)
                {
                    // Only the first crab of a spawner to flee schedules the new centre; the flag
                    // is cleared again when the Flock event reaches FlockToNewCenter.
                    Spawn._flockingActivated = true;
                    Invoke(nameof(SetNewSpawnCenter), m_FlockingDelay);
                }
            }
            else
            {
                // Vector3.zero is the result when no NavMesh point is found.
                target = Vector3.zero;
            }
        }
        
        private void SetNewSpawnCenter()
        {
            
            // A new centre is set, and the group told, only if walkable ground lies within 3
            // units.
            if (NavMesh.SamplePosition(Spawn.transform.position + ((transform.position - _dangerCenter).normalized * m_MaxDistanceToSpawn), out var hit, 3f,
                1 << NavMesh.GetAreaFromName("Walkable")))
            {
                Spawn._newSpawnPosition = hit.position;
                OnFlock(Spawn);
            }
        }
        
        private void FlockToNewCenter(Spawner spawner)
        {
            // The events are static and shared by all crabs, so crabs of other spawners ignore
            // them, as do crabs already hiding or flocking.
            if (spawner != Spawn || state == State.Hiding || state == State.Flocking) return;
            
            m_Agent.updateRotation = true;
            
            // insideUnitCircle is 2D, so its y is moved to z and y takes the centre's height.
            // Example: (0.5, -0.2) scaled by 4 is (2, -0.8); with centre (10, 1, 5) the target is
            // (12, 1, 4.2).
            _randomPos = Random.insideUnitCircle * m_MaxDistanceToSpawn;
            _randomPos.x += Spawn._newSpawnPosition.x;
            _randomPos.z = _randomPos.y;
            _randomPos.y = Spawn._newSpawnPosition.y;
            _randomPos.z += Spawn._newSpawnPosition.z;

            if(Spawn._flockingActivated) Spawn._flockingActivated = false;
            
            // Squared distances avoid a square root; a minimum of 2 compares against 4.
            if (Vector3.SqrMagnitude(_randomPos - transform.position) <= m_MinRoamingDistance * m_MinRoamingDistance)
            {
                Stop();
                return;
            }
            
            if (GetNavMeshPoint(_randomPos))
            {
                m_Agent.speed = m_RunningSpeed;
                
                m_Animator.SetBool("Run", false);
                m_Animator.SetBool("Walk", true);
                
                m_Agent.SetDestination(_currentDestination);
                state = State.Flocking;
                return;
            }
            
            Stop();
        }
        
        private void HideAsFlock(Spawner spawner)
        {
            if (spawner != Spawn) return;
            Hide(true);
        }

        protected override void FleeingBehaviour()
        {
            // Rotation is driven by hand while fleeing so the crab keeps facing the danger as it
            // backs away.
            if (m_Agent.updateRotation) m_Agent.updateRotation = false;
            
            // After too many escapes the whole group of this spawner hides together.
            if (_flightCount >= m_MaxEscapes)
            {
                m_Agent.updateRotation = true;
                OnFlockHide(Spawn);
                return;
            }

            /* Just a check if the danger is not close (would mean left the area) then stop the animation and the fleeing state */
            
            if (IsDangerClose() == false)
            {
                m_Animator.SetBool("Run", false);
                m_Animator.SetBool("Walk", false);
                return;
            }
            
            /*
           This uses the vector between the agent transform and the center of the danger.
           Then it uses this direction to get the further away point from the danger
           and to calculate the speed in order the make the animal to really run away from the danger 
           */

            _fleeDir = (transform.position - Spawn._newSpawnPosition).normalized -
                       (_dangerCenter - Spawn._newSpawnPosition);
            _fleeDir = _fleeDir + (transform.position - _dangerCenter).normalized;
            _fleeDir = _fleeDir.normalized;
            _fleeDir *= m_EscapeDistance * 0.8f;

            if (NavMesh.SamplePosition(transform.position + _fleeDir, out var hit, 1f,
                1 << NavMesh.GetAreaFromName("Walkable")))
            {
                // The agent's path is cleared because the position is moved directly below, not by
                // the agent.
                m_Agent.ResetPath();
                _currentDestination = hit.position;

                m_Animator.SetBool("Walk", false);
                m_Animator.SetBool("Run", true);

                transform.position = Vector3.MoveTowards(transform.position, _currentDestination,
                    m_RunningSpeed * Time.deltaTime);
                transform.LookAt(_dangerCenter);
            }
        }

        #endregion

        protected override void OnDisable()
        {
            // Unsubscribing again here is harmless if already removed, and it stops the static
            // events from keeping references to disabled crabs.
            Flock -= FlockToNewCenter;
            FlockHide -= HideAsFlock;
            base.OnDisable();
        }
    }
}
