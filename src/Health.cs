/*
 * Hit points for one object, with damage, healing, fall damage, health phases and feedback on hit
 * and death. Awake links every child Hurtbox back to this component. Hitbox delivers hits to
 * TakeDamage, which copies the hit, plays effects, scales the damage by weakness and by the
 * aggressor's multiplier, and applies it through SetHP. Heals arrive as EventHandler.Heal
 * broadcasts, which it subscribes to only while enabled and filters to its own object. Reaching
 * zero HP runs Die, for drops and effects, and then the optional IKillable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Stem;

public class Health : MonoBehaviour
{
    //Float value of current health.
    public float maxHP;
    [SerializeField] float _HP;

    public float HP
    {
        get => _HP;
        // The setter only clamps to 0..maxHP; it raises no HP event and triggers no death, which
        // SetHP does.
        set => _HP = Mathf.Clamp(value, 0, maxHP);
    }

    /// <summary>
    /// Clamps first and acts only on a real change, then fires OnHPChange. Reaching 0 runs Die and
    /// then killable.Die with the hit info. Because setting 0 again does nothing, death fires once.
    /// </summary>
    public void SetHP(float hp, HitInformation info = null)
    {
        hp = Mathf.Clamp(hp, 0, maxHP);
        if(_HP != hp)
        {
            _HP = hp;
            EventHandler.OnHPChange(maxHP, _HP);
            if (_HP <= 0)
            {
                Die();
                if (killable != null) killable.Die(info);
            }
        } 
    }
    public DamageColor dmgColor;
    public float cameraShake;

    /// <summary>
    /// Phase seen after the previous hit, so TakeDamage fires OnPhaseChange only when the phase
    /// moves.
    /// </summary>
    private int lastPhase = 0;
    /// <summary>
    /// Picks the last index whose threshold times maxHP is at or above HP, and 0 when none matches.
    /// With thresholds 1.0, 0.5, 0.25, maxHP 200 and HP 90, index 1 matches (90 &lt;= 100) but
    /// index 2 does not (90 &gt; 50), so the result is 1. Listing phases by falling threshold makes
    /// the last match the deepest phase reached.
    /// </summary>
    public int currentPhase
    { 
        get
        {
            int newPhase = 0;
            for(int i = 0; i < healthPhases.Length; i++)
            {
                newPhase = HP <= (healthPhases[i].threshold * maxHP) ? i : newPhase;
            }
            return newPhase;
        } 
    }
    //HealthPhases
    public HealthPhase[] healthPhases;
    public UnityEvent OnPhaseChange;

    [SerializeField] Rigidbody RB;

    public HighlightPlus.HighlightEffect oldHighlight;
    public CheddarHighlight highlight;
    public IKillable killable;

    [SerializeField] DamageType[] weaknesses = new DamageType[0]; 
    /// <summary>
    /// When true, a hit whose best ratio among weaknesses is below 0.5 deals nothing.
    /// </summary>
    public bool strictWeakness = false;

    [SoundID] public ID weakHit;
    [SoundID] public ID stabSFX;
    [SoundID] public ID slshSFX;
    [SoundID] public ID bldgSFX;
    [SoundID] public ID chopSFX;
    [SoundID] public ID strkSFX;
    [SoundID] public ID harvSFX;
    [SoundID] public ID digSFX;
    [SoundID] public ID hitSound;
    [SoundID] public ID critSound;
    [SoundID] public ID destroySound;
    [SoundID] public ID sweetner;
    public ParticleSpawnHelper[] hitEffects;
    public ParticleSpawnHelper[] critEffects;
    public ParticleSpawnHelper[] deathEffects;

    public bool autoKnockBack;

    public UnityEvent OnSpawn;
    public UnityEvent onHit;
    public UnityEvent onDeath;

    public Hurtbox[] hurtBoxes;
    public ResourceSpawnPoint[] drops;
    public ResourceSpawnPoint[] critResources;

    private void Awake()
    {
        // Rigidbody and IKillable are both optional; later code checks for each before use.
        if (GetComponent<Rigidbody>()) RB = GetComponent<Rigidbody>();
        if (GetComponent<IKillable>() != null) killable = GetComponent<IKillable>();

        hurtBoxes = GetComponentsInChildren<Hurtbox>();
        foreach (var h in hurtBoxes) h.health = this;
    }

    /// <summary>
    /// Resubscribes to heals and clears any leftover highlight each time the object is re-enabled.
    /// </summary>
    private void OnEnable(){
        OnSpawn.Invoke();
        Subscribe();
        if(highlight) highlight.StopHighlight();
    }
    private void OnDisable() => Unsubscribe();

    private void Subscribe() => EventHandler.Heal += OnHealthBurst; 
    private void Unsubscribe() => EventHandler.Heal -= OnHealthBurst;


    /// <summary>
    /// Works on a copy, so PreHitChecks, which takes it by ref, can change it without touching the
    /// caller's object. Effects play before any check, so even a rejected hit still flashes and
    /// makes sound.
    /// </summary>
    public void TakeDamage(HitInformation rawInfo)
    {
        // Checks PlayerInfo.invulnerable no matter which object owns this Health.
        if (HP <= 0 || PlayerInfo.invulnerable) return;
        HitInformation info = new HitInformation(rawInfo);

        PlayHitEffects(info);

        if (killable != null && !killable.PreHitChecks(ref info)) return;
        float bestWeakness = 0;

        //Damage type hurt validation
        if (strictWeakness)
        {
            // Example: with weaknesses {Chop}, a hit of 0.4 Chop and 0.6 Slash gives a best of 0.4
            // and is ignored.
            foreach(DamageType weak in weaknesses)
            {
                if(info.ratios.GetRatio(weak) > bestWeakness)
                {
                    bestWeakness = info.ratios.GetRatio(weak);
                }
            }
            if (bestWeakness < 0.5f) return;
        }

        

        //Die validation
        if (HP <= 0) return;

        //Health Burst validation
        if (info.Damage < 0)
        {
            // The damage is cast to int before it is negated, so -15.7 heals 15, through the
            // default cap of 200.
            OnHealthBurst(gameObject, (int)info.Damage * -1);
            return;
        }

        //Modify hp and determine if death is needed.

        //This overides type matching
        float weaknessRatio = strictWeakness ? bestWeakness : info.ratios.GetBestMatchingWeakness(weaknesses);

        //Determine critical drops or bonus resources will spawn
        if (info.isCrit && critResources != null && weaknessRatio >= 0.7f) SpawnBonusResource(rawInfo.resourceSpawnChance);

        if (autoKnockBack) ApplyKnockBack(info.KnockBack);


        float extraDMG = 1.0f;

        if(info.agressor)
        {
            var ply = info.agressor.GetComponent<IPlayerInfo>();
            if (ply != null) extraDMG = ply.damageMultiplier;
        }

        // Example: 20 damage, ratio 0.75 and a player multiplier of 1.2 give 18.
        int totalDMG = Mathf.RoundToInt(info.Damage * weaknessRatio * extraDMG);

        SetHP(HP - totalDMG, info);
        if (UI_HitDamageDisplay.Instance != null)
            UI_HitDamageDisplay.Instance.ListenForDamageEvent(gameObject, info.agressor, totalDMG, info.KnockBack, dmgColor);

        // Only survivors get killable.Hit; a fatal hit has already run the death path inside
        // SetHP.
        if (killable != null && HP > 0) killable.Hit(info);

        onHit.Invoke();

        // Compared once HP is set, then stored so the next hit compares its phase against this one.
        if (currentPhase != lastPhase) OnPhaseChange.Invoke();
        lastPhase = currentPhase;

    }

    /// <summary>
    /// Adds an impulse only when Awake found a Rigidbody.
    /// </summary>
    public void ApplyKnockBack(Vector3 knockBack)
    {
        if (RB) RB.AddForce(knockBack, ForceMode.Impulse);  
    }
    /// <summary>
    /// Has no HP check of its own; each caller decides when death happens.
    /// </summary>
    public void Die()
    {
            onDeath.Invoke();
            PlayDeathEffects();
            if(drops != null)
            {
                foreach (var drop in drops)
                {
                    drop.SpawnResources(transform);
                }
            }
    }

    /// <summary>
    /// chance is a percentage: an int roll from 1 to 100 must be at or below it, so 25 passes on 1
    /// to 25. A second roll is then checked against each drop's dropChance times 100. The first
    /// spawn point that has a passing drop spawns and the method returns, so at most one spawn
    /// point fires.
    /// </summary>
    void SpawnBonusResource(float chance)
    {
        int rand = Random.Range(1, 101);
        if (rand > chance)
            return;

        rand = Random.Range(1, 101);

        foreach (ResourceSpawnPoint spawnPoints in critResources)
        {
            foreach (ItemDrop item in spawnPoints.spawnedResources)
            {
                if (rand <= item.dropChance * 100)
                {
                    spawnPoints.SpawnResources(this.transform, true);
                    SoundManager.Play(spawnPoints.sound);
                    return;
                }
            }
        }


    }

    /// <summary>
    /// HP moves by the amount truncated toward zero, so -3.7 removes 3. The popup shows the
    /// absolute raw value, 3.7, and it still appears when the amount is under 1.
    /// </summary>
    public void Modify(float amount)
    {
        if (amount < 0 && PlayerInfo.invulnerable) return;

        if((int)amount != 0)
        {
            SetHP(HP + (int)amount);
        }

        if (UI_HitDamageDisplay.Instance)
            UI_HitDamageDisplay.Instance.ListenForDamageEvent(gameObject, gameObject, Mathf.Abs(amount), Vector3.zero, (amount < 0) ? dmgColor : DamageColor.Heal);
    }

    /// <summary>
    /// Lowers HP through the setter instead of SetHP, so it raises its own event and handles death
    /// itself. On death the stat records the HP actually lost: HP 12 with a 30-point fall records
    /// 12.
    /// </summary>
    public void TakeFallDamage(float fallDMG)
    {
        if (PlayerInfo.invulnerable || HP <= 0) return;

        var prevHP = HP;

        int fallDamage = Mathf.RoundToInt(fallDMG);
        HP -= fallDamage;
        EventHandler.OnHPChange(maxHP, HP);

        if (UI_HitDamageDisplay.Instance != null)
            UI_HitDamageDisplay.Instance.ListenForDamageEvent(gameObject, gameObject, fallDamage, Vector3.zero, dmgColor);

        if (HP <= 0)
        {
            EventHandler.OnAddStat("Fall Damage", (int)prevHP);
            Die();
            if (killable != null)
                killable.Die();
        }
        else 
            EventHandler.OnAddStat("Fall Damage", fallDamage);
    }
    /// <summary>
    /// Runs for every Heal broadcast and ignores any aimed at other objects. It also skips a
    /// positive heal at full HP, HP already at the cap, and HP at 0, so a dead object is not
    /// revived.
    /// </summary>
    private void OnHealthBurst(GameObject healTarget, int heal, int healCap = 200)
    {
        if (healTarget != this.gameObject) return;
        if(HP >= maxHP && heal > 0 || HP >= healCap || HP == 0) return;

        float prior = HP;
        // The real ceiling is the lower of healCap and maxHP, because the setter clamps again. HP
        // 80, maxHP 100, heal 50 and cap 90 give 90. A negative heal can lower HP and can kill.
        HP = Mathf.Clamp(HP + heal, 0, healCap);
        float amount = HP - prior;
        EventHandler.OnHPChange(maxHP, HP);

        if (UI_HitDamageDisplay.Instance != null)
        {
            if (amount > 0)
                UI_HitDamageDisplay.Instance.ListenForDamageEvent(gameObject, gameObject, (int)amount, Vector3.zero, DamageColor.Heal);
            else if (amount < 0)
                UI_HitDamageDisplay.Instance.ListenForDamageEvent(gameObject, gameObject, (int)amount, Vector3.zero, DamageColor.Normal);
        }

        if (HP <= 0)
        {
            Die();
            if (killable != null)
                killable.Die();
        }
    }

    private void OnHealOverTime()
    {

    }
    /// <summary>
    /// Each effect spawns either at the impact point or relative to this transform. Crits add
    /// critEffects, and three sounds play: crit or normal, weapon type, and sweetener.
    /// </summary>
    protected virtual void PlayHitEffects(HitInformation hitInfo)
    {
        HandleDamageFlash(hitInfo.isCrit);

        foreach (var effect in hitEffects)
        {
            if (effect.spawnAtWeapon)
            {
                effect.SpawnAtPosition(hitInfo.pointOfImpact);
            }
            else
            {
                effect.SpawnRelativeTo(transform);
            }
        }

        if(hitInfo.isCrit)
            foreach (var effect in critEffects)
            {
                if (effect.spawnAtWeapon)
                    effect.SpawnAtPosition(hitInfo.pointOfImpact);
                else
                    effect.SpawnRelativeTo(transform);
            }

        SoundManager.Play3D(hitInfo.isCrit ? critSound : hitSound, transform.position);
        SoundManager.Play3D(GetWeaponHitSFX(hitInfo), transform.position);
        SoundManager.Play3D(sweetner, transform.position);
    }

    /// <summary>
    /// The older highlight takes priority, and a crit holds its flash longer, 0.15 against 0.04.
    /// </summary>
    private void HandleDamageFlash(bool isCrit)
    {
        if (oldHighlight)
        {
            oldHighlight.HitFX(Color.red, 0.5f, isCrit ? 0.15f : 0.04f);
            return;
        }

        if (highlight)
        {
            if (!isCrit) highlight.Highlight(0);
            else highlight.Highlight(1);
        }
    }

    public virtual void PlayDeathEffects()
    {
        foreach (var effect in deathEffects)
        {
            effect.SpawnRelativeTo(transform);
        }

        SoundManager.Play3D(destroySound, transform.position);
        SoundManager.Play3D(sweetner, transform.position);
    }

    /// <summary>
    /// Toggles only the colliders; each Hurtbox stays subscribed to hit events.
    /// </summary>
    public void EnableHurtBoxes(bool state)
    {
        foreach (var hurtbox in hurtBoxes)
            hurtbox.col.enabled = state;
    }

    /// <summary>
    /// Sound comes from the hit's strongest damage type. A type that is not one of the seven keys
    /// makes the lookup throw KeyNotFoundException.
    /// </summary>
    Stem.ID GetWeaponHitSFX(HitInformation hitInfo)
    {
        DamageType type = hitInfo.ratios.GetStrongestDamageType();
        return WeaponHitDictionary()[type];
    }

    /// <summary>
    /// Builds a new dictionary on every call from the current sound fields.
    /// </summary>
    Dictionary<DamageType, Stem.ID> WeaponHitDictionary()
    {
        Dictionary<DamageType, Stem.ID> sfxDictionary = new Dictionary<DamageType, Stem.ID>();

        sfxDictionary.Add(DamageType.Peirce, stabSFX);
        sfxDictionary.Add(DamageType.Slash, slshSFX);
        sfxDictionary.Add(DamageType.Bludgeon, bldgSFX);
        sfxDictionary.Add(DamageType.Chop, chopSFX);
        sfxDictionary.Add(DamageType.Strike, strkSFX);
        sfxDictionary.Add(DamageType.Harvest, harvSFX);
        sfxDictionary.Add(DamageType.Dig, digSFX);

        return sfxDictionary;
    }
    /// <summary>
    /// Draws a small wire sphere at each hit and death effect that has debug turned on, in the
    /// editor.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        foreach (var effect in hitEffects)
        {
            if (effect.debug)
            {
                Gizmos.color = effect.debugColor;
                Gizmos.DrawWireSphere(transform.TransformPoint(effect.position), 0.125f);
            }
        }

        foreach (var effect in deathEffects)
        {
            if (effect.debug)
            {
                Gizmos.color = effect.debugColor;
                Gizmos.DrawWireSphere(transform.TransformPoint(effect.position), 0.125f);
            }
        }
    }

    /// <summary>
    /// Invokes the OnEnter event of the phase that matches the current HP; does nothing when there
    /// are no phases.
    /// </summary>
    public void EnterCurrentHealthPhase()
    {
        if (healthPhases == null || healthPhases.Length == 0) return;
        healthPhases[currentPhase].OnEnter.Invoke();
    }
}
