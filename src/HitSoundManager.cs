/*
 * Picks hit sounds and particle systems by damage type and critical flag, and plays the chosen
 * sound at a hit position through a static method. The first instance to wake becomes the shared
 * one and survives scene loads; later copies destroy their game objects. Sound choice falls back
 * to weakSound when effectiveness is below weakCutOff or the type is not listed.
 */
using UnityEngine;
using Stem;
using static UnityEngine.Debug;

public class HitSoundManager : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Set by the first Awake; PlayHitSFX requires it to be set already.
    /// </summary>
    private static HitSoundManager instance;
    [SoundID] public ID weakSound;
    /// <summary>
    /// Effectiveness at or above this value selects the type-specific sound.
    /// </summary>
    [Range(0, 1)]public float weakCutOff = 0.5f;
    //fx
    public ParticleSystem stabVFX,stabCritVFX;
    public ParticleSystem slshVFX,slshCritVFX;
    public ParticleSystem bldgVFX, bldgCritVFX;
    public ParticleSystem chopVFX,chopCritVFX;
    public ParticleSystem strkVFX,strkCritVFX;
    public ParticleSystem harvVFX,harvCritVFX;
    //sfx
    [SoundID] public ID stabSFX,stabCritSFX;
    [SoundID] public ID slshSFX,slshCritSFX;
    [SoundID] public ID bldgSFX,bldgCritSFX;
    [SoundID] public ID chopSFX,chopCritSFX;
    [SoundID] public ID strkSFX, strkCritSFX;
    [SoundID] public ID harvSFX,harvCritSFX;
    #endregion
    #region Functions
    public static void PlayHitSFX(Transform hitObj, DamageType weakness, float effectiveness, bool crit)
    {
        // Plays at the hit transform's position at the moment of the call.
        Stem.SoundManager.Play3D(instance.GetSound(weakness, effectiveness, crit), hitObj.position);
    }
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Kept across scene loads so the shared instance outlives the scene it was placed in.
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
            Destroy(gameObject);
    }

    /// <summary>
    /// Example with the default cutoff of 0.5: Slash at 0.3 gives weakSound, Slash at 0.5 without a
    /// crit gives slshSFX, and with a crit gives slshCritSFX.
    /// </summary>
    public Stem.ID GetSound(DamageType type,float str, bool crit)
    {
        // Logs type, effectiveness and crit flag on every lookup.
        Debug.LogFormat("T:{0} | F:{1} | B: {2}", type, str, crit);
        if (str >= weakCutOff)
        {
            switch (type)
            {
                case DamageType.Peirce:
                    if (!crit)
                        return stabSFX;
                    else
                        return stabCritSFX;
                case DamageType.Slash:
                    if (!crit)
                        return slshSFX;
                    else
                        return slshCritSFX;
                case DamageType.Bludgeon:
                    if (!crit)
                        return bldgSFX;
                    else
                        return bldgCritSFX;
                case DamageType.Chop:
                    if (!crit)
                        return chopSFX;
                    else
                        return chopCritSFX;
                case DamageType.Strike:
                    if (!crit)
                        return strkSFX;
                    else
                        return strkCritSFX;
                case DamageType.Harvest:
                    if (!crit)
                        return harvSFX;
                    else
                        return harvCritSFX;
                default:
                    return weakSound;
            }
        }
        else
        {
            return weakSound;
        }
    }

    /// <summary>
    /// No effectiveness threshold applies here; an unlisted type returns null, so callers must
    /// handle a missing particle system.
    /// </summary>
    public ParticleSystem GetParticle(DamageType type, bool crit)
    {
        switch (type)
        {
            case DamageType.Peirce:
                if (!crit)
                    return stabVFX;
                else
                    return stabCritVFX;
            case DamageType.Slash:
                if (!crit)
                    return slshVFX;
                else
                    return slshCritVFX;
            case DamageType.Bludgeon:
                if (!crit)
                    return bldgVFX;
                else
                    return bldgCritVFX;
            case DamageType.Chop:
                if (!crit)
                    return chopVFX;
                else
                    return chopCritVFX;
            case DamageType.Strike:
                if (!crit)
                    return strkVFX;
                else
                    return strkCritVFX;
            case DamageType.Harvest:
                if (!crit)
                    return harvVFX;
                else
                    return harvCritVFX;
            default:
                return null;
        }
    }
    #endregion
}
