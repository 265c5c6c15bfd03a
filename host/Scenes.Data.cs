using System.Collections.Generic;
using UnityEngine;

/// <summary>The data the island's jobs read: the player's pouch and the cosmetics database.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The player's pouch: an empty entry for each resource the game names (its ResourceTypes before Munny, gold first, as
    /// the HUD shows index 0 as money), each the asset Resources/BuildParts/&lt;name&gt; holds.
    /// </summary>
    private static Cost[] Pouch()
    {
        Cost[] pouch = new Cost[(int)ResourceTypes.Munny];
        for (int i = 0; i < pouch.Length; i++)
        {
            pouch[i] = new Cost { resource = Resources.Load<Scriptable_Resource>("BuildParts/" + (ResourceTypes)i) };
        }
        return pouch;
    }

    /// <summary>
    /// The cosmetics database: two styles of each type, the first worn from the start and the second to be unlocked, each
    /// with a free default skin and a second skin bought for gold; blank meshes and materials.
    /// </summary>
    private static CosmeticDatabase Cosmetics()
    {
        CosmeticDatabase db = ScriptableObject.CreateInstance<CosmeticDatabase>();
        Cost[] price = { new Cost { resource = Resources.Load<Scriptable_Resource>("BuildParts/GoldCoins"), amount = 50 } };
        foreach (KeyValuePair<CosmeticType, CosmeticWrapper> type in db.cosmetics)
        {
            type.Value.cosmetics = new Cosmetic[2];
            for (int i = 0; i < 2; i++)
            {
                Cosmetic style = ScriptableObject.CreateInstance<Cosmetic>();
                style.name = style.cosmeticName = type.Key + " " + (i + 1);
                style.defaultStyle = style.unlocked = i == 0;
                style.skins = new[]
                {
                    new CosmeticSkin { defaultSkin = true, unlocked = true, color = Color.white, materials = new Material[0], cost = new Cost[0] },
                    new CosmeticSkin { color = Color.red, materials = new Material[0], cost = price },
                };
                type.Value.cosmetics[i] = style;
            }
        }
        return db;
    }
}
