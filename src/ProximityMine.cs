using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(TriggerActivator))]
public class ProximityMine : MonoBehaviour
{
    public bool armed;

    //Lifetime of proximity mine
    public int lifeTime = 30;

    // How long it takes to arm the mine after instantiation
    public int armTime = 2;

    // The range at which the mine will begin seeking the player
    public int seekDistance = 5;

    // How frequently to check proximity to player in seconds
    public float seekInterval = 0.25f;

    //How quickly the mine will travel in the world space.
    public int acceleration = 10;

    //The top speed of the mine
    public int maxSpeed = 5;

    public Collider col;
    public bool playerInRange;
    /// <summary>
    /// Starts at zero, so the first check runs as soon as the mine is armed.
    /// </summary>
    private float nextSeek;
    public Rigidbody RB;

    private TriggerActivator trigger;
    private Transform target;

    void Start()
    {
        // Cached once, so a later change to PlayerInfo.player is not followed.
        target = PlayerInfo.player.transform;

        RB = GetComponent<Rigidbody>();
        RB.constraints = RigidbodyConstraints.FreezeRotation;

        trigger = GetComponent<TriggerActivator>();

        // A lifeTime of zero or less means the mine never self-destructs.
        if(lifeTime > 0)
            Invoke("SelfDestruct", lifeTime);

        StartCoroutine(ArmMine());
    }

    private Vector3 targetPos
    {
        get
        {
            if (!target) return transform.position;
            // Aims one unit off the player on every axis, unlike the range check, which uses the
            // raw position.
            return target.position + Vector3.one;
        }
    }


    void Update()
    {
        if (!armed) return;

        CheckProximity();

        // playerInRange keeps its value between checks, so force is applied every frame until the
        // next check clears it.
        if (playerInRange)
        {
            SeekPlayer();
        }
    }

    void CheckProximity()
    {

        // return if we haven't reached the next check timer
        if (Time.time < nextSeek) return;

        // set the time at which to perform the next seek
        nextSeek = Time.time + seekInterval;

        // check distance to player
        if (Vector3.Distance(transform.position, target.position) <= seekDistance)
        {
            playerInRange = true;

        }
        else
        {
            playerInRange = false;
        }
    }

    // Seek player last known position
    void SeekPlayer()
    {
        // calculate normalized vector from this object toward the player
        var direction = (targetPos - transform.position).normalized;

        // calculate force along direction toward player
        RB.AddForce(direction * acceleration, ForceMode.Acceleration);

        // cap the object's velocity
        RB.velocity = Vector3.ClampMagnitude(RB.velocity, this.maxSpeed);
    }

    // cleanup after self destruct
    public void Cleanup()
    {
        // cleanup this game object
        Destroy(gameObject, 5f);
    }

    // self destruct after lifetime ends
    public void SelfDestruct()
    {
        trigger.Enter.Invoke();
    }


    IEnumerator ArmMine()
    {
        armed = false;
        // The collider stays off until arming ends, so nothing can trigger the mine while it is
        // arming.
        col.enabled = false;

        yield return new WaitForSeconds(armTime);

        col.enabled = true;
        armed = true;
    }
}
