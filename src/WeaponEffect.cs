using UnityEngine;

/// <summary>
/// An abstract class that builds on Monobehavior to allow for Weapon Effects that can be associated to Weapon Cosmetics or VFX.
/// </summary>
[System.Serializable]    
public abstract class WeaponEffect : MonoBehaviour
{
    /// <summary>
    /// The time the effect starts.
    /// </summary>
    protected float start;

    /// <summary>
    /// The time the effect ends.
    /// </summary>
    protected float end;

    /// <summary>
    /// The time the effect lasts.
    /// </summary>
    [SerializeField] protected int duration = 1;

    /// <summary>
    /// Starts the effect.
    /// </summary>
    public void ApplyEffect()
    {

    }

    /// <summary>
    /// Ends the effect.
    /// </summary>
    public void EndEffect()
    {

    }
}
