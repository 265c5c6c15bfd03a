/*
 * Drives a NavMesh enemy whose decisions come from a NodeCanvas behaviour tree, while this
 * component keeps the shared state that the tree's tasks read and write: attack cooldowns, anger,
 * dodging, knockback and navigation speed. Each FixedUpdate feeds agent velocity and facing into
 * the Animator, tilts an aim transform to the ground and decays hit and crit counters after a
 * quiet spell. Incoming hits go through PreHitChecks and then Hit, which together decide recoil,
 * dodge immunity and berserk mode. The task classes further down pick an attack, wait until it is
 * aimed, play it through its phases with hitboxes and projectiles, and read patrol and roam
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stem;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(BehaviourTreeOwner))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(VisionSettings))]
[RequireComponent(typeof(RespawnHandler))]
public class Enemy_Navmesh : MonoBehaviour, IKillable
{
   #region Enemy Descriptor
   /// <summary>
   /// Written to vision.rangeModifier by EnterCombat; EnterHunt and ExitEncounter set it back to 0.
   /// </summary>
   public  const  int  COMBAT_SIGHT_INCREASE = 3;
   public string enemyType;

    #region Enemy Settings

    public float rotationSpeed = 90f;
    public Vector3 rotationAxes = Vector3.zero;
    public float pathRecalculationTime = 0.25f;
    /// <summary>
    /// Used only as a threshold for Time.time.
    /// </summary>
    private float nextRecalc;
    public bool canOptimize = true;

    //-- Size --//
    public SizeRandomizer sizeRange;

    //-- Movement Speeds --//
    public float walkSpeed;
    public float runSpeed;
    public bool directionalWalking;
    public float normSpeed;
    public bool rootMotion;

    /// <summary>
    /// Holds the speed that EndRootMotion restores. HandleAnimation refreshes it whenever the agent
    /// speed is non-zero, so it keeps the last real speed through a zero-speed root-motion phase.
    /// </summary>
    public float lastNavSpeed;
    /// <summary>
    /// Agent acceleration cached in Setup, so FixedUpdate can restore it after an attack has raised
    /// it to 30.
    /// </summary>
    private float accelCache;
    private float animYRot;

    //-- Self Defence --//
    //Enemy Knockback
    public bool knockBack;
    public float rotationCache;
    public float acceleratoionCache;
    public float knockBackTime;
    public Vector3 knockBackDir;
    public float hitForce;
    public bool normalAlign;
    public float alignSpeed = 90f;
    public LayerMask groundMask;
    public Transform aim;
    public Vector3 aimtarget;

    #region Attacking

    //-- Attacking --//
    public List<EnemyAttack> attacks = new List<EnemyAttack>();
    public float nextAttack;

    #endregion

    #region Aggression

    //Aggression 
    public int hitCount;
    public int critCount;
    public bool recoil;
    /// <summary>
    /// Time at which berserk mode ends; the anger property compares Time.time against it.
    /// </summary>
    private float beserkEnd;
    /// <summary>
    /// Hit and crit counters are cleared in FixedUpdate once Time.time passes this; every hit
    /// pushes it coolDown seconds ahead.
    /// </summary>
    private float coolDownTime;

    #endregion

    #region Taunt

    public bool canTaunt;
    public float nextTaunt;
    
    [SoundID] public ID tauntSFX = null;
    
    #endregion

    #region Dodging

    public bool isAttacking;
    public bool canDodge;
    public bool isDodging;
    /// <summary>
    /// Compared with an integer roll from 0 to 100 inclusive in CanDodge, so 25 lets rolls 0 to 25
    /// through, which is 26 of 101 outcomes.
    /// </summary>
    [Range(0, 100)] public int dodgeChance;
    public UnityEvent onDodge;

    private float nextDodge;

    public AnimationClip dodgeAnim;
    /// <summary>
    /// Sampled at the normalized time of the Dodge state; only spans coloured exactly green count
    /// as invulnerable.
    /// </summary>
    public Gradient iFrames;

    #endregion

    public bool tiedToSpawner;
    public EnemySpawner spawner;
    
    #endregion

    #region Private Vars/Props

    //--Initial Position--//
    [HideInInspector]
    public Vector3 initialPosition = Vector3.zero;

    //--Ranges--//
    public float engageDistance = 2;
    public float fleeDistance = 1;
    public float attackRate = 2f;
    public int huntTime = 20;
    public int huntRadius = 20;
    public int critRetaliation = 2;
    public int coolDown = 3;
    public float beserkTime = 5f;
    [Range(0, 100)] public int tauntChance = 25;
    public int tauntDistance = 8;
    public int tauntCoolDown = 10;

    //-- Dodging --//
    public float dodgeCoolDown = 2;
    public int dodgeDistance = 3;

    //-- Idle & Roam Behaviour --//
    public IdleBehaviour idleType = IdleBehaviour.Roam;
    public RoamSettings roam;

    /// <summary>
    /// Deactivates the whole GameObject when optimisation is allowed, the enemy is within 20 units
    /// of its spawn point and the target is more than 30 units away. For example, 10 units from
    /// home with the target 40 away turns it off. Hunting enemies and dead ones are never toggled.
    /// Otherwise the object is set active, so the same call can switch it back on.
    /// </summary>
    public void Toggle()
    {
        if (idleType == IdleBehaviour.Hunt || health.HP == 0)
            return;

        if (!vision || !vision.target)
            return;

        var bool1          = canOptimize;
        var bool2          = Vector3.Distance(transform.position, initialPosition) < 20;
        var bool3          = Vector3.Distance(transform.position, vision.target.position) > 30;
        this.gameObject.SetActive(!(bool1 && bool2 && bool3));
    }

    //-- Patrol Behaviour --//
    public PatrolSettings patrol;

    //--AI Targets--//
    public bool targetVisible
    {
        // Visibility is false without a vision component or target; only then is the more
        // expensive CheckForPlayer called.
        get { return vision && vision.target ? vision.CheckForPlayer() : false; }
    }

    /// <summary>
    /// Berserk lasts from the crit that reaches critRetaliation until beserkEnd, which ProcessAnger
    /// sets.
    /// </summary>
    public  Anger   anger => Time.time < beserkEnd ? Anger.Beserk : Anger.Normal;

    /// <summary>
    /// Moves the aim transform toward a point 2 units out along the ground normal, so a rig that
    /// follows it can tilt to slopes.
    /// </summary>
    private void LayFlatOnGround()
    {
        if (!normalAlign || !aim) return;

        // The ray starts 0.2 units above the pivot and is 0.5 long, so it only finds ground up to
        // 0.3 units below the feet. With no hit the aim point falls back to straight up.
        Ray ray = new Ray(transform.position + Vector3.up * 0.2f, Vector3.down);
        Quaternion finalRot = Quaternion.identity;

        if (Physics.Raycast(ray, out RaycastHit groundHit, 0.5f, groundMask))
        {
            aimtarget = transform.position + groundHit.normal * 2f;
        }
        else
            aimtarget = transform.position + (Vector3.up * 2f);

        // MoveTowards limits the aim to alignSpeed units per second, which smooths sudden changes
        // in the normal.
        aim.position = Vector3.MoveTowards(aim.position, aimtarget, alignSpeed * Time.deltaTime);
    }

    private float   freezeDelay = 2;
    private float   nextFreeze;
    public  bool    logStopMessage;

    
    #endregion

    #region World Hooks

    public VisionSettings vision;
    public Health health;
    public NavMeshAgent navAgent;
    public BehaviourTreeOwner treeOwner;
    public Animator anim;
    public RespawnHandler respawner;
    
    #endregion

    #endregion

    #region Public Events

    public UnityEvent OnRetaliate;

    #endregion

    #region Global Props

    public bool TauntReady
    {
        get { return Time.time > nextTaunt; }
    }

    /// <summary>
    /// Reads the Animator each time it is accessed, so it reflects the current frame of the dodge.
    /// </summary>
    public bool inIFrames => InIFrames();

    /// <summary>
    /// Any body falling below this height is killed in FixedUpdate.
    /// </summary>
    const float AbyssDepth = -100;

    #endregion

    private float currentVelocity;
    public Vector3 normDirection = Vector3.zero;

    #region Unity Methods

    #region Init

    /// <summary>
    /// Reset runs in the editor, so component references fill in as soon as the script is added.
    /// </summary>
    void Reset()
    {
        Setup();
    }

    private void Awake()
    {
        Setup();

        // The spawn point is shared with the roam settings, which fall back to it when no explicit
        // centre is set, and Toggle uses it as the home position.
        initialPosition = transform.position;
        roam.initialPosition = initialPosition;
        sizeRange.Randomize();
    }

    /// <summary>
    /// Re-registers event handlers and the manager entry each time the object is enabled, including
    /// after Toggle re-enables it, and clears attack and aggression state left from before.
    /// </summary>
    void OnEnable()
    {
        Subscribe();
        EnemyManager.AddEnemyToManager(this);
        EndKnockback();
        hitCount = 0;
        critCount = 0;
        isAttacking = false;
    }

    void OnDisable()
    {
        // Unsubscribing here pairs with OnEnable, so disabled enemies stop reacting to player
        // attacks. Disabling also drops the enemy from any encounter.
        Unsubscribe();
        EndKnockback();
        ExitEncounter();
        canOptimize = true;
    }

    void OnDestroy()
    {
        EnemyManager.RemoveEnemyFromManager(this);
    }

    void Subscribe()
    {
        EventHandler.EntityAttacked += OnEntityAttacked;
        EventHandler.PlayerAttackEnded += OnPlayerAttackEnded;
    }

    void Unsubscribe()
    {
        EventHandler.EntityAttacked -= OnEntityAttacked;
        EventHandler.PlayerAttackEnded -= OnPlayerAttackEnded;
    }

    void Setup()
    {
        vision       = GetComponent<VisionSettings>();
        navAgent     = GetComponent<NavMeshAgent>();
        health       = GetComponent<Health>();
        treeOwner    = GetComponent<BehaviourTreeOwner>();
        respawner    = GetComponent<RespawnHandler>();
        anim         = GetComponentInChildren<Animator>();
        // Needs the NavMeshAgent, which RequireComponent guarantees, before acceleration can be
        // cached.
        accelCache   = navAgent.acceleration;
    }

    #endregion

    private void Update()
    {
        if (!navAgent.hasPath && logStopMessage)
        {
            if (Time.time > nextFreeze)
            {
                nextFreeze = Time.time + freezeDelay;
            }
        }
    }

    private void FixedUpdate()
    {
        HandleAnimation();
        LayFlatOnGround();

        // A fixed acceleration of 30 while attacking, otherwise the value cached at setup.
        navAgent.acceleration = isAttacking ? 30 : accelCache;

        if (Time.time > coolDownTime)
        {
            hitCount = 0;
            critCount = 0;
        }

        // Outside berserk, a crit count that reached the threshold is cleared. A build-up only
        // survives to OnPlayerAttackEnded if it lands before the next physics step or while
        // berserk.
        if (anger != Anger.Beserk)
        {
            if (critCount >= critRetaliation)
            {
                critCount = 0;
            }
        }

        // The HP check makes sure Kill runs only once while the body keeps falling.
        if (health.HP > 0 && transform.position.y < AbyssDepth)
            Kill();
    }

    #endregion

    #region Animation

    private float currentAngleToTarget;

    private Vector3 relativeVelocity => transform.InverseTransformDirection(navAgent.velocity);

    /// <summary>
    /// Speed is normalized against runSpeed. For example, a velocity of 3 with a runSpeed of 6
    /// targets 0.5, and SmoothDamp eases toward it before it is clamped to 0..1.
    /// </summary>
    private void HandleAnimation()
    {
        var calcSpeed = (navAgent.velocity.magnitude / runSpeed);
        normSpeed = Mathf.Clamp01(Mathf.SmoothDamp(normSpeed, calcSpeed, ref currentVelocity, Time.deltaTime * navAgent.acceleration));
        // The agent turns only while following a path and not attacking, so attacks keep the
        // facing they started with.
        navAgent.updateRotation = navAgent.hasPath && !isAttacking;
        
        if (directionalWalking)
        {
            // Directional walking sends local-space velocity as X and Y blend values; otherwise
            // only forward speed drives Y.
            normDirection = transform.InverseTransformDirection(navAgent.velocity);
            anim.SetFloat("X", normDirection.normalized.x);
            anim.SetFloat("Y", normDirection.normalized.z);
        }
        else
        {
            anim.SetFloat("Y", normSpeed);
        }

        // Sends the inverse of the Animator's world scale, so an enemy enlarged by SizeRandomizer
        // gets a lower value.
        var constrain = 1f / anim.transform.lossyScale.x;
        anim.SetFloat("NormalizedSpeed", constrain);

        anim.SetFloat("NormalizedVelocity", normSpeed);

        float targetAngle = Mathf.Clamp(CalculateAngleToTarget(), -90f, 90f);
        // The head and body turn follows the target angle by at most 2 degrees per physics step,
        // clamped to a quarter turn each side. It is divided by 90 so the Animator gets -1 to 1,
        // and 0 while the target is hidden or an attack is playing.
        animYRot = Mathf.MoveTowards(animYRot, targetAngle, 2f); // Adjust 2f if needed

        float normYRot = (targetVisible && !isAttacking) ? animYRot / 90f : 0f;

        anim.SetFloat("Rot_Y", normYRot);

        if (navAgent.speed != 0)
            lastNavSpeed = navAgent.speed;
    }

    /// <summary>
    /// Signed yaw from the enemy's forward to the target, measured on the flat ground plane.
    /// Positive is a turn to the right about world up.
    /// </summary>
    private float CalculateAngleToTarget()
    {
        if (!vision || !vision.target)
            return 0f;

        Vector3 targetDirection = vision.target.position;
        targetDirection.y              = 0;
        Vector3 direction      = transform.position;
        direction.y            = 0;

        Vector3 fwd    = (targetDirection - direction).normalized;
        fwd.y = 0;

        return Vector3.SignedAngle(transform.forward, fwd, Vector3.up);
    }

    /// <summary>
    /// Halts the agent so animation root motion can move the body; the current speed is saved for
    /// EndRootMotion.
    /// </summary>
    public void StartRootMotion()
    {
        lastNavSpeed           = navAgent.speed;
        navAgent.speed         = 0;
        navAgent.ResetPath();
        navAgent.isStopped = true;
    }

    public void EndRootMotion()
    {
        navAgent.isStopped = false;
        navAgent.speed = lastNavSpeed;
        navAgent.isStopped = false;
    }

    #endregion

    #region Aggression TBD

    /// <summary>
    /// Raised once a player attack finishes; enough crits in the current window trigger the
    /// retaliation event.
    /// </summary>
    void OnPlayerAttackEnded()
    {
        if (critCount >= critRetaliation)
        {
            OnRetaliate.Invoke();
        }
    }

    #endregion

    #region Damage's Edge

    /// <summary>
    /// Returns false to cancel a hit that lands during dodge invulnerability. Any other hit during
    /// a dodge ends the dodge and forces recoil, overriding the result of InduceRecoil.
    /// </summary>
    public bool PreHitChecks(ref HitInformation info)
    {
        recoil = InduceRecoil(info);

        if (isDodging)
        {
            if (info.dodge && InIFrames())
                return false;
            else
            {
                isDodging = false;
                recoil = true;
            }
        }
        
        health.onHit.Invoke();
        return true;
    }

    private bool InIFrames()
    {
        if (anim)
        {
            // Animator layer 1 must hold a state named Dodge, or the enemy is never invulnerable.
            var state = anim.GetCurrentAnimatorStateInfo(1);

            if (!state.IsName("Dodge"))
                return false;

            return iFrames.Evaluate(state.normalizedTime) == Color.green;
        }

        return false;
    }

    private void OnEntityAttacked(Transform attacker, bool isCrit)
    {
        // Only attacks from the current vision target can prompt a dodge.
        if (attacker != vision.target)
            return;

        if (CanDodge())
        {
            Dodge();
        }
    }

    /// <summary>
    /// In order, the gates are dodging enabled and off cooldown, the chance roll, the target within
    /// dodgeDistance, and the target facing within 90 degrees of the enemy. The cooldown is set
    /// only when all of them pass, so failed attempts do not delay the next try.
    /// </summary>
    bool CanDodge()
    {
        if (!canDodge || Time.time < nextDodge)
            return false;

        if (Random.Range(0, 101) > dodgeChance ||
            Vector3.Distance(transform.position, vision.target.position) > dodgeDistance)
            return false;

        if (Vector3.Angle(vision.target.forward, -vision.directionToTarget.normalized) > 90)
            return false;

        nextDodge = Time.time + dodgeCoolDown;
        return true;
    }

    public void Dodge()
    {
        // The dodge direction is the negated local direction to the target, so the blend tree
        // moves the body away from the attacker.
        var relDirection = -transform.InverseTransformDirection(vision.directionToTarget);

        anim.SetFloat("Dodge_X", relDirection.x);
        anim.SetFloat("Dodge_Y", relDirection.z);

        onDodge.Invoke();
    }

    public void Hit(HitInformation info)
    {
        if (health.HP <= 0)
            return;

        // The hit direction feeds the hit-reaction blend and is kept for the knockback movement in
        // MoveWithForce.
        anim.SetFloat("Hit_X", info.RawHitDirection.x);
        anim.SetFloat("Hit_Y", info.RawHitDirection.z);
        knockBackDir = info.RawHitDirection;
        hitForce = info.hitForce;
        ProcessAnger(info.isCrit);
    }

    /// <summary>
    /// Pushes the agent along the hit direction at 1 / knockBackSpeed units per second, because the
    /// force cancels out of the coefficient. A knockBackSpeed of 0.2 gives 5 units per second
    /// whatever the hit force.
    /// </summary>
    public void MoveWithForce()
    {
        if (hitForce == 0 || knockBackSpeed == 0)
        {
            return;
        }

        var force = hitForce;
        var coeficient = (force) / (knockBackSpeed * force);

        var distance = force / coeficient;

        navAgent.Move((knockBackDir.normalized) * coeficient * Time.deltaTime);
    }

    public void Die(HitInformation info = null)
    {
        if (!string.IsNullOrEmpty(enemyType))
        {
            // Each enemy type adds to its own kill statistic under the stats manager's prefix,
            // next to the global count.
            EventHandler.OnAddStat(enemyType, 1, StatsManager._instance.EnemyKilledPrefix);
        }
        
        EventHandler.OnAddStat("Enemies Killed", 1);
        EventHandler.OnEnemyKilled(transform);
        
        EnemyManager.RemoveEnemyFromEncounter(this);
    }

    public void Kill()
    {
        // Death goes through Health, which keeps HP changes and death handling in one place.
        health.SetHP(0, null);
    }

    /// <summary>
    /// The crit that brings the count to exactly critRetaliation starts berserk; later crits in the
    /// same window do not extend it. Every hit restarts the cooldown window that clears the
    /// counters.
    /// </summary>
    private void ProcessAnger(bool isCrit)
    {
        if (isCrit)
        {
            critCount++;

            if (critCount == critRetaliation)
                beserkEnd = Time.time + beserkTime;
        }

        hitCount++;
        coolDownTime = Time.time + coolDown;
    }

    /// <summary>
    /// A forced recoil also cancels an ongoing attack. Berserk enemies shrug off normal hits, and
    /// otherwise only the first hit in a window or a crit causes recoil.
    /// </summary>
    private bool InduceRecoil(HitInformation info)
    {
        if (info.forceRecoil)
        {
            isAttacking = false;
            return true;
        }

        if (anger == Anger.Beserk)
            return false;

        if (hitCount == 0 || info.isCrit)
            return true;

        return false;
    }

    #region Knockback

    public float knockBackSpeed = 0.2f;
    public float knockBackAnimTime = 0.66f;
    public float hitAcceleration = 100;

    public void StartKnockback()
    {
        if (hitForce == 0 || knockBackSpeed == 0)
        {
            knockBackTime = 0;
            return;
        }

        if (!knockBack)
        {
            knockBack             = true;
        }

        var force      = hitForce;
        // The coefficient reduces to 1 / knockBackSpeed, so knockBackTime equals hitForce ×
        // knockBackSpeed. For example, a force of 5 with a speed of 0.2 gives 1 second.
        var coeficient = force / (knockBackSpeed * force);
        knockBackTime = force / coeficient;

    }

    public void EndKnockback()
    {
    }

    #endregion

    #endregion

    #region Aggression Management

    public void EnterCombat()
    {
        if (logStopMessage)
            Debug.LogFormat("Enter Combat: {0}", name);
        
        // Combat registration also widens sight by COMBAT_SIGHT_INCREASE, so an engaged enemy
        // keeps track of the player from further away.
        EnemyManager.AddEnemyToCombat(this);

        vision.rangeModifier = COMBAT_SIGHT_INCREASE;
    }

    public void EnterHunt()
    {
        if (logStopMessage)
            Debug.LogFormat("Enter Hunt: {0}", name);
        EnemyManager.AddEnemyToHunting(this);

        vision.rangeModifier = 0;
    }

    public void ExitEncounter()
    {
        EnemyManager.RemoveEnemyFromEncounter(this);

        vision.rangeModifier = 0;
    }

    #endregion

    #region Taunts

    /// <summary>
    /// Plays at the enemy's position at the time of the call and does not follow it.
    /// </summary>
    public void PlayTauntFX()
    {
        SoundManager.Play3D(tauntSFX, transform.position);
    }

    /// <summary>
    /// TauntReady stays false until tauntCoolDown seconds after this call.
    /// </summary>
    public void SetNextTaunt()
    {
        nextTaunt = Time.time + tauntCoolDown;
    }

    #endregion
}

#region Classes and Enums

#region Enemy Settings

#region Patrolling

/// <summary>
/// Serialized waypoint route that the patrol tasks read through currentPoint and move along through
/// StepAlongPath.
/// </summary>
[Serializable]
public class PatrolSettings
{
    public PatrolType patrolType;

    public Waypoint[] points     = new Waypoint[0];
    public int        pathStep;
    /// <summary>
    /// Indexes without a bounds check, so an empty points array fails on read.
    /// </summary>
    public Waypoint   currentPoint => points[pathStep];

    /// <summary>
    /// Random mode picks any index, including the current one. At the last point, OneShot stays put
    /// and Loop wraps to 0. PingPong reverses the array and then wraps to 0, which after the
    /// reversal is the point just reached. With A,B,C at C it becomes C,B,A with step 0, so C is
    /// visited again before B.
    /// </summary>
    public void StepAlongPath()
    {
        if (patrolType == PatrolType.Random)
        {
            pathStep = Random.Range(0, points.Length);
            return;
        }

        if (pathStep == points.Length - 1)
        {
            if (patrolType == PatrolType.OneShot)
                return;

            if (patrolType == PatrolType.PingPong)
                Array.Reverse(points);
        }
        
        pathStep++;
        pathStep = (int) Mathf.Repeat(pathStep, points.Length);
    }
}

[Serializable]
public class Waypoint
{
    public Transform point;
    public float     wait;
}

[Serializable]
public class RoamSettings
{
    public Vector2 waitRange = new Vector2(1,2); 
    public Transform _center;
    public float radius;

    [HideInInspector]
    public Vector3 initialPosition;

    /// <summary>
    /// Each read rolls a new value between waitRange.x and waitRange.y.
    /// </summary>
    public float waitTime
    {
        get
        {
            return Random.Range(waitRange.x, waitRange.y);
        }
    }

    /// <summary>
    /// Uses the spawn position copied in Awake when no centre transform is assigned.
    /// </summary>
    public Vector3 center
    {
        get
        {
            if (!_center)
                return initialPosition;

            return _center.position;
        }
    }
}

[Serializable]
public class SizeRandomizer
{
    public Transform  mesh;
    public Vector2    range = Vector2.zero;

    /// <summary>
    /// Rolls r between range.x and range.y and adds r times the mesh's world x-scale to every local
    /// axis. For example, a range of (0, 0.2) on a mesh with a world scale of 1 grows each axis by
    /// up to 0.2. Awake calls it once per instance.
    /// </summary>
    public void Randomize()
    {
        var x     = (range.x * 100);
        var y     = (range.y * 100);
        var r     = Random.Range(x, y) / 100;
        var scale = (Vector3.one * (r * mesh.lossyScale.x));

        mesh.localScale += scale;
    }
}
#endregion

#endregion

#region Behaviour Tasks

#region Attacks

[Category("New Enemy Tasks")]
public class SelectAttack : ActionTask<Enemy_Navmesh>
{
   public BBParameter<float>       distanceToTarget;
   public BBParameter<EnemyAttack> chosenAttack;

   /// <summary>
   /// Tries three filters in turn: attacks in range and angle, then attacks in a buffered range and
   /// angle, then any attack that is ready. Each filter also requires the attack to be off cooldown
   /// and unlocked by the current health phase. The task fails and clears the blackboard attack
   /// while the global attack rate is running or nothing is ready.
   /// </summary>
   protected override void OnExecute()
   {
        if (Time.time < agent.nextAttack)
        {
            chosenAttack.value = null;
            EndAction(false);
            return;
        }

        List<EnemyAttack> attacks = agent.attacks.Where(x => x.WithinRange(distanceToTarget.value) 
                                                          && x.WithinAngle(agent.transform,
                                                               agent.vision.target)
                                                          && x.OffCooldown
                                                          && x.activePhase <= agent.health.currentPhase).ToList();

        PickAttackAtRandom(attacks);

        if (chosenAttack.value != null)
            return;

        attacks = agent.attacks.Where(x => x.WithinBufferedRange(distanceToTarget.value)
                                        && x.WithinAngle(agent.transform, agent.vision.target)
                                        && x.OffCooldown
                                        && x.activePhase <= agent.health.currentPhase)
                              .ToList();

        PickAttackAtRandom(attacks);

        if (chosenAttack.value != null)
            return;

        attacks = agent.attacks.Where(x => x.OffCooldown && x.activePhase <= agent.health.currentPhase).ToList();

        if (attacks == null || attacks.Count == 0)
        {
            chosenAttack.value = null;
            EndAction(false);
            return;
        }
        
        PickAttackAtRandom(attacks);
   }

    /// <summary>
    /// The chosen attack goes to the blackboard and the action ends successfully. The phase check
    /// repeats a condition every filter above already applies.
    /// </summary>
    private void PickAttackAtRandom(List<EnemyAttack> atks)
    {
        if (atks.Count == 0)
            return;

        var index = Random.Range(0, atks.Count);
        var chosenAttack = atks[index];

        if (chosenAttack.activePhase <= agent.health.currentPhase)
        {
            this.chosenAttack.value = chosenAttack;
            EndAction();
        }
        else
            PickAttackAtRandom(atks);
    }
}

[Category("New Enemy Tasks")]
public class CheckIfAttackIsAimed : ActionTask<Enemy_Navmesh>
{
    public BBParameter<Transform> target;
    public BBParameter<EnemyAttack> attack;
    public bool inRange;
    public bool inAngle;
    public bool wayTooClose;
    public float distanceDebug;
    public float minRange;

    /// <summary>
    /// Runs every tick until the attack is both in range and in angle, or until the target is
    /// almost on top of the enemy.
    /// </summary>
    protected override void OnUpdate()
   {
       if (attack.value == null)
       {
            EndAction(false);
            return;
        }

        var range = attack.value.WithinRange(agent.transform, target.value.transform);
        var angle = attack.value.WithinAngle(agent.transform, agent.vision.target);

        inRange  = range;
        inAngle  = angle;

        if (range && angle)
           EndAction(true);

        distanceDebug = Vector3.Distance(agent.transform.position, target.value.position);

        // The too-close distance is the attack's minimum range capped at 1, plus 0.1. A minimum of
        // 0.5 gives 0.6 and a minimum of 3 gives 1.1.
        var tooClose = (distanceDebug) <= (attack.value.range.x < 1 ? attack.value.range.x : 1) + .1f;

        wayTooClose = tooClose;
        //If you see the problem where the enemies just stop because the player is in the wrong plane, this is the reason.
        //You will want to make the player turn away from the enemy or somehow catch the enemy on the face or back side of the target
        if (tooClose)
            EndAction();
    }
}

[Category("New Enemy Tasks")]
public class AttackInRange : ConditionTask
{
    public BBParameter<EnemyAttack> attack;
    public BBParameter<Transform> target;

    protected override bool OnCheck()
    {
        // A missing attack counts as out of range.
        return (attack.value != null && attack.value.WithinRange(agent.transform, target.value));
    }
}

[Category("New Enemy Tasks")]
public class PullApartAttackInfo : ActionTask<Animator>
{
   public BBParameter<EnemyAttack> attackToPullApart;
   public BBParameter<string>      clipName;
   public BBParameter<float>       animationSpeed;
   public BBParameter<int>         animationLayer;

   protected override void OnExecute()
   {
        // Copies the chosen attack's clip, play speed and the Override layer index to the
        // blackboard, so the animation tasks can play it.
        clipName.value       = attackToPullApart.value.atkAnim.attackClip.name;
        animationSpeed.value = attackToPullApart.value.playSpeed;
        animationLayer.value = agent.GetLayerIndex("Override");
        EndAction();
    }
}

[Category("New Enemy Tasks")]
public class PerformAttack : ActionTask<Enemy_Navmesh>
{
   public BBParameter<EnemyAttack> attack;
   public float                    endTime;
   public float                    normTime;

   /// <summary>
   /// Progress through the attack from 0 to 1, measured in task elapsed time against the
   /// speed-adjusted clip length.
   /// </summary>
   private float normalizedTime => Mathf.InverseLerp(0, endTime, elapsedTime);

   private IProjectile spawnedProjectile;
   
   protected override void OnExecute()
   {
        // The clip length is divided by play speed. For example, a 1.2 second clip at speed 1.5
        // lasts 0.8 seconds.
        endTime = attack.value.atkAnim.attackClip.length / attack.value.playSpeed;
        agent.anim.SetFloat("AttackSpeed", attack.value.playSpeed);
        attack.value.StartAttack();
    }

    protected override void OnUpdate()
    {
        // The attack reports phase changes through OnPhaseChange. The action ends either when an
        // End phase arrives or when progress reaches 1, and both paths start the global attack
        // rate.
        attack.value.StepThroughAttack(normalizedTime, OnPhaseChange);

        normTime = normalizedTime;

        if (normalizedTime >= 1)
        {
            agent.nextAttack = Time.time + agent.attackRate;
            attack.value.EndAttack();

            if (attack.value.hitBox1)
                attack.value.hitBox1.gameObject.SetActive(false);

            EndAction();
        }
    }

    public void OnPhaseChange(AttackPhases phase)
    {
        if (phase == AttackPhases.Inactive)
        {
            if (attack.value.hitBox1)
                attack.value.hitBox1.gameObject.SetActive(false);

            if (attack.value.hitBox2)
                attack.value.hitBox2.gameObject.SetActive(false);
        }

        // Hitboxes get the attack's hit information just before they are enabled, so a shared
        // hitbox carries the data of the attack in use.
        if (phase == AttackPhases.Active)
        {
            SoundManager.Play3D(attack.value.attackSFX, agent.transform.position);

            if (attack.value.hitBox1)
            {
                attack.value.hitBox1.OnEnter = attack.value.hitInfo;
                attack.value.hitBox1.gameObject.SetActive(true);
            }

            if (attack.value.hitBox2)
            {
                attack.value.hitBox2.OnEnter = attack.value.hitInfo;
                attack.value.hitBox2.gameObject.SetActive(true);
            }
        }

        if (phase == AttackPhases.Crit)
            attack.value.PerformPhaseEffects(agent.health.currentPhase);

        if (phase == AttackPhases.SpawnProjectile)
        {
            SpawnProjectile();
        }

        // Shoot spawns a projectile if no earlier SpawnProjectile phase made one, fires it, and
        // releases the reference so the next shot spawns fresh.
        if (phase == AttackPhases.Shoot)
        {
            if (spawnedProjectile == null)
            {
                SpawnProjectile();
            }
            
            if (!attack.value.projectile)
                return;

            spawnedProjectile.Fire();
            spawnedProjectile = null;
            return;
        }

        if (phase == AttackPhases.End)
        {
            agent.nextAttack = Time.time + agent.attackRate;
            attack.value.EndAttack();
            EndAction();
        }
    }

    void SpawnProjectile()
    {
        if (!attack.value.projectile)
            return;

        // The projectile is parented to the spawn point, so it follows the attacker until it is
        // fired.
        var go = UnityEngine.Object.Instantiate(attack.value.projectile, attack.value.spawnPoint.position, attack.value.spawnPoint.rotation, attack.value.spawnPoint);
        spawnedProjectile = go.GetComponent<IProjectile>();

        spawnedProjectile.Spawn();
        
        // Stay hits reuse the enter hit information only when the attack asks for it; otherwise
        // they get a new empty HitInformation.
        spawnedProjectile.SetUp(spawnedProjectile.HitBox.hitMask, attack.value.hitInfo, attack.value.useEnterForStay ? attack.value.hitInfo : new HitInformation());
    }
}

[Category("New Enemy Tasks")]
public class CancelAttack : ActionTask<Enemy_Navmesh>
{
    public BBParameter<EnemyAttack> attack;
    public BBParameter<bool> isAttacking;
    
    /// <summary>
    /// Only an attack in progress is torn down: its hitboxes are disabled, the attack-rate cooldown
    /// starts, and the blackboard attack and flag are cleared. The action succeeds either way.
    /// </summary>
    protected override void OnExecute()
    {
        if (isAttacking.value)
        {
            agent.nextAttack = Time.time + agent.attackRate;
            attack.value.EndAttack();

            if (attack.value.hitBox1)
                attack.value.hitBox1.gameObject.SetActive(false);

            if (attack.value.hitBox2)
                attack.value.hitBox2.gameObject.SetActive(false);

            attack.value = null;
            isAttacking.value = false;
        }

        EndAction();
    }
}

[Category("New Enemy Tasks")]
public class ClearAttack : ActionTask<Enemy_Navmesh>
{
   public BBParameter<EnemyAttack> attack;

   protected override void OnExecute()
   {
        // Clearing the blackboard attack makes the next SelectAttack start from nothing.
        attack.value = null;
        EndAction();
    }
}

[Category("New Enemy Tasks")]
public class SendRotationInfoToAnimator : ActionTask<Animator>
{
    public BBParameter<Transform> target;
    public float animYRot;
    /// <summary>
    /// Same smoothing as the enemy's HandleAnimation, but with an explicit target and no visibility
    /// check. The task never ends, so it keeps updating until the tree stops it.
    /// </summary>
    protected override void OnUpdate()
    {
        var targetAngle = Mathf.Clamp(CalculateAngleToTarget(), -90f, 90f);
        animYRot        = Mathf.MoveTowards(animYRot, targetAngle, 2f);
        agent.SetFloat("Rot_Y", animYRot / 90);
    }
    
    private float CalculateAngleToTarget()
    {
        Vector3 targetDirection = target.value.position;
        targetDirection.y              = 0;
        Vector3 direction      = agent.transform.position;
        direction.y            = 0;

        Vector3 fwd    = (targetDirection - direction).normalized;
        fwd.y = 0;

        return Vector3.SignedAngle(agent.transform.forward, fwd, Vector3.up);
    }
}

#endregion

[Category("New Enemy Tasks")]
public class GetDirectionToPoint : ActionTask<GameObject>
{

}

[Category("New Enemy Tasks")]
public class ForceNavMeshSpeed : ActionTask<Enemy_Navmesh>
{
    public BBParameter<float> speed;

    /// <summary>
    /// Also updates lastNavSpeed, so a later EndRootMotion restores this forced speed.
    /// </summary>
    protected override void OnExecute()
    {
        agent.navAgent.speed = speed.value;
        agent.lastNavSpeed = speed.value;
        EndAction(true);
    }
}

#endregion

#region General NavMesh Tasks

[Category("Nav Mesh Tasks")]
[Description("Gets a position within area")]
public class GetPointInArea : ActionTask<NavMeshAgent>
{
    public BBParameter<Vector3> centre;
    public BBParameter<float> radius = 1f;
    public BBParameter<Vector3> destination;
    
    protected override void OnExecute()
    {
        // insideUnitSphere also offsets vertically; SetDestination places the path on the NavMesh
        // when it succeeds.
        Vector3 randomPosition = centre.value + Random.insideUnitSphere * radius.value;

        // The blackboard destination changes only when a path request is accepted. The agent's
        // resolved destination is stored, not the raw random point. The action succeeds either
        // way.
        if (agent.SetDestination(randomPosition))
        {
            destination.value = agent.destination;
        }
        EndAction();
    }
}

#endregion

#region Patrol Methods

[Category("Patrol Behaviour")]
public class GetWaypointInfo : ActionTask
{
    public BBParameter<PatrolSettings> patrolSettings;
    public BBParameter<float> waitTime;
    public BBParameter<Vector3> destination;
    
    protected override void OnExecute()
    {
        // Reads the current waypoint only; SetupNextWaypoint advances the route, so the tree must
        // run the two in order.
        waitTime.value = patrolSettings.value.currentPoint.wait;
        destination.value = patrolSettings.value.currentPoint.point.position;
        // Draws a cyan debug line to the destination that stays for 10 seconds.
        Debug.DrawLine(agent.transform.position, destination.value, Color.cyan, 10f);
        EndAction();
    }
}

[Category("Patrol Behaviour")]
public class SetupNextWaypoint : ActionTask
{
    public BBParameter<PatrolSettings> patrolSettings;

    protected override void OnExecute()
    {
        // Leaves the route's own rules to decide whether the index moves, wraps, reverses or
        // stays.
        patrolSettings.value.StepAlongPath();
        EndAction();
    }
}

#endregion

#region Roam Methods

[Category("Roam Behaviour")]
[Description("Gets the Roam Time from the Roam Settings")]
public class GetRoamWaitTime : ActionTask
{
    public BBParameter<RoamSettings> roamSettings;
    public BBParameter<float> waitTime;
    
    protected override void OnExecute()
    {
        // Each execution rolls a new wait from the roam settings' range.
        waitTime.value = roamSettings.value.waitTime;

        EndAction();
    }
}

#endregion

#endregion
