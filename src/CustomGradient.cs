using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stepped colour gradient: each key's colour holds from the previous key's time up to its own, so
/// Evaluate gives exact key colours that can be compared to mark phases of an animation.
/// </summary>
[System.Serializable]
public class CustomGradient
{
    [System.Serializable]
    public struct ColourKey
    {
        public Color colour;
        [Range(0f, 1f)]
        public float time;
    }

    public List<ColourKey> keys = new List<ColourKey>();

    /// <summary>
    /// Returns the colour of the first key at or after t (keys in any order); past the last key
    /// the last key's colour holds. With no keys it is white.
    /// </summary>
    public Color Evaluate(float t)
    {
        if (keys.Count == 0)
        {
            return Color.white;
        }

        ColourKey next = keys[0];
        ColourKey last = keys[0];
        bool found = false;
        foreach (ColourKey key in keys)
        {
            if (key.time >= t && (!found || key.time < next.time))
            {
                next = key;
                found = true;
            }
            if (key.time > last.time)
            {
                last = key;
            }
        }
        return found ? next.colour : last.colour;
    }
}
