/*
 * Holds the unlock state of cosmetic styles and their skins for each CosmeticType, and converts
 * that state to and from positional save arrays. SaveDatabase writes one CosmeticSaveData per
 * style, with one flag per skin. LoadCosmeticDatabase copies SaveManager's saved arrays back by
 * the same indices, so the order of styles and skins must stay the same between saving and
 * loading.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "DataBases/CosmeticDB")]
public class CosmeticDatabase : ScriptableObject
{
    /// <summary>
    /// Seeded with seven types, each holding an empty wrapper; the styles themselves are filled in
    /// on the asset.
    /// </summary>
    public CosmeticWrapperDictionary cosmetics = new CosmeticWrapperDictionary()
    {
        { CosmeticType.Head, new CosmeticWrapper() },
        { CosmeticType.BodyType, new CosmeticWrapper() },
        { CosmeticType.Hair, new CosmeticWrapper() },
        { CosmeticType.Eyebrows, new CosmeticWrapper() },
        { CosmeticType.Jackets, new CosmeticWrapper() },
        { CosmeticType.Shirts, new CosmeticWrapper() },
        { CosmeticType.Pants, new CosmeticWrapper() }
    };

    public void SetToStartingValues()
    {
        foreach(var wrapper in cosmetics.Values)
        {
            ResetDictToStartingValues(wrapper);
        }
    }

    void ResetDictToStartingValues(CosmeticWrapper wrapper)
    {
        foreach (Cosmetic c in wrapper.cosmetics)
        {
            c.unlocked = c.defaultStyle;
            foreach (CosmeticSkin skin in c.skins)
            {
                skin.unlocked = skin.defaultSkin;
            }
        }
    }

    public Cosmetic GetCosmetic(CosmeticType t, ref int index)
    {
        // Mathf.Repeat wraps the index into range and writes it back to the caller, so stepping
        // past either end cycles round: with 5 styles, -1 becomes 4 and 5 becomes 0.
        index = (int)Mathf.Repeat(index, cosmetics[t].cosmetics.Length);
        return cosmetics[t].cosmetics[index];
    }

    public Dictionary<CosmeticType, CosmeticSaveData[]> SaveDatabase()
    {
        Dictionary<CosmeticType, CosmeticSaveData[]> dict = new Dictionary<CosmeticType, CosmeticSaveData[]>();

        foreach(var k in cosmetics.Keys)
        {
            dict.Add(k, SaveStyle(cosmetics[k]));
        }

        return dict;
    }

    CosmeticSaveData[] SaveStyle(CosmeticWrapper wrapper)
    {
        int count = wrapper.cosmetics.Length;
        CosmeticSaveData[] data = new CosmeticSaveData[count];
        for (int i = 0; i < count; i++)
        {
            data[i] = new CosmeticSaveData();
            data[i].styleUnlock = wrapper.cosmetics[i].unlocked;

            int count2 = wrapper.cosmetics[i].skins.Length;

            data[i].skinUnlocks = new bool[count2];
           
            for(int j = 0; j < count2; j++)
            {
                data[i].skinUnlocks[j] = wrapper.cosmetics[i].skins[j].unlocked;
            }
        }

        return data;
    }

    public bool CosmeticIsUnlocked(CosmeticType type, int style, int skin = 0)
    {
        // True only when both the style and the given skin are unlocked; a style or skin index out
        // of range throws.
        return cosmetics[type].cosmetics[style].unlocked && cosmetics[type].cosmetics[style].skins[skin].unlocked;
    }

    public void LoadCosmeticDatabase()
    {
        foreach(var k in cosmetics.Keys)
        {
            LoadStyle(cosmetics[k], SaveManager.dataBases.savedCosmetics[k]);
        }
    }

    public void LoadStyle(CosmeticWrapper wrapper, CosmeticSaveData[] data)
    {
        // Iterates over the current lengths, so each saved array must be at least as long as the
        // wrapper's styles and skins; any extra saved entries are ignored.
        for(int i = 0; i < wrapper.cosmetics.Length; i++)
        {
            wrapper.cosmetics[i].unlocked = data[i].styleUnlock;

            for(int j = 0; j < wrapper.cosmetics[i].skins.Length; j++)
            {
                wrapper.cosmetics[i].skins[j].unlocked = data[i].skinUnlocks[j];
            }
        }
    }
}

[System.Serializable]
public class CosmeticWrapper
{
    public Cosmetic[] cosmetics = new Cosmetic[0];
}

[System.Serializable]
public class CosmeticWrapperDictionary : UnitySerializedDictionary<CosmeticType, CosmeticWrapper>{ }
