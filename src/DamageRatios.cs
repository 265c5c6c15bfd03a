/*
 * Stores a weapon's 0 to 1 effectiveness for each damage type and answers single lookups,
 * strongest-type and best-weakness queries, plus dictionary and array views in one fixed order.
 */
using UnityEngine;

[System.Serializable]
public class DamageRatios
{
    [Range(0.0f,1f)]
    public float stab = .2f;
    [Range(0.0f,1f)]
    public float slash = .2f;
    [Range(0.0f,1f)]
    public float bludgeon = .2f;
    [Range(0.0f,1f)]
    public float chop = .2f;
    [Range(0.0f,1f)]
    public float strike = .2f;
    [Range(0.0f,1f)]
    public float harvest = .2f;
    [Range(0.0f,1f)]
    public float dig = .2f;

    public float GetRatio(DamageType dmgType) 
    {
        // Peirce reads the stab field; None and any unlisted type give 0.
        switch (dmgType) {
            case DamageType.Peirce:
                return stab;
            case DamageType.Slash:
                return slash;
            case DamageType.Bludgeon:
                return bludgeon;
            case DamageType.Chop:
                return chop;
            case DamageType.Strike:
                return strike;
            case DamageType.Harvest:
                return harvest;
            case DamageType.Dig:
                return dig;
        }
        return 0;
    }
    
    public DamageType GetStrongestDamageType() {
        var ratios = RatiosAsDictionary();
        // Starting at Peirce with 0 means all-zero ratios return Peirce, and the strict comparison
        // keeps the first of tied maxima.
        DamageType strongestKey = DamageType.Peirce;
        float strongestRatio = 0.0f;
        foreach (var r in ratios) {
            if (r.Value > strongestRatio) {   
                strongestKey = r.Key;
                strongestRatio = r.Value;
            }
        }
        return strongestKey;
    }

    /// <summary>
    /// Returns the largest ratio among the weaknesses, or 0 for an empty array; ties keep the same
    /// value either way.
    /// </summary>
    public float GetBestMatchingWeakness(DamageType[] weaknesses) {
        float bestRatio = 0;
        DamageType strongestKey = DamageType.None;
        var ratios = RatiosAsDictionary();

        foreach (var weakness in weaknesses) {
            var ratio = GetRatio(weakness);

            bool bestExists = bestRatio > ratio;
            strongestKey= bestExists ? strongestKey : weakness;
            bestRatio = bestExists ? bestRatio : ratio;
        }
        return bestRatio;
    }

    /// <summary>
    /// A new dictionary is built on each call, so edits to it do not change these fields.
    /// </summary>
    public System.Collections.Generic.Dictionary<DamageType, float> RatiosAsDictionary() {
        System.Collections.Generic.Dictionary<DamageType, float> r = new System.Collections.Generic.Dictionary<DamageType, float>();
        r.Add(DamageType.Peirce, stab);
        r.Add(DamageType.Slash, slash);
        r.Add(DamageType.Bludgeon, bludgeon);
        r.Add(DamageType.Chop, chop);
        r.Add(DamageType.Strike, strike);
        r.Add(DamageType.Harvest, harvest);
        r.Add(DamageType.Dig, dig);
        return r;
    }

    public float[] RatiosAsArray() {
        // Same order as RatiosAsDictionary: stab, slash, bludgeon, chop, strike, harvest, dig.
        return new float[] {stab,slash,bludgeon,chop,strike,harvest,dig};
    }
}
