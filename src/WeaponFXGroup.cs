using System;
using UnityEngine;

/// <summary>
/// Designed to hold sound effects, stored in a weapon.
/// </summary>
[CreateAssetMenu(fileName = "WeaponFXGroup")]
[System.Serializable]
public class WeaponFXGroup : ScriptableObject
{
    /// <summary>
    /// What is the chance that this weapon will attempt to play that sound when swung?
    /// </summary>
    [SerializeField]
    private int playerSwingChance = 0;

    /// <summary>
    /// Clips that are used when the weapon is swung.
    /// </summary>
    [SerializeField]
    private AudioClip[] _swingSFX = new AudioClip[0];
    /// <summary>
    /// A new random clip is picked on each read; null is returned when the array is empty.
    /// </summary>
    public AudioClip swingSFX { get { return _swingSFX == null || _swingSFX.Length == 0 ? null : _swingSFX[UnityEngine.Random.Range(0, _swingSFX.Length)]; } }
    
    /// <summary>
    /// Clips that are used when the player swings this weapon.
    /// </summary>
    [SerializeField]
    private AudioClip[] playerSwingSounds = new AudioClip[0];
    public AudioClip playerSwing {
        get {
            if (playerSwingSounds == null || playerSwingSounds.Length == 0)
            { 
                return null; 
            }
            
            // Range(0,100) returns 0..99 and <= is used, so a chance of 0 still plays 1% of the
            // time and 99 or more always plays.
            if (UnityEngine.Random.Range(0, 100) <= playerSwingChance) {
                return playerSwingSounds[UnityEngine.Random.Range(0, playerSwingSounds.Length)];
            } 

            return null;
        }
    }

    #region Attack contact effects and sounds
    [Header("Contact effects and sounds")]

    public WeaponFX hit;

    public WeaponFX metal;
    public WeaponFX wood;
    public WeaponFX stone;

    /// <summary>
    /// Returns a random contact sound for the given surface type.
    /// </summary>
    public AudioClip GetRandomSound(string type, bool isCrit)
    {
        WeaponFX material = null;
        // Only "Enemy", "Tree" and "Rock" map to a sound; metal is never returned, and any other
        // tag gives null. isCrit is not used.
        switch (type)
        {
            case "Enemy":
                material = hit;
                break;
            case "Tree":
                material = wood;
                break;
            case "Rock":
                material = stone;
                break;

            default:
                break;
        }

        return material?.SFX;
    }
    #endregion
}

[System.Serializable]
public class WeaponFX  {
    [SerializeField]
    private ParticleSystem _VFX;
    public ParticleSystem critVFX;

    public ParticleSystem VFX => _VFX;

    [SerializeField]
    private AudioClip[] _SFX = new AudioClip[0];
    /// <summary>
    /// A random clip is returned on each read, or null when there are none.
    /// </summary>
    public AudioClip SFX => _SFX == null || _SFX.Length == 0 ? null : _SFX[UnityEngine.Random.Range(0, _SFX.Length)];
}
