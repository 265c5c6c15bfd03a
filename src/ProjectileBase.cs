/*
 * Runs a timed projectile sequence through UnityEvents; its Fire, Hold and Spawn bodies are empty.
 * Each OnEnable starts ProjectileSequence: OnSpawn and the charge sound, a wait of startDelay,
 * OnFire and the fire sound, a wait of lifeTime, then OnEnd and a destroy delayed by cleanUpTime.
 * With values 0, 5 and 5 the object is gone about ten seconds after enabling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Stem;

public class ProjectileBase : MonoBehaviour, IProjectile
{
    [Header("New tech")]
    public float startDelay;

    public UnityEvent OnSpawn;
    public UnityEvent OnFire;
    public UnityEvent OnEnd;

    [Tooltip("Time main damage effects and hitbox is active")]
    public float lifeTime = 5f;
    [Tooltip("Time to play other efects or wait, after main effects")]
    public float cleanUpTime = 5f;

    [Header("Old stuff, remove later")]
    public bool useObjectPool;


    public LayerMask hitLayers;
    public HitInformation onEnter, onStay;
    public Hitbox hitBox;
    [SoundID] public ID chargeSound;
    [SoundID] public ID fireSound;

    public bool UseObjectPool { get => useObjectPool; set => useObjectPool = value; }

    public float LifeTime { get => lifeTime; set => lifeTime = value; }
    public LayerMask HitLayers { get => hitLayers; set => hitLayers = value; }
    public HitInformation OnEnter { get => onEnter; set => onEnter = value; }
    public HitInformation OnStay { get => onStay; set => onStay = value; }
    public Hitbox HitBox { get => hitBox; set => hitBox = value; }

    private void OnEnable()
    {
        StartCoroutine(ProjectileSequence());
    }

    public void Fire()
    {
    }

    public void Hold()
    {
    }

    /// <summary>
    /// The hit data is also copied into the Hitbox, so hitBox must be assigned before this call.
    /// </summary>
    public void SetUp(LayerMask l, HitInformation enter, HitInformation stay)
    {
        HitLayers = l;
        OnEnter = enter;
        OnStay = stay;
        HitBox.OnEnter = OnEnter;
        HitBox.OnStay = OnStay;
    }

    /// <summary>
    /// Detaches so the projectile keeps its world position instead of following its parent.
    /// </summary>
    public void Unchild()
    {
        transform.parent = null;
    }

    public void Spawn()
    {
    }

    IEnumerator ProjectileSequence()
    {
        OnSpawn.Invoke();
        SoundManager.Play3D(chargeSound, this.transform.position);

        yield return new WaitForSeconds(startDelay);

        OnFire.Invoke();
        SoundManager.Play3D(fireSound, this.transform.position);

        yield return new WaitForSeconds(lifeTime);

        OnEnd.Invoke();

        Destroy(gameObject, cleanUpTime);
    }
}
