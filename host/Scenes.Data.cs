using System;
using UnityEngine;

/// <summary>The data the island's jobs read: the player's pouch.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The player's pouch: an empty entry for each resource the game names (its ResourceColor list, gold first, as the HUD
    /// shows index 0 as money), each the asset Resources/BuildParts/&lt;name&gt; holds.
    /// </summary>
    private static Cost[] Pouch()
    {
        Array names = Enum.GetValues(typeof(ResourceColor));
        Cost[] pouch = new Cost[names.Length];
        for (int i = 0; i < pouch.Length; i++)
        {
            pouch[i] = new Cost { resource = Resources.Load<Scriptable_Resource>("BuildParts/" + names.GetValue(i)) };
        }
        return pouch;
    }
}
