/*
 * Plays out the breaking of a mineable resource. On a hit it plays a sound, spawns start particles
 * and resources, and knocks the body loose with an impulse. After lifeTime seconds, or at once,
 * the ending spawns end particles and resources, shrinks the jiggle and hides the object 0.1 s
 * later. Awake caches the start pose and sibling components, and ResetPosition restores that pose
 * and state so the same object can be reused. spawnLock and childStartParticles are the state
 * shared by the start, end and reset steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MineableResource_DeathObject : MonoBehaviour
{

    /// <summary>
    /// Seconds between StartDeathSequence and the ending; zero or below makes the ending run
    /// immediately inside StartDeathSequence.
    /// </summary>
    [SerializeField] float lifeTime;
    [SerializeField] Rigidbody RB;
    [SerializeField] Collider col;
    /// <summary>
    /// Magnitude of the impulse in the HitInformation overload: the knockback is normalized first,
    /// so the hit's strength does not change how far the body flies.
    /// </summary>
    [SerializeField] float pushForce;
    [SerializeField] Interactable_Collision interCol;
    [SerializeField] InteractableObject interactableObj;
    [SerializeField] FIMSpace.Jiggling.FJiggling_Grow jiggleGrow;
    /// <summary>
    /// Grow speed recorded in Awake so ResetPosition can undo the value of 100 set during the
    /// ending.
    /// </summary>
    [SerializeField] float jiggleStartSpeed;
    [SerializeField] [Stem.SoundID] Stem.ID deathBegin = Stem.ID.None;
    [SerializeField] ParticleSpawnHelper[] startParticles = new ParticleSpawnHelper[0];
    [SerializeField] ResourceSpawnPoint[] startSpawnPoints = new ResourceSpawnPoint[0];
    /// <summary>
    /// Start particles that were parented to this object; the ending detaches them so they keep
    /// playing after the object is deactivated.
    /// </summary>
    List<ParticleSystem> childStartParticles = new List<ParticleSystem>();
    [SerializeField] [Stem.SoundID] Stem.ID deathEnd = Stem.ID.None;
    [SerializeField] ParticleSpawnHelper[] endParticles = new ParticleSpawnHelper[0];
    [SerializeField] ResourceSpawnPoint[] endSpawnPoints = new ResourceSpawnPoint[0];
    /// <summary>
    /// Overwritten in Awake with the scene pose, and restored by ResetPosition.
    /// </summary>
    [SerializeField] Vector3 startPos = Vector3.zero;
    [SerializeField] Quaternion startRot = Quaternion.identity;

    //Spawn Lock used to prevent multiple ending sequences
    public bool spawnLock = false;

    private void Awake()
    {
        //Initialize objects and disable components
        startPos = this.transform.position;
        startRot = this.transform.rotation;

        // Each lookup replaces the serialized reference only when the component exists, so an
        // inspector assignment survives when this object lacks one.
        if (this.GetComponent<Rigidbody>())
        {
            RB = this.GetComponent<Rigidbody>();
        }

        if (this.GetComponent<Interactable_Collision>())
        {
            interCol = this.GetComponent<Interactable_Collision>();
        }

        // Searches this object and its children, unlike the other lookups.
        if (this.GetComponentInChildren<InteractableObject>())
        {
            interactableObj = this.GetComponentInChildren<InteractableObject>();
        }

        if (this.GetComponent<Collider>())
        {
            col = this.GetComponent<Collider>();
        }

        if (this.GetComponent<FIMSpace.Jiggling.FJiggling_Grow>() != null)
        {
            jiggleGrow = this.GetComponent<FIMSpace.Jiggling.FJiggling_Grow>();
            jiggleStartSpeed = jiggleGrow.GrowShrinkSpeed;
        }

        // Starts kinematic and still, so nothing moves until a hit arrives.
        DisableComponents();
    }

    //Resets transform component and reenables the object
    public void ResetPosition()
    {
        this.transform.position = startPos;
        this.transform.rotation = startRot;

        // The old entries were detached by the previous ending; clearing stops the next ending
        // from unparenting them again.
        childStartParticles.Clear();
        spawnLock = false;

        // Done before SetActive so the body is already kinematic and motionless when it reappears.
        DisableComponents();
        this.gameObject.SetActive(true);

        if (interactableObj)
        {
            interactableObj.gameObject.SetActive(true);
        }

        EnablePlayerCollision(true);

        // Restores the speed that the ending raised to 100 before growing back in.
        if (jiggleGrow)
        {
            jiggleGrow.GrowShrinkSpeed = jiggleStartSpeed;
            jiggleGrow.StartGrowing();
        }
    }

    //Used to track child particles so they can be detached during death sequence
    public void TrackChildParticle(ParticleSystem p)
    {
        childStartParticles.Add(p);
    }

    /// <summary>
    /// Only the ending is guarded by spawnLock, so calling this twice before the ending repeats the
    /// start sound, particles and resources.
    /// </summary>
    public void StartDeathSequence(HitInformation info)
    {
        //Play sound
        Stem.SoundManager.Play3D(deathBegin, this.transform.position);

        EnableStartParticles();

        SpawnResources(startSpawnPoints);

        // Impulse of pushForce along the hit direction; for example, KnockBack (3,0,4) becomes
        // (0.6,0,0.8) * pushForce.
        PushWithForce(info, true);

        if (interCol)
        {
            interCol.enabled = true;
        }

        // Hides the interactable only when it is the one the InteractionManager has queued next,
        // and clears its highlight.
        if (interactableObj && (InteractionManager.nextInteraction == interactableObj))
        {
            interactableObj.gameObject.SetActive(false);
            interactableObj.Highlight(false);
        }

        EnablePlayerCollision(false);

        if (lifeTime > 0)
        {
            // Started by name, so StopCoroutine("DeathSequence") can cancel it; deactivating the
            // object also stops it.
            StartCoroutine("DeathSequence");
        }
        else
        {
            EndDeathSequence();
        }
    }

    void EnablePlayerCollision(bool b)
    {
        if (col)
        {
        }
    }

    //Used to set component attributes to default
    void DisableComponents()
    {
        if (RB)
        {
            RB.velocity = Vector3.zero;
            RB.isKinematic = true;
        }

        if (interCol)
        {
            interCol.enabled = false;
        }
    }

    //Spawns starting particles at attack transform or relative to parent
    void EnableStartParticles()
    {
        foreach (ParticleSpawnHelper p in startParticles)
        {
            if (p.childToParent)
            {
                // Spawns that are parented to this transform are tracked so the ending can
                // unparent them.
                TrackChildParticle(p.SpawnRelativeTo(this.transform));
            }
            else
            {
                p.SpawnRelativeTo(this.transform);
            }
        }
    }

    /// <summary>
    /// Makes the rigidbody dynamic and applies a one-off impulse; returns early when there is no
    /// Rigidbody.
    /// </summary>
    void PushWithForce(HitInformation info, bool normalized = false)
    {
        if (!RB)
        {
            return;
        }

        RB.isKinematic = false;

        Vector3 multiplied = info.KnockBack.normalized * pushForce;

        RB.AddForce(multiplied, ForceMode.Impulse);
    }

    void PushWithForce(AttackInfo info, bool normalized = false)
    {
        if (!RB)
        {
            return;
        }

        RB.isKinematic = false;

        // When normalized is true, only the direction counts and the impulse has length 1;
        // otherwise the vector's own length sets its strength.
        Vector3 applyVector = normalized ? info.knockBackDirection.normalized : info.knockBackDirection;

        RB.AddForce(applyVector, ForceMode.Impulse);
    }

    IEnumerator DeathSequence()
    {
        yield return new WaitForSeconds(lifeTime);
        EndDeathSequence();
    }

    public void EndDeathSequence()
    {
        // Both the coroutine and outside callers can reach this; the lock makes the ending run
        // once. It is never cleared here; ResetPosition clears it for reuse.
        if (spawnLock)
        {
            return;
        }
        spawnLock = true;

        //Play sound
        Stem.SoundManager.Play3D(deathEnd, this.transform.position);

        foreach (ParticleSpawnHelper item in endParticles)
        {
            item.SpawnRelativeTo(this.transform);
        }

        foreach (var item in childStartParticles)
        {
            // Unparents each one so the deactivation in DelayedDeactivation does not hide it
            // mid-play.
            item.transform.parent = null;
        }

        SpawnResources(endSpawnPoints);

        if (jiggleGrow)
        {
            // Shrinks fast so the mesh is mostly gone before the object is deactivated 0.1 s
            // later.
            jiggleGrow.GrowShrinkSpeed = 100f;
            jiggleGrow.StartShrinking();
        }

        // The short delay lets the shrink start before the object and any running coroutine are
        // disabled.
        Invoke("DelayedDeactivation", .1f);
    }

    void DelayedDeactivation()
    {
        this.gameObject.SetActive(false);
    }

    void SpawnResources(ResourceSpawnPoint[] r)
    {
        foreach (ResourceSpawnPoint i in r)
        {
            i.SpawnResources(this.transform, false);
        }
    }
}
