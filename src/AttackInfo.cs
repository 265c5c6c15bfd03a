/*
 * Carries one attack's damage, knockback and crit data, and answers damage-type questions from the
 * attached weapon's DamageRatios. Knockback is computed on demand from two transforms and stored
 * in knockBackDirection.
 */
using UnityEngine;

[System.Serializable]
public class AttackInfo
{
    public float DMG = 0;
    public float knockBack = 0;
    public float liftForce = 0;
    public bool isCrit = false;
    public bool ignoreWeakness = false;

    public Weapon weapon;
    public Vector3 knockBackDirection;
    /// <summary>
    /// Uses the weapon's crit modifier only for a crit with a weapon; otherwise 1.
    /// </summary>
    public float CritMod { get { return (weapon != null && isCrit) ? weapon.CritModifier : 1.0f; } }
    public AttackInfo (float dmg, float knockBack, float liftForce, Weapon w, bool crit) {
        DMG = dmg;
        this.knockBack = knockBack;
        this.liftForce = liftForce;
        weapon = w; 
        isCrit = crit;
    }

    public AttackInfo (Attack atk, Weapon w, bool crit) {
        weapon = w; 
        isCrit = crit;
    }
    
    /// <summary>
    /// Returns the highest weapon ratio among the weaknesses, 0 for an empty array, and 1 with no
    /// weapon.
    /// </summary>
    public float ModifiedDamage(DamageType[] weaknesses) {
        if (weapon == null) return 1.0f;

        float ratio = 0;
        foreach (var weakness in weaknesses) 
        {
            var weaponRatio = weapon.DMGRatios.GetRatio(weakness);
            ratio = ratio > weaponRatio ? ratio : weaponRatio;
        }
        return ratio;
    }

    public DamageType GetWeakestType (DamageType[] weaknesses) {
        float currentRatio = 0;
        DamageType weekness = DamageType.None;

        foreach (var w in weaknesses) 
        {
            var r = weapon.DMGRatios.GetRatio(w);
            currentRatio = currentRatio > r ? currentRatio : r;
            // Takes w whenever its ratio is at least the best so far, so the highest-ratio
            // weakness wins and ties go to the later one: ratios 0.2 then 0.5 return the second
            // type.
            weekness = currentRatio > r ? weekness : w;
        }
        return weekness;
    }
    
    public DamageType GetStrongestType() {
        if (!weapon) return DamageType.None;
        return weapon.DMGRatios.GetStrongestDamageType();
    }
    
    public void CalculateKnockBackDirection (Transform target, Transform agressor) {

        knockBackDirection = target.position - agressor.position;
        knockBackDirection.Normalize();
        // Example: knockBack 3 and liftForce 2 turn a unit direction (1,0,0) into (3,2,0); y is
        // replaced, not added to.
        if (knockBack > 0) knockBackDirection*= knockBack;
        if (liftForce > 0) {
            knockBackDirection.y = liftForce;
        }
    }
}
