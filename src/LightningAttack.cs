/*
 * Fires an instant lightning bolt along the object's forward axis and keeps it alive for a short
 * time. Fire raycasts against the blocker layers, then PositionEndPoints stretches the bolt and
 * the Hitbox between the muzzle and either the hit point or the end of the range. Fire also stamps
 * endTime, which Update compares to the clock before deactivating the object (when UseObjectPool
 * is set) or destroying it. OnEnable hides the bolt and Hitbox again, so a reused object stays
 * dark until the next Fire.
 */
using UnityEngine;
using DigitalRuby.ThunderAndLightning;
using Stem;

public class LightningAttack : MonoBehaviour, IProjectile
{
    [Header("Lightning Settings")]
    [SerializeField] bool useObjectPool = true;
    [SerializeField] bool unchildOnFire = true;
    /// <summary>
    /// Maximum bolt length in world units when the ray hits nothing.
    /// </summary>
    [SerializeField] int range = 10;
    [SerializeField] float lifeTime = 0.5f;

    /// <summary>
    /// Time.time at which the bolt expires; it stays zero until the first Fire.
    /// </summary>
    private float endTime;

    private Ray ray;
    private RaycastHit hit;

    [SerializeField] LayerMask blockers;

    [SerializeField] LayerMask dmgLayers;
    [SerializeField] HitInformation onEnter;
    [SerializeField] HitInformation onStay;
    [SerializeField] Hitbox hitbox;

    [Header("Cosmetics")]
    [SerializeField] ParticleSystem fireEffect;
    [SerializeField] ParticleSystem hitEffect;

    [SerializeField] LightningBoltPrefabScript bolt;
    [SerializeField] AudioSource AS;


    [SoundID]
    public ID spawnID;
    [SoundID]
    public ID fireID;
    public bool UseObjectPool { get => useObjectPool; set => useObjectPool = value; }

    public float LifeTime { get => lifeTime; set => lifeTime = value; }
    public LayerMask HitLayers { get => dmgLayers; set => dmgLayers = value; }
    public HitInformation OnEnter { get => onEnter; set => onEnter = value; }

    public HitInformation OnStay { get => onStay; set => onStay = value; }

    public Hitbox HitBox  { get => hitbox; set => hitbox = value; }



    

    private void Awake()
    {
        FindComponents();
    }
    private void FindComponents()
    {
        // Unassigned references are looked up on this object and its children; the AudioSource is
        // expected on this object itself.
        if (!bolt) bolt = transform.GetComponentInChildren<LightningBoltPrefabScript>();
        if (!AS) 
        {
            AS = GetComponent<AudioSource>();
            AS.playOnAwake = false;
        }
        if (HitBox == null) HitBox = GetComponentInChildren<Hitbox>();
    }
    void OnEnable()
    {
        // Resets a reused object: bolt off, Hitbox inactive, audio stopped.
        EnableCosmetics(false);
    }

    void EnableCosmetics(bool enable)
    {
        bolt.enabled = enable;
        HitBox.gameObject.SetActive(enable);
        if (enable) AS.Play();
        else AS.Stop();
    }

    /// <summary>
    /// This sets the blockers mask that stops the ray.
    /// </summary>
    public void SetBlockers(LayerMask mask)
    {
        blockers = mask;
    }

    public void SetUp(LayerMask l, HitInformation enter, HitInformation stay)
    {
        HitLayers = l;
        OnEnter = enter;
        OnStay = stay;
        
    }

    public void Spawn()
    {
        SoundManager.Play3D(spawnID, transform.position);
    }
    public void Hold()
    {
       
    }
    public void Fire()
    {
        if (fireEffect) 
        {
            fireEffect.transform.position = transform.position;
            fireEffect.gameObject.SetActive(true);
        }
        //particle at source effect

        ray.origin = transform.position;
        ray.direction = transform.forward;
        // Without a blocker hit the bolt runs the full range, e.g. range 10 puts the end point 10
        // units ahead.
        if (Physics.Raycast( ray, out hit, range, blockers) )
        {
            PositionEndPoints(ray.origin, hit.point);
        }
        else
        {
            PositionEndPoints(ray.origin, ray.GetPoint(range));
        }
        bolt.enabled = true;
        HitBox.gameObject.SetActive(true);
        // Fire must run for Update to expire the bolt; with lifeTime 0.5 it lasts about half a
        // second.
        endTime = Time.time + lifeTime;
        if (fireEffect != null)
        {
            Instantiate(fireEffect, transform.position, transform.rotation);
        }
        SoundManager.Play3D(fireID, transform.position);


    }

    /// <summary>
    /// Position hitbox along lightning path, and add effect at end
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    private void PositionEndPoints(Vector3 start, Vector3 end)
    {
        // Detaching resets scale to one so the former parent's scale no longer stretches the bolt
        // or Hitbox.
        if(unchildOnFire && transform.parent)
        {
            transform.parent = null;
            transform.localScale = Vector3.one;
        }
        //map whole lightning
        bolt.Source.transform.position = start;
        bolt.Destination.transform.position = end;
        //Setting hitbox rotatation and scale to match
        
             HitBox.transform.position = (start+end)/2;
             HitBox.transform.LookAt(end);
         // The Hitbox sits at the midpoint facing the end, with its z scale set to half the
         // length: a hit 6 units from the muzzle puts it 3 units out with z scale 3.
         var hitTemp = HitBox.transform.localScale;
        hitTemp.z = Vector3.Distance(start,end)/2;

        HitBox.transform.localScale = hitTemp;


        if (hitEffect)
        {
            Instantiate(hitEffect, end, transform.rotation);
        }
        //particle at destination effect
    }

    // Update is called once per frame
    protected void Update()
    {
        // endTime > 0 keeps this check off before the first Fire, and bolt.enabled stays false
        // after OnEnable until Fire runs again.
        if (bolt.enabled && Time.time > endTime && endTime > 0)
        {
            if (UseObjectPool) gameObject.SetActive(false);
            else Object.Destroy(gameObject);
            
        }


    }
}
