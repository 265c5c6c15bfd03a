/*
 * Tracks, for each ItemProfile, whether the item and its blueprint are unlocked, with lookups by
 * group, by blueprint state and by name. Every reset, unlock-all or lock-all builds a new table
 * over the same keys and replaces weapons. defaultItems supplies the starting flags.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName ="DataBases/WeaponDB")]
public class WeaponDataBase : ScriptableObject
{
    public ItemEntry weapons;
    public ItemEntry defaultItems = new ItemEntry();

    /// <summary>
    /// Linear scan over all keys; returns an empty array when no item belongs to the group.
    /// </summary>
    public ItemProfile[] GetItemsOfType(ItemGroup group)
    {
        List<ItemProfile> list = new List<ItemProfile>();
        foreach (ItemProfile i in weapons.Keys)
        {
            if (i.itemGroup == group)
                list.Add(i);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns an array of items in which the blueprint has been unlocked but the item unlock has not
    /// </summary>
    public ItemProfile[] GetUnlockedBlueprints()
    {
        List<ItemProfile> list = new List<ItemProfile>();
        foreach (ItemProfile i in weapons.Keys)
        {
            if (weapons[i].blueprintUnlocked && !weapons[i].unlocked)
                list.Add(i);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns an itemprofile from the database.
    /// </summary>
    public ItemProfile GetItemByTrueName(string itemName)
    {
        foreach (ItemProfile i in weapons.Keys)
        {
            // Compares the asset name, while GetItemByName compares ToString(), the same string
            // LoadDataBases uses as the save key.
            if (i.name == itemName)
                return i;
        }

        return null;
    }

    public ItemProfile GetItemByName(string itemName)
    {
        foreach (ItemProfile i in weapons.Keys)
        {
            if (i.ToString() == itemName)
                return i;
        }

        return null;
    }

    public void SetToStartingValues()
    {
        ItemEntry tempDict = new ItemEntry();

        foreach(ItemProfile key in weapons.Keys)
        {
            WeaponDBInfo info = new WeaponDBInfo(false, false);

            // Copies the default flags into a new WeaponDBInfo, so later unlocks never change
            // defaultItems; default keys that are absent from weapons are ignored.
            if (defaultItems.ContainsKey(key))
                info = new WeaponDBInfo(defaultItems[key].unlocked, defaultItems[key].blueprintUnlocked);

            tempDict.Add(key, info);
        }

        weapons = tempDict;
    }

    /// <summary>
    /// Sets both flags to true for every existing key; the set of keys stays the same.
    /// </summary>
    public void UnlockAll()
    {
        ItemEntry tempDict = new ItemEntry();

        foreach (ItemProfile key in weapons.Keys)
        {
            WeaponDBInfo info = new WeaponDBInfo(true, true);

            tempDict.Add(key, info);
        }

        weapons = tempDict;
    }

    public void LockAll()
    {
        ItemEntry tempDict = new ItemEntry();

        foreach (ItemProfile key in weapons.Keys)
        {
            WeaponDBInfo info = new WeaponDBInfo(false, false);

            tempDict.Add(key, info);
        }

        weapons = tempDict;
    }
}

[System.Serializable]
public class WeaponDBInfo
{
    public bool unlocked;
    public bool blueprintUnlocked;

    /// <summary>
    /// The second argument becomes blueprintUnlocked; callers pass (false, false) for a locked
    /// entry.
    /// </summary>
    public WeaponDBInfo(bool unlocked, bool hasRecipe)
    {
        this.unlocked = unlocked;
        this.blueprintUnlocked = hasRecipe;
    }
}


/// <summary>
/// Closed subclass used as the type of both weapon tables.
/// </summary>
[System.Serializable]
public class ItemEntry : UnitySerializedDictionary<ItemProfile, WeaponDBInfo>
{

}
