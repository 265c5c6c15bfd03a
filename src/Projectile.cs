/*
 * Moves a physics projectile in a straight line and passes each trigger contact to
 * EventHandler.OnValidateHit as a HitInformation. OnEnable parks it kinematic with its trigger
 * collider off; Fire turns the collider on, gives it forward velocity, records the source weapon
 * and its crit state, and schedules DestroyArrow after lifeTime seconds. While it flies, Update
 * turns it to face its velocity, and OnTriggerEnter also plays hit effects on enemies and removes
 * the projectile when destroyOnImpact is set.
 */
using UnityEngine;
using Stem;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{

    [SerializeField]
    protected bool destroyOnImpact = true;
    [SerializeField]
    protected int lifeTime = 2;
    [SerializeField] protected float DMG;
    public DamageRatios DMGRatios;
    /// <summary>
    /// Crit state taken from the source weapon at the moment of firing, not at impact.
    /// </summary>
    bool critWhenFired;

    public bool ignorePlayer = true;

    public Weapon sourceWeapon;
    public float knockBack, liftForce;

    public float damage { get => DMG; set => DMG = value; }

    public WeaponFXGroup hitEffects;
    public int speed;

    protected Rigidbody RB;
    protected Collider col;

    [SoundID]
    public ID spawnSound;
    public ParticleSystem[] spawnEffects;

    protected virtual void OnEnable()
    {
        if(!RB ) RB = GetComponent<Rigidbody>();
        if(!col) col = GetComponent<Collider>();
        RB.isKinematic = true;
        if (col)
        {
            col.isTrigger = true;
            col.enabled = false;
        }
    }
    public virtual void Fire(bool playerProjectile, Weapon source = null)
    {
        if (col)
        { 
            col.enabled = true;
        }
        // Stored so OnTriggerEnter can skip colliders tagged Player when this is true.
        ignorePlayer = playerProjectile;
        RB.isKinematic = false;
        RB.velocity = transform.forward * speed;
        Invoke("DestroyArrow", lifeTime);
        sourceWeapon = source;
        critWhenFired = sourceWeapon != null && sourceWeapon.isCrit;

        // ID.None means no spawn sound is set.
        if(spawnSound != ID.None) SoundManager.Play(spawnSound);

        for (int i = 0; i < spawnEffects.Length; i++)
        {
            Instantiate(spawnEffects[i], transform.position, Quaternion.identity);
        }
        
        

    }
    public void SetDamage(float damage)
    {
 
            this.damage = damage;



    }


    protected virtual void Update()
    {
        // Skipped while kinematic or at rest, because LookRotation needs a non-zero direction.
        if(RB.velocity != Vector3.zero && !RB.isKinematic) LookAlongMovement();
    }

    protected virtual void LookAlongMovement()
    {
        transform.rotation = Quaternion.LookRotation(RB.velocity);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
       if(other.tag =="Player" && ignorePlayer) return;

        // The hit goes through the hurtboxes as a Hitbox's does, so their modifiers and the
        // target's Health rules apply; with no owner the arrow itself is the aggressor.
        var hit = new HitInformation { self = gameObject, victim = other.gameObject, DMG = damage, isCrit = critWhenFired, hitForce = knockBack, ratios = DMGRatios, pointOfImpact = transform.position };
        EventHandler.OnValidateHit(other.gameObject, hit, (health, info) => health.TakeDamage(info));

        var tag = other.tag;
        switch (tag)
        {
            case "Enemy":
                
                if (hitEffects)
                    AudioSource.PlayClipAtPoint(hitEffects.hit.SFX, transform.position);
                if (hitEffects && hitEffects.hit.VFX)
                    Instantiate(hitEffects.hit.VFX, transform.position, transform.rotation);
                break;

                
        }


        // Any trigger contact not skipped above ends the projectile here, not only enemies.
        if(destroyOnImpact)DestroyArrow();
    }

    protected void DestroyArrow()
    {
         Destroy(gameObject);
    }
}
