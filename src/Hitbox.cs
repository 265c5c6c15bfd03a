/*
 * A damaging trigger volume. On entry it sends OnEnter, and while overlapping it sends OnStay, to
 * colliders whose layer is in hitMask, through EventHandler.OnValidateHit with HitSuccess as the
 * callback. Hurtboxes answer that broadcast, and HitSuccess then damages each Health transform
 * once. hitTransforms is cleared on enable and every damageTick seconds during stays. Awake plays
 * spawn particles and a start sound, and a startDelay keeps the collider off at first.
 */
using System.Collections.Generic;
using UnityEngine;
using Stem;
using Cinemachine;
using System;

public class Hitbox : MonoBehaviour
{
    public float damageTick = 0.25f;
    float nextDMGTick;
    public HashSet<Collider> hitObjs = new HashSet<Collider>();
    public List<Transform> hitTransforms = new List<Transform>();
    public HitInformation OnEnter = new HitInformation();
    public HitInformation OnStay = new HitInformation();
    public CinemachineImpulseSource impulseSource;
    public Collider col;
    [SoundID] public Stem.ID startSound;
    public ParticleSystem spawnParticles;

    public LayerMask hitMask;

    public float startDelay = 0f;

    private void Awake()
    {
        // The first stay tick clears targets only after damageTick has passed.
        nextDMGTick = Time.time + damageTick;
        if (spawnParticles) Instantiate(spawnParticles, transform.position, Quaternion.identity);
        if (startSound != Stem.ID.None) SoundManager.Play3D(startSound, transform.position);

        if (GetComponent<Collider>()) col = GetComponent<Collider>();
        if (GetComponent<CinemachineImpulseSource>()) impulseSource = GetComponent<CinemachineImpulseSource>();

        // A delay needs a Collider on this object; Awake does not check col before disabling it.
        if(startDelay > 0)
        {
            col.enabled = false;
            Invoke("EnableCollider", startDelay);
        }

        // Marks both hit payloads as coming from this object.
        OnEnter.self = gameObject;
        OnStay.self = gameObject;
    }

    private void EnableCollider()
    {
        col.enabled = true;
    }
    public void OnEnable()
    {
        hitTransforms.Clear();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Zero damage turns the entry hit off completely; OnStay has its own check.
        if (OnEnter.DMG == 0) return;

        // Layer mask test: layer 8 becomes 256, which must share a bit with hitMask.
        int otherObjLayer = 1 << other.gameObject.layer;
        if ((otherObjLayer & hitMask) == 0) return;

        Vector3 pointA = col.ClosestPoint(other.bounds.center);
        Vector3 pointB = other.bounds.ClosestPoint(col.bounds.center);
        // Impact is the point on this collider nearest the centre of the other collider's bounds.
        OnEnter.pointOfImpact = pointA;
        OnEnter.victim = other.gameObject;
        EventHandler.OnValidateHit(other.gameObject, OnEnter, HitSuccess);
    }
    private void OnTriggerStay(Collider other)
    {
        if (OnStay.DMG == 0) return;

        // Clearing here lets the same target be hit again every damageTick. Entry hits share the
        // list, so an entry inside the current window is ignored.
        if (Time.time > nextDMGTick) 
        {
            hitTransforms.Clear();
            nextDMGTick = Time.time + damageTick; 
        }

        int otherObjLayer = 1 << other.gameObject.layer;
        if ((otherObjLayer & hitMask) == 0) return;

        Vector3 pointA = col.ClosestPoint(other.bounds.center);
        Vector3 pointB = other.bounds.ClosestPoint(col.bounds.center);
        OnStay.pointOfImpact = pointA;
        OnStay.victim = other.gameObject;
        EventHandler.OnValidateHit(other.gameObject, OnStay, HitSuccess);
    }

    /// <summary>
    /// Stops on the Health's transform, so a body with several hurtboxes takes only one hit per
    /// window.
    /// </summary>
    void HitSuccess(Health hitObj, HitInformation info)
    {
        if (hitTransforms.Contains(hitObj.transform)) return;
        hitTransforms.Add(hitObj.transform);

        hitObj.TakeDamage(info);

        if (Settings.allowScreenshake && impulseSource)
        {
            // Shake scales with the target's value: 1.3 times normally and 1.7 times on a crit.
            if (hitObj.cameraShake > 0)
            {
                if(info.isCrit)
                    impulseSource.GenerateImpulse(1.7f * hitObj.cameraShake);
                else
                    impulseSource.GenerateImpulse(1.3f * hitObj.cameraShake);
            }
            else if (hitObj.cameraShake == 0)
            {
                // For a target with no shake value, a crit gives a fixed 0.5 impulse when the
                // source's amplitude gain is at most 1.
                if (impulseSource.m_ImpulseDefinition.m_AmplitudeGain > 1.0f)
                    impulseSource.GenerateImpulse(1.3f * hitObj.cameraShake);
                else if(info.isCrit)
                    impulseSource.GenerateImpulse(0.5f);
            }
        }
    }
}
