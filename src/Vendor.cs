/*
 * Shows a vendor's wares per VendorItemType, where each type has ordered item groups and display
 * spawn points. Awake seeds an unlock time per type. Load restores saved times, clears the
 * displays and calls SetupAllItems, which fills each type's slots from its first group with an
 * unbought item. When EventHandler.UnlockItem fires, the NPC remarks on a matching item, and a
 * type whose current group is fully bought and not time gated gets the next group's unlock time.
 * SetupAllItems is then subscribed to the half-hour tick, and SetupItems unsubscribes it after
 * filling a display. Save copies the unlock times into the level data under the vendor's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;



/// <summary>
/// Serializable map from each type to its groups and spawn points; its keys drive every per-type
/// loop in Vendor.
/// </summary>
[System.Serializable]
public class VendorItemGroups : UnitySerializedDictionary<VendorItemType, ItemGroupWrapper>
{
}


public class Vendor : MonoBehaviour
{
    #region Variables
    [HideInInspector]
    public Dictionary<VendorItemType, ItemVendorGroup> currentGroups = new Dictionary<VendorItemType, ItemVendorGroup>();
    [HideInInspector]
    public Dictionary<VendorItemType, TimeData> groupUnlockTimes = new Dictionary<VendorItemType, TimeData>();
    public NPC npcScript;
    public GameObject scrollPrefab;
    public VendorItemGroups vendorItems;
    #endregion
    #region Setters/Getters
    /// <summary>
    /// types and times are new lists on each access, and index i of one matches index i of the
    /// other because both enumerate the same dictionary.
    /// </summary>
    public List<VendorItemType> types { get { return groupUnlockTimes.Keys.ToList(); } }
    public List<TimeData> times { get { return groupUnlockTimes.Values.ToList(); } }
    public bool isPirate
    {
        // Case-sensitive test on the GameObject name.
        get { return name.Contains("Pirate"); }
    }
    #endregion
    #region void Awake()
    void Awake()
    {
        foreach (var type in vendorItems.Keys)
        {
            groupUnlockTimes.Add(type, default(TimeData));
        }
    }
    #endregion
    #region void OnEnable
    void OnEnable()
    {
        EventHandler.UnlockItem += CheckUnlockedItem;
        EventHandler.SaveMiscLevelInfo += Save;
        EventHandler.LoadMiscLevelInfo += Load;
    }
    #endregion
    #region void OnDisable
    void OnDisable()
    {
        EventHandler.UnlockItem -= CheckUnlockedItem;
        EventHandler.SaveMiscLevelInfo -= Save;
        EventHandler.LoadMiscLevelInfo -= Load;
        // OnHalfHour is removed here too because SetNextGroupUnlockTime adds it while the vendor
        // is enabled.
        TOD_Time.OnHalfHour -= SetupAllItems;
    }
    #endregion
    #region TimeData TimeUntilUnlock()
    /// <summary>
    /// Returns the amount of time until the next article group unlocks
    /// </summary>
    /// <returns></returns>
    public TimeData TimeUntilUnlock(VendorItemType type = VendorItemType.Weapon)
    {
        var timeToUnlock = groupUnlockTimes[type] - TimeData.currentTime;
        // A time already passed clamps to zero: unlock at day 3 with the clock at day 3.5 gives
        // -0.5 days, so zero is returned.
        if (timeToUnlock.timeInDays < 0) timeToUnlock = TimeData.zero;

        return timeToUnlock;
    }
    #endregion
    #region bool PurchasedAllInGroup()
    
    public bool PurchasedAllInGroup(VendorItemType type = VendorItemType.Weapon)
    {
        return vendorItems[type].AllGroupsPurchased();
    }
    
    #endregion


    #region void SetupAllItems()
    /// <summary>
    /// Sets up item collections based on the time of day
    /// </summary>
    void SetupAllItems()
    {
        foreach (var type in vendorItems.Keys)
        {
            SetupItems(type);
        }
    }
    #endregion
    #region void SetupItems(VendorItemType type)
    void SetupItems(VendorItemType type)
    {
        if (!currentGroups.ContainsKey(type)) currentGroups.Add(type, null);
        // Current time is passed as the unlock time, so the time test inside GetActiveGroup always
        // passes and the first group with an unbought item is chosen.
        currentGroups[type] = vendorItems[type].GetActiveGroup(TimeData.currentTime);
        Transform[] spawnLocations = vendorItems[type].spawnLocations;

        if (currentGroups[type] == null) return; // if every group has been purchased, array returned by helper method will be null
        if (TimeData.currentTime < groupUnlockTimes[type]) return; // if not time gated yet, don't display anything

        // If the group is null or the groups are time gated then do nothing, else remove all displayed items
        RemoveDisplayedItems(type);


        // i walks the slots from 0 and j walks the items from the first unbought one, stopping
        // when either runs out: 3 slots, 5 items, first unbought 2 places items 2, 3, 4 in slots
        // 0, 1, 2.
        for (int i = 0, j = currentGroups[type].GetFirstAvailableItemIndex(); i < spawnLocations.Length && j < currentGroups[type].items.Length; i++, j++)
        {
            var objectToSpawn = GetObjectToSpawn(type, currentGroups[type], j);
            // An item with nothing to spawn ends the method at once, leaving later slots empty and
            // OnHalfHour still subscribed.
            if (!objectToSpawn) return;

            // Parenting to the slot lets RemoveDisplayedItems find the object as a child.
            var spawnedObject = Instantiate(objectToSpawn, spawnLocations[i]);

            if (currentGroups[type].isBlueprint)
            {
                var scrollObj = spawnedObject.GetComponent<ItemScroll>();
                scrollObj.SetScroll(currentGroups[type].items[j]);
            }
        }


        // Once a display is filled, the half-hour tick stops rebuilding it until
        // SetNextGroupUnlockTime subscribes again.
        TOD_Time.OnHalfHour -= SetupAllItems;
    }
    #endregion

    /// <summary>
    /// Destroys every child of every slot as soon as any item in any of the type's groups is
    /// unlocked in the weapon database, whichever item the child shows; with none unlocked, nothing
    /// is removed.
    /// </summary>
    public void RemoveDisplayedItems(VendorItemType type)
    {
        for (int i = 0; i < vendorItems[type].spawnLocations.Length; i++)
        {
            foreach (Transform child in vendorItems[type].spawnLocations[i].transform)
            {
                foreach (var group in vendorItems[type].groups)
                {
                    foreach (var item in group.items)
                    {

                        if (DataBase_Manager.WeaponDB.weapons[item].unlocked == true)
                        {

                            Destroy(child.gameObject);
                        }
                    }
                }
            }


        }

    }    

    /// <summary>
    /// Blueprint groups always yield the scroll prefab; a weapon not yet unlocked yields its world
    /// object; anything else yields null.
    /// </summary>
    GameObject GetObjectToSpawn(VendorItemType type, ItemVendorGroup group, int index)
    {
        if (group.isBlueprint) return scrollPrefab;

        if (type == VendorItemType.Weapon)
        {
            if (!DataBase_Manager.WeaponDB.weapons[group.items[index]].unlocked)
            {
                return group.items[index].worldItem.gameObject;
            }
        }

        return null;
    }

    #region void CheckUnlockedItem()

    /// <summary>
    /// break leaves only the innermost loop, so an item listed in several groups or types triggers
    /// one remark for each listing; the unlock-time check runs whether or not anything matched.
    /// </summary>
    public void CheckUnlockedItem(ItemProfile item)
    {
        foreach (var type in vendorItems.Keys)
        {
            for (int i = 0; i < vendorItems[type].groups.Length; i++)
            {
                for (int j = 0; j < vendorItems[type].groups[i].items.Length; j++)
                {
                    if (vendorItems[type].groups[i].items[j] == item)
                    {
                        npcScript.PopulateRemark(npcScript.ConstructPurchaseSentence(item.name));
                        break;
                    }
                }
            }
        }

        SetNextGroupUnlockTime();


    }
    #endregion
    #region  void SetNextGroupUnlockTime()
    void SetNextGroupUnlockTime()
    {
        
        foreach (var type in vendorItems.Keys)
        {
            ItemGroupWrapper itemGroup = vendorItems[type];
            // A type SetupItems has not added yet has no current group, so it has no next group either.
            currentGroups.TryGetValue(type, out var currentGroup);
            var nextGroup = itemGroup.GetNextGroup(currentGroup);
            if (nextGroup == null) continue; // if this happens then we are out of groups for this type.
                                             // user will have to restart game to reset all items

            bool isTimeGated = TimeData.currentTime < groupUnlockTimes[type];
            // Only a fully bought, ungated group moves its type on: with the clock at day 2 and a
            // next group needing 1 day, the unlock time becomes day 3.
            if (currentGroup.AllItemsPurchased(gameObject) && !isTimeGated)
            {
                groupUnlockTimes[type] = new TimeData(TimeData.currentTime + nextGroup.timeToUnlock);
                TOD_Time.OnHalfHour += SetupAllItems;
            }
        }
    }
    #endregion
    #region  void Save
    void Save()
    {
        // Saving a copy keeps the level data from sharing the live dictionary; vendors with the
        // same name overwrite each other's entry.
        Dictionary<VendorItemType, TimeData> tempData = new Dictionary<VendorItemType, TimeData>(groupUnlockTimes);
        SaveManager.activeLevelData.vendors[name] = new VendorInfo(tempData);

    }
    #endregion
    #region  void Load
    void Load()
    {
       
        // With no saved entry, the times from Awake stay.
        if (SaveManager.activeLevelData.vendors.TryGetValue(name, out VendorInfo vendorInfo))
        {
            // The saved dictionary replaces this one whole, so it needs every type in vendorItems
            // for the lookups in SetupItems.
            groupUnlockTimes = new Dictionary<VendorItemType, TimeData>(vendorInfo.groupUnlockTimes);
        }

        foreach (var type in vendorItems.Keys)
        {
            RemoveDisplayedItems(type);
        }

        SetupAllItems();
    }
    #endregion
}

/// <summary>
/// One purchasable group: its items in display order, whether they sell as blueprint scrolls, and
/// the wait added once the group before it is fully bought.
/// </summary>
[System.Serializable]
public class ItemVendorGroup
{
    public string groupName;
    public bool isBlueprint;
    public TimeData timeToUnlock;
    public ItemProfile[] items;

    public bool AllItemsPurchased()
    {
        return GetFirstAvailableItemIndex() == items.Length;
    }
    public bool IsTimeGated()
    {
        return TimeData.currentTime < timeToUnlock;
    }

    /// <summary>
    /// Items missing from WeaponDataBase are logged and skipped, so they never block the group:
    /// with [A, B, C], A unlocked and B locked, this returns 1.
    /// </summary>
    public int GetFirstAvailableItemIndex()
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (!DataBase_Manager.WeaponDataBase.ContainsKey(items[i]))
            {
                Debug.LogFormat("Key '{0}' not found", items[i]);
                continue;
            }

            if (isBlueprint)
            {
                // Blueprint groups count an item as bought by its blueprint flag, other groups by
                // the weapon flag.
                if (!DataBase_Manager.WeaponDataBase[items[i]].blueprintUnlocked) return i;
            }
            else
            {
                if (!DataBase_Manager.WeaponDataBase[items[i]].unlocked) return i;
            }
        }

        return items.Length; // all articles have been purchased, so we will return out of bounds value
    }
    public bool AllItemsPurchased(GameObject vendor)
    {
        return GetFirstAvailableItemIndex(vendor) == items.Length;
    }
    public int GetFirstAvailableItemIndex(GameObject vendor)
    {
        return GetFirstAvailableItemIndex();
    }
}

/// <summary>
/// Display slots and ordered groups for one item type.
/// </summary>
[System.Serializable]
public class ItemGroupWrapper
{
    public Transform[] spawnLocations;
    public ItemVendorGroup[] groups;

    public ItemVendorGroup GetActiveGroup(TimeData unlockTime)
    {
        foreach (var group in groups)
        {
            if (!group.AllItemsPurchased() && TimeData.currentTime >= unlockTime) return group;
        }
        return null; // if all groups have been purchased, return null
    }

    /// <summary>
    /// Returns the first group with an unbought item, or null when every group is bought.
    /// </summary>
    public ItemVendorGroup GetLastPurchasedGroup()
    {
        ItemVendorGroup previousGroup = null;
        for (int i = 0; i < groups.Length; i++)
        {
            if (!groups[i].AllItemsPurchased()) return groups[i];
        }
        return previousGroup;
    }

    public ItemVendorGroup GetNextGroup(ItemVendorGroup current)
    {
        for (int i = 0; i < groups.Length; i++)
        {
            // The last-index test runs before the match test: with 3 groups, groups[1] yields
            // groups[2], but groups[2], a group not in the array, or a single-group array yields
            // null.
            if (i == groups.Length - 1) return null; // if we are at the last index, we have run out of groups
            if (groups[i] == current)
            {
                return groups[i + 1]; // group is the one we want, so return the next one
            }
        }
        return null;
    }
    public bool AllGroupsPurchased()
    {
        foreach (var group in groups)
        {
            if (!group.AllItemsPurchased()) return false;
        }

        // Also true when there are no groups.
        return true;
    }
}
