/*
 * Groups a weapon's hit and crit feedback: a crit indicator, a particle system for each hit
 * outcome, and sound IDs marked with SoundID.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Stem;

[System.Serializable]
public class WeaponFXID
{
    public CritIndicator critIndicator;
    public ParticleSystem critSuccess;
    public ParticleSystem hitNormal;
    public ParticleSystem hitCrit;
    public ParticleSystem critFail;
    public ParticleSystem critMiss;
    
    [SoundID]
    public ID swingSound;
    [SoundID]
    public ID critSound;
    [SoundID]
    public ID critFailSound;
    [SoundID]
    public ID critMissSound;
    
}
