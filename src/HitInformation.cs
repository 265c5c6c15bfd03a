/*
 * Describes one hit: who dealt it, who took it, base damage, crit settings, defence options and
 * damage ratios. Direction, knockback and final damage are computed on each read, so they follow
 * later changes to victim, owner or crit state. The copy constructor and SetAlternativeHitInfo
 * build new hits from an existing one.
 */
using UnityEngine;

[System.Serializable]
public class HitInformation
{
    [HideInInspector]
    public GameObject victim;
    public string dmgSource;
    public GameObject self;
    public GameObject owner;
    /// <summary>
    /// Owner takes priority over self, so a hit from an owned object counts as the owner's.
    /// </summary>
    public GameObject agressor { get { return (owner) ? owner : self; } }
    public float DMG;
    
    public float cameraShake = 1f;
    /// <summary>
    /// Zero with no victim; otherwise the unit vector from agressor to victim.
    /// </summary>
    public Vector3 RawHitDirection { get { return (!victim) ? Vector3.zero : (victim.transform.position - agressor.transform.position).normalized; } }
    /// <summary>
    /// Example: hitForce 2 with critForceMultiplier 1.2 on a crit gives a knockback length of 2.4.
    /// </summary>
    public Vector3 KnockBack { get { return RawHitDirection * hitForce * (isCrit ? critForceMultiplier : 1); } }
    public float hitForce = 1;
    public bool isCrit = false;
    public float critMultiplier = 1.3f;
    public float critForceMultiplier = 1.2f;
    public bool block = true;
    public bool dodge = true;
    public bool parry = true;
    public bool ignore = false;
    public bool forceRecoil = false;
    [HideInInspector]
    public float resourceSpawnChance;
    public DamageType strongestType { get { return ratios.GetStrongestDamageType(); } }
    public bool useCustomRatios;
    public DamageRatios ratios;
    /// <summary>
    /// Crits apply two multipliers: DMG 10, critMultiplier 1.3 and a player multiplier of 1.5 give
    /// 19.5.
    /// </summary>
    public float Damage { get { return isCrit ? DMG*critMultiplier*PlayerInfo.criticalHitMultiplier : DMG; } }
    public Vector3 pointOfImpact = Vector3.zero;

    public HitInformation() {}
    public HitInformation(HitInformation info) {
        this.DMG = info.DMG;
        this.hitForce = info.hitForce;
        this.isCrit = info.isCrit;
        this.victim = info.victim;
        this.self = info.self;
        this.owner = info.owner;
        // DamageRatios is a class, so both hits share one ratios object and edits through either
        // show in both.
        this.ratios = info.ratios;
        this.pointOfImpact = info.pointOfImpact;
        this.critMultiplier = info.critMultiplier;
        this.critForceMultiplier = info.critForceMultiplier;
        this.block = info.block;
        this.parry = info.parry;
        this.dodge = info.dodge;
        this.dmgSource = info.dmgSource;
        this.cameraShake = info.cameraShake;
        this.ignore = info.ignore;
        this.forceRecoil = info.forceRecoil;
        this.useCustomRatios = info.useCustomRatios;
        this.resourceSpawnChance = info.resourceSpawnChance;
    }

    /// <summary>
    /// Fields not set here, namely self, dmgSource, ignore, forceRecoil and useCustomRatios, keep
    /// their current values; ratios fall back to info's when no alternative is passed.
    /// </summary>
    public void SetAlternativeHitInfo (HitInformation info, bool crit, GameObject owner, float resourceChance = 0, DamageRatios alternatRatios = null) {
        this.DMG = info.DMG; 
        this.hitForce = info.hitForce; 
        this.isCrit = info.isCrit;
        this.victim = info.victim;
        this.ratios = (alternatRatios != null) ? alternatRatios : info.ratios;
        this.resourceSpawnChance = resourceChance;
        this.pointOfImpact = info.pointOfImpact;
        // Overwrites the isCrit copied above, so the crit argument decides.
        this.isCrit = crit;
        this.critMultiplier = info.critMultiplier;
        this.critForceMultiplier = info.critForceMultiplier;
        this.dodge = info.dodge;
        this.parry = info.parry;
        this.block = info.block;
        this.owner = owner;
        this.cameraShake = info.cameraShake;
    }    
}
