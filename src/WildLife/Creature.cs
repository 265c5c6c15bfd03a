/*
 * Runs one animal as a timed state machine. A coroutine ticks every m_tickRate seconds, picks a
 * behaviour method by state, and those methods steer the NavMeshAgent, set the Walk, Run and Hide
 * animator flags, and change state. Static per-kind lists, filled on enable and emptied on
 * disable, let creatures see each other: foxes look for rabbits as prey, and rabbits and crabs
 * treat the player and foxes as danger (crabs also rabbits). Danger leads to fleeing toward a
 * tagged point away from it, or to hiding, and hiding hands the creature back to its Spawner for
 * removal.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

namespace WildLife
{
    [AddComponentMenu("")]
    [RequireComponent(typeof(NavMeshAgent))]
    public class Creature : MonoBehaviour
    {
        /// <summary>
        /// Manager casts Kind to int to index a zone's SpawnerTypes, so the order here has to match
        /// the order of that list.
        /// </summary>
        public enum Kind { Crab, Rabbit, Fox }
        /// <summary>
        /// Flocking runs RoamingBehaviour, but CheckForDangers and Flee both ignore creatures in
        /// this state.
        /// </summary>
        public enum State { Idle, Roaming, Chasing, Fleeing, Hiding, Flocking }

        [SerializeField]
        protected Kind m_Kind = Kind.Rabbit;
        /// <summary>
        /// These are exact tags a collider must carry to count as a flee target. With an empty
        /// list, _Targets is never filled, so any danger leads to hiding.
        /// </summary>
        [SerializeField]
        private List<string> m_TargetsTags = new List<string>();
        [SerializeField]
        private LayerMask m_TargetsLayer;

        /// <summary>
        /// OnEnable picks one of these materials at random each time the creature is enabled. An
        /// empty list makes Awake destroy the creature.
        /// </summary>
        [SerializeField]
        private List<Material> m_CreatureMaterials = new List<Material>();
        [SerializeField]
        protected Animator m_Animator;

        [SerializeField]
        protected NavMeshAgent m_Agent;

        /// <summary>
        /// This is the starting radius of the flee-target search. Each retry in GetFleeTarget adds
        /// 5 units until the added amount passes the maximum below. With 15 and 30, radii 15, 20,
        /// ... 50 are searched, eight in all, before the creature hides.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 25f)]
        protected float m_MinTargetDetectionRange = 15f;

        [SerializeField]
        [Range(1f, 50f)]
        protected float m_MaxTargetDetectionRange = 30f;

        /// <summary>
        /// Foxes pick the nearest reachable rabbit within this radius. The radius is squared once,
        /// so the default 8 becomes 64 for SqrMagnitude checks.
        /// </summary>
        [SerializeField]
        [Range(1f, 50f)]
        private float m_PreyDetectionRange = 8f;

        /// <summary>
        /// Squared into _minDistToPlayer, this radius applies to the player and to every fox or
        /// rabbit treated as danger; the default 4 compares against 16.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 10f)]
        protected float m_EscapeDistance = 4f;

        /// <summary>
        /// This is the radius around Spawn._newSpawnPosition in which roaming destinations are
        /// picked.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 100f)]
        protected float m_MaxDistanceToSpawn = 4f;

        /// <summary>
        /// Flee increments _flightCount and nothing in this class resets it, so this cap counts
        /// flights over the creature's whole life.
        /// </summary>
        [SerializeField]
        [Range(1f, 20f)]
        protected int m_MaxEscapes = 5;

        /// <summary>
        /// IdleBehaviour draws a new whole number from min to max inclusive on every tick, so the
        /// idle time varies; with 3 and 10, each draw is between 3 and 10 seconds.
        /// </summary>
        [SerializeField]
        [Range(1f, 10f)]
        protected int m_MinIdleTime = 3;

        [SerializeField]
        [Range(10f, 20f)]
        protected int m_MaxIdleTime = 10;

        /// <summary>
        /// A random roaming point closer than this is discarded, and the creature stays idle until
        /// a later tick finds a farther one.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 5f)]
        protected float m_MinRoamingDistance = 2f;

        [SerializeField]
        [Range(0.01f, 10f)]
        protected float m_RoamingSpeed = 2f;

        [SerializeField]
        [Range(0.01f, 20f)]
        protected float m_RunningSpeed = 6f;

        /// <summary>
        /// This is the number of seconds between behaviour ticks. At 0, the loop and the idle timer
        /// fall back to Time.deltaTime.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        protected float m_tickRate = 0.1f;

        /// <summary>
        /// A hiding crab moves down by Time.deltaTime times this value on each tick, not per second
        /// of tick interval; with a frame time of 0.02 and 5, that is 0.1 units per tick.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 50f)]
        private float m_CrabDisplacementHiding = 5f;

        [SerializeField]
        private Renderer m_CreatureRenderer;
        /// <summary>
        /// When set, the behaviour loop stops while the renderer is off screen and restarts when it
        /// is seen again. Hiding creatures are never paused this way.
        /// </summary>
        [SerializeField]
        private bool m_StopWhenInvisible;

        /// <summary>
        /// GetFleeTarget fills these candidate flee points and GetTargetAwayFromDanger chooses
        /// among them.
        /// </summary>
        protected List<Vector3> _Targets = new List<Vector3>();
        protected float _dist = 0f;
        protected float _dotDirTargetXDanger = 0f;
        protected int _flightCount = 0;
        /// <summary>
        /// This timer grows on each idle tick and only Stop resets it. If a roam attempt fails, the
        /// value already exceeds the draw, so the next tick tries again at once.
        /// </summary>
        protected float _idleTime = 0f;
        protected Creature _currentPrey = null;

        /// <summary>
        /// This is the shared destination slot. GetNavMeshPoint, CheckForPreys and CheckForDangers
        /// write it, and Roam, Chase, Flee and the path checks read it.
        /// </summary>
        protected Vector3 _currentDestination = new Vector3(0f, 0f, 0f);
        protected Vector3 _randomPos = new Vector3(0f, 0f, 0f);
        protected int _dangerCount = 0;
        /// <summary>
        /// After IsDangerClose runs, this holds the average position of every threat it counted,
        /// and _dangerCount holds how many there were.
        /// </summary>
        protected Vector3 _dangerCenter = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// This is the squared escape distance, so it can be compared with SqrMagnitude without a
        /// square root.
        /// </summary>
        protected float _minDistToPlayer { get { return m_EscapeDistance * m_EscapeDistance; } }

        protected bool _flocking = false;
        public bool Flocking { get { return _flocking; } }

        /// <summary>
        /// HidingBehaviour runs on every tick while Hiding, so this flag limits the call to
        /// Spawner.RemoveCreature to once.
        /// </summary>
        private bool _destroyed = false;

        /// <summary>
        /// AnimateHide sets this flag after the hide delay, and a crab only starts sinking once it
        /// is set.
        /// </summary>
        protected bool _hiding;

        /// <summary>
        /// Spawner assigns this right after Instantiate. Start and GetRandomPosition dereference
        /// it, so a creature created any other way needs SetSpawnPosition called before its first
        /// frame.
        /// </summary>
        public Spawner Spawn { get; private set; }
        public void SetSpawnPosition(Spawner pos) { Spawn = pos; }

        public Kind p_Kind { get { return m_Kind; } }
        public Renderer p_CreatureRenderer { get { return m_CreatureRenderer; } }

        //Getters of all created Creatures in the scene.
        public static List<Creature> AllCreatures { get; protected set; }
        /// <summary>
        /// These static lists are shared by every creature of every subclass. Awake creates them
        /// the first time, and entries follow OnEnable and OnDisable.
        /// </summary>
        public static List<Creature> AllCrabs { get; protected set; }
        public static List<Creature> AllFoxes { get; protected set; }
        public static List<Creature> AllRabbits { get; protected set; }

        public State state { get; protected set; }

        /// <summary>
        /// Subclasses set m_Kind before calling this method. A creature missing its animator,
        /// agent, renderer or materials is destroyed.
        /// </summary>
        protected virtual void Awake()
        {
            if (m_Animator == null || m_Agent == null || m_CreatureRenderer == null || m_CreatureMaterials.Count == 0)
            {
                Destroy(gameObject); //If not properly set, destroy the creature.
            }
            m_Agent.speed = m_RoamingSpeed;
            if (AllCreatures == null) AllCreatures = new List<Creature>();
            if (AllCrabs == null) AllCrabs = new List<Creature>();
            if (AllFoxes == null) AllFoxes = new List<Creature>();
            if (AllRabbits == null) AllRabbits = new List<Creature>();
        }

        private void OnEnable()
        {
            m_Animator.enabled = true;
            _currentDestination = transform.position;
            m_CreatureMaterials.TrimExcess();
            // Random.Range with ints excludes the upper bound, so three materials give an index of
            // 0, 1 or 2.
            m_CreatureRenderer.sharedMaterial = m_CreatureMaterials[Random.Range(0, m_CreatureMaterials.Count)];
            state = State.Idle;
            UpdateLists(true);
        }

        /// <summary>
        /// Start re-centres roaming on the spawner's own position. The coroutine is started by name
        /// so that StopCoroutine("Behaviour") elsewhere can find it.
        /// </summary>
        protected virtual void Start()
        {
            Spawn._newSpawnPosition = Spawn.transform.position;
            StartCoroutine("Behaviour");
        }

        /// <summary>
        /// Adding does not check for duplicates, while removing checks Contains first, so a second
        /// disable does nothing.
        /// </summary>
        private void UpdateLists(bool add)
        {
            switch (m_Kind)
            {
                case Kind.Crab:
                    if (add) { AllCrabs.Add(this); }
                    else if (AllCrabs.Contains(this)) { AllCrabs.Remove(this); AllCrabs.TrimExcess(); }
                    break;
                case Kind.Fox:
                    if (add) { AllFoxes.Add(this); }
                    else if (AllFoxes.Contains(this)) { AllFoxes.Remove(this); AllFoxes.TrimExcess(); }
                    break;
                case Kind.Rabbit:
                    if (add) { AllRabbits.Add(this); }
                    else if (AllRabbits.Contains(this)) { AllRabbits.Remove(this); AllRabbits.TrimExcess(); }
                    break;
            }

            if (add) { AllCreatures.Add(this); }
            else if (AllCreatures.Contains(this)) { AllCreatures.Remove(this); AllCreatures.TrimExcess(); }
        }

        protected virtual void OnBecameVisible()
        {
            if (m_StopWhenInvisible && state != State.Hiding)
            {
                // The loop is stopped before it is started again, so only one loop runs at a time.
                StopCoroutine("Behaviour");
                StartCoroutine("Behaviour");
            }
        }

        protected virtual void OnBecameInvisible()
        {
            if (m_StopWhenInvisible && state != State.Hiding)
            {
                state = State.Idle;
                StopCoroutine("Behaviour");
            }
        }

        /// <summary>
        /// The case is chosen before CheckForDangers runs. If a tick starts a flee, that tick still
        /// finishes with the old state's behaviour method, and Fleeing takes effect on the next
        /// tick.
        /// </summary>
        private System.Collections.IEnumerator Behaviour()
        {
            while (true)
            {
                switch (state)
                {
                    case (State.Idle):
                        CheckForDangers();
                        IdleBehaviour();
                        break;
                    case (State.Roaming):
                        CheckForDangers();
                        RoamingBehaviour();
                        break;
                    case (State.Fleeing):
                        FleeingBehaviour();
                        break;
                    case (State.Hiding):
                        HidingBehaviour();
                        break;
                    case (State.Chasing):
                        CheckForDangers();
                        ChasingBehaviour();
                        break;
                    case (State.Flocking):
                        RoamingBehaviour();
                        break;
                }
                yield return new WaitForSeconds(m_tickRate > 0f? m_tickRate : Time.deltaTime);
            }
        }

        protected virtual void IdleBehaviour()
        {
            // With a tick of 0.1, idle time reaches 3.0 after 30 ticks, and it must then exceed
            // that tick's random draw.
            _idleTime += m_tickRate > 0f ? m_tickRate : Time.deltaTime;
            if (_idleTime > Random.Range(m_MinIdleTime, m_MaxIdleTime + 1))
            {
                GetRandomPosition();
            }
        }

        protected void Roam()
        {
            m_Agent.SetDestination(_currentDestination);
            m_Animator.SetBool("Run", false);
            m_Animator.SetBool("Walk", true);
            m_Agent.speed = m_RoamingSpeed;
            state = State.Roaming;
        }

        /// <summary>
        /// This samples within 2 units on the Walkable area only (1 &lt;&lt; area index gives its
        /// mask bit). It writes _currentDestination only on success and leaves it unchanged
        /// otherwise.
        /// </summary>
        protected bool GetNavMeshPoint(Vector3 refPos)
        {
            if (NavMesh.SamplePosition(refPos, out NavMeshHit hit, 2f, 1 << NavMesh.GetAreaFromName("Walkable")))
            {
                _currentDestination = hit.position;
                return true;
            }
            return false;
        }

        protected void GetRandomPosition()
        {
            // The unit circle lies in x and y, so y is moved into z to place the point on the
            // ground. For example, (0.5, -0.25) * 4 = (2, -1) around a spawn point of (10, 0, 20)
            // gives (12, 0, 19).
            _randomPos = Random.insideUnitCircle * m_MaxDistanceToSpawn;
            _randomPos.x += Spawn._newSpawnPosition.x;
            _randomPos.z = _randomPos.y;
            _randomPos.y = Spawn._newSpawnPosition.y;
            _randomPos.z += Spawn._newSpawnPosition.z;
            if (Vector3.SqrMagnitude(_randomPos - transform.position) <= m_MinRoamingDistance * m_MinRoamingDistance)
            {
                return;
            }
            if (GetNavMeshPoint(_randomPos))
            {
                Roam();
            }
        }

        /// <summary>
        /// If no path to the destination exists, the creature hides and is handed back to its
        /// spawner. Reaching the stopping distance returns it to Idle through Stop.
        /// </summary>
        protected virtual void RoamingBehaviour()
        {
            if (!m_Agent.CalculatePath(_currentDestination, new NavMeshPath()))
            {
                Hide();
                return;
            }
            if (m_Agent.remainingDistance <= m_Agent.stoppingDistance)
            {
                Stop();
            }
        }

        protected virtual void FleeingBehaviour()
        {
            // The cap is checked before arrival, so a creature that has used up its escapes hides
            // even if it reaches its flee point on the same tick.
            if (_flightCount >= m_MaxEscapes) //Fleeing X times: Hide.
            {
                Hide();
                return;
            }
            if (m_Agent.remainingDistance <= m_Agent.stoppingDistance)
            {
                Stop();
            }
        }

        private void HidingBehaviour()
        {
            if (m_Kind == Kind.Crab && _hiding)
            {
                // Both conditions are needed: only crabs sink, and only after AnimateHide has run.
                transform.Translate(-Vector3.up * Time.deltaTime * m_CrabDisplacementHiding);
            }
            if (!_destroyed)
            {
                _destroyed = true;
                // RemoveCreature destroys this object five seconds later, so it stays in the
                // scene, and in the static lists until OnDisable runs, for that time.
                Spawn.RemoveCreature(this);
            }
        }

        private void ChasingBehaviour()
        {
            // A chase ends when the prey object is gone, the agent has arrived, or no path to the
            // last destination remains. Otherwise, each tick follows the prey's current position.
            if (_currentPrey == null || m_Agent.remainingDistance <= m_Agent.stoppingDistance || !m_Agent.CalculatePath(_currentDestination, new NavMeshPath()))
            {
                Stop();
                return;
            }
            if (GetNavMeshPoint(_currentPrey.transform.position))
            {
                m_Agent.SetDestination(_currentDestination);
            }
            else
            {
                Stop();
            }
        }

        protected virtual void Stop()
        {
            m_Agent.SetDestination(transform.position);
            m_Agent.speed = m_RoamingSpeed;
            m_Animator.SetBool("Run", false);
            m_Animator.SetBool("Walk", false);
            _idleTime = 0f;
            state = State.Idle;
        }

        /// <summary>
        /// This search only looks through AllRabbits. The accepted squared distance becomes the new
        /// limit, so each later rabbit must be closer: with a range of 8, a rabbit at 36 is taken
        /// and one at 49 is then skipped. Rabbits inside the stopping distance are ignored.
        /// </summary>
        protected bool CheckForPreys() //Also tells if it can chase.
        {
            float fleeDirSqrMagnitude = m_PreyDetectionRange * m_PreyDetectionRange; //Just a comparison value.
            _currentPrey = null;
            foreach (Creature Rabbit in AllRabbits)
            {
                if (Rabbit.state != State.Hiding)
                {
                    _dist = Vector3.SqrMagnitude(transform.position - Rabbit.transform.position); //Faster than .magnitude, as it skips the square root.
                    if (_dist <= fleeDirSqrMagnitude && _dist >= m_Agent.stoppingDistance * m_Agent.stoppingDistance)
                    {
                        if (NavMesh.SamplePosition(Rabbit.transform.position, out NavMeshHit preyHit, 2f, 1 << NavMesh.GetAreaFromName("Walkable")))
                        {
                            NavMeshPath path = new NavMeshPath();
                            if (NavMesh.CalculatePath(transform.position, preyHit.position, 1 << NavMesh.GetAreaFromName("Walkable"), path))
                            {
                                _currentDestination = preyHit.position;
                                fleeDirSqrMagnitude = _dist;
                                _currentPrey = Rabbit;
                            }
                        }
                    }
                }
            }
            // _currentPrey is cleared at the start of each search, so only a prey found above
            // can start a Chase here.
            if (_currentPrey != null)
            {
                Chase();
                return true;
            }
            return false;
        }

        private void Chase()
        {
            m_Agent.SetDestination(_currentDestination);
            m_Agent.speed = m_RunningSpeed;
            m_Animator.SetBool("Walk", false);
            m_Animator.SetBool("Run", true);
            state = State.Chasing;
        }

        private void CheckForDangers()
        {
            // Repeating the check here protects calls from the Idle, Roaming and Chasing cases of
            // the loop.
            if (state == State.Flocking || state == State.Hiding || state == State.Fleeing)
            {
                return; //Don't check for danger when already hiding or fleeing.
            }
            if (IsDangerClose())
            {
				// GetFleeTarget may already call Hide when no candidate is found. In that case
				// _Targets is empty, target comes back as zero, and the second Hide call returns
				// early.
				GetFleeTarget();
                GetTargetAwayFromDanger(out Vector3 target);
				// Vector3.zero also means "no target", so a candidate exactly at the world origin
				// is treated as if there were none.
				if (target != Vector3.zero)
				{
					_currentDestination = target;
					Flee();
				}
                else
                {
                    Hide();
                }
            }
        }

        protected virtual void Flee()
        {
            // Already fleeing does nothing, so only the first flee from each danger counts toward
            // m_MaxEscapes.
            if (state == State.Fleeing || state == State.Flocking)
            {
                return;
            }
            _flightCount++;
            m_Agent.SetDestination(_currentDestination);
            m_Agent.speed = m_RunningSpeed;
            m_Animator.SetBool("Walk", false);
            m_Animator.SetBool("Run", true);
            state = State.Fleeing;
        }

        /// <summary>
        /// Threats are the player for every kind, visible non-hiding foxes for rabbits and crabs,
        /// and visible non-hiding rabbits for crabs. All use the same squared escape distance. For
        /// example, the player at (0, 0, 0) and a fox at (4, 0, 0) average to a danger centre of
        /// (2, 0, 0).
        /// </summary>
        protected bool IsDangerClose()
        {
            _dangerCount = 0;
            _dangerCenter = Vector3.zero;
            if (Vector3.SqrMagnitude(transform.position - Singleton<Player>.Instance.transform.position) <= _minDistToPlayer)
            {
                _dangerCenter += Singleton<Player>.Instance.transform.position;
                _dangerCount++;
            }
            if (m_Kind == Kind.Rabbit || m_Kind == Kind.Crab)
            {
                foreach (Creature Fox in AllFoxes)
                {
                    if (Fox.p_CreatureRenderer.isVisible && Fox.state != State.Hiding && Vector3.SqrMagnitude(transform.position - Fox.transform.position) <= _minDistToPlayer)
                    {
                        _dangerCenter += Fox.transform.position;
                        _dangerCount++;
                    }
                }
            }
            if (m_Kind == Kind.Crab)
            {
                foreach (Creature Rabbit in AllRabbits)
                {
                    if (Rabbit.p_CreatureRenderer.isVisible && Rabbit.state != State.Hiding && Vector3.SqrMagnitude(transform.position - Rabbit.transform.position) <= _minDistToPlayer)
                    {
                        _dangerCenter += Rabbit.transform.position;
                        _dangerCount++;
                    }
                }
            }
            if (_dangerCount > 0)
            {
                _dangerCenter /= _dangerCount;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A candidate must carry a matching tag, be at least 5 units away (25 is 5 squared), and
        /// have a NavMesh point within 3 units of a randomly offset spot that the agent can reach.
        /// When none is found, the method recurses with range + 5 and hides once range exceeds the
        /// maximum.
        /// </summary>
        private void GetFleeTarget(int range = 0)
        {
            if (m_TargetsTags.Count == 0)
            {
                return;
            }
            _Targets.Clear();
            _Targets.TrimExcess();
            foreach (Collider collider in Physics.OverlapSphere(transform.position, m_MinTargetDetectionRange + range, m_TargetsLayer, QueryTriggerInteraction.Collide))
            {
                if(MatchTag(collider.tag))
                {
                    if (Vector3.SqrMagnitude(transform.position - collider.transform.position) >= 25f)
                    {
                        if (NavMesh.SamplePosition(collider.transform.position + Random.onUnitSphere, out NavMeshHit _Target, 3f, 1 << NavMesh.GetAreaFromName("Walkable")))
                        {
                            NavMeshPath path = new NavMeshPath();
                            if (m_Agent.CalculatePath(_Target.position, path))
                            {
                                _Targets.Add(_Target.position);
                            }
                        }
                    }
                }
            }
            if (_Targets.Count == 0)
            {
                if (range <= m_MaxTargetDetectionRange)
                {
                    GetFleeTarget(range + 5);
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// The dot product compares the direction from the target to the creature with the
        /// direction from the danger to the creature. A value near -1 means the target lies on the
        /// far side of the creature from the danger. For example, with the creature at 0, danger at
        /// (1, 0, 0) and target at (-1, 0, 0), the dot is -1.
        /// </summary>
        protected virtual void GetTargetAwayFromDanger(out Vector3 target)
        {
            target = Vector3.zero;
            // Starting at 1 means the first candidate is always taken, because a dot of two unit
            // vectors never exceeds 1. Ties go to the later candidate.
            float minDot = 1f;
            foreach (Vector3 Target in _Targets)
            {
                _dotDirTargetXDanger = Vector3.Dot((transform.position - Target).normalized, (transform.position - _dangerCenter).normalized);
                if (_dotDirTargetXDanger <= minDot)
                {
                    minDot = _dotDirTargetXDanger;
                    target = Target;
                    if (minDot < -0.7f)
                    {
                        //Target will always be better than this. No costing it any more resources.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The agent is disabled and the state becomes Hiding at once, so the next tick hands the
        /// creature to the spawner even before the animation starts. A delay, when asked for, is 0
        /// to 2.0 seconds in steps of 0.1, from 0..20 times 0.1.
        /// </summary>
        protected void Hide(bool delay = false)
        {
            if (state == State.Hiding)
            {
                return;
            }
            m_Agent.speed = m_RoamingSpeed;
            m_Agent.isStopped = true;
            m_Agent.enabled = false;
            m_Animator.SetBool("Run", false);
            m_Animator.SetBool("Walk", false);
            float delayTime = delay ? Random.Range(0, 21) * 0.1f : 0f;
            Invoke("AnimateHide", delayTime);
            state = State.Hiding;
        }

        private void AnimateHide()
        {
            m_Animator.SetBool("Hide", true);
            _hiding = true;
        }

        /// <summary>
        /// The comparison is an exact string match, and the method returns on the first tag that
        /// matches.
        /// </summary>
        private bool MatchTag(string colTag)
        {
            foreach (string tag in m_TargetsTags)
            {
                if (colTag == tag)
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void OnDisable()
        {
            // Leaving the shared lists here keeps destroyed creatures out of other creatures' prey
            // and danger searches.
            UpdateLists(false);
            StopCoroutine("Behaviour");
        }
    }
}
