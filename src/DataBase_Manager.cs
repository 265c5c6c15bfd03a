/*
 * Keeps one scene instance that exposes the weapon, construct, cosmetic, tutorial and backpack
 * data through static accessors, most of which return null when no instance exists. While enabled
 * it listens for load and unlock events. On LoadDataBase it either resets each database to its
 * starting values or rebuilds it from SaveManager's saved data. In singleton mode the first
 * instance stays registered; otherwise each Awake takes over the instance and resets the
 * cosmetics, and OnDestroy releases it.
 */
using MackySoft.SerializeReferenceExtensions;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

public class DataBase_Manager : MonoBehaviour
{
    private static DataBase_Manager instance;
    public bool makeSingleton = true;

    public WeaponDataBase weaponDB;
    public ConsumablesDataBase consumableDB;
    public ConstructDatabase constructDB;
    public CosmeticDatabase cosmeticsDB;
    public TutorialDatabase tutorialDB;
    public BackpackProfile[] backPackLevels = new BackpackProfile[4];

    public static ItemEntry WeaponDataBase
    {
        get
        {
            if (!instance )
                return null;
            return instance.weaponDB.weapons;
        }
    }
    public static WeaponDataBase WeaponDB
    {
        get
        {
            return instance.weaponDB;
        }
    }
    public static StyleDictionary ConstructDataBase
    {
        get
        {
            if (!instance)
                return null;
            return instance.constructDB.constructs;
        }
    }
    
    public static ConsumablesDataBase ConsumablesDataBase
    {
        get
        {
            if (!instance)
                return null;
            return instance.consumableDB; 
        }
    }

    public static CosmeticDatabase CosmeticDataBase
    {
        get
        {
            if (!instance)
                return null;
            return instance.cosmeticsDB;
        }
    }

    public static TutorialDatabase TutorialDataBase
    {
        get
        {
            if (!instance)
                return null;
            return instance.tutorialDB;
        }
    }

    public static ConstructDatabase ConstructDB
    {
        get
        {
            if (!instance)
                return null ;
            return instance.constructDB;
        }
    }

    /// <summary>
    /// With makeSingleton set, Awake returns right after registering, so the cosmetic reset below
    /// only runs in non-singleton mode.
    /// </summary>
    private void Awake()
    {
        if (makeSingleton)
        {
            HandleSingleton();
            return;
        }

        instance = this;

        cosmeticsDB.SetToStartingValues();
    }
    void SetSingleton()
    {
        instance = this;
    }

    void HandleSingleton()
    {
        // A second instance leaves the registered one untouched, but it stays alive and still
        // subscribes to the events in OnEnable.
        if (instance == null)
            instance = this;
    }

    /// <summary>
    /// Event handlers are attached only while the component is enabled, so a disabled manager
    /// ignores load and unlock events.
    /// </summary>
    private void OnEnable()
    {
        Subscribe();
    }
    private void OnDisable()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        EventHandler.LoadDataBase      += LoadDataBases;
        EventHandler.UnlockConstruct   += UnlockConstruct;
        EventHandler.UnlockCosmetic    += UnlockCosmetic;
    }

    private void Unsubscribe()
    {
        EventHandler.LoadDataBase      -= LoadDataBases;
        EventHandler.UnlockConstruct   -= UnlockConstruct;
        EventHandler.UnlockCosmetic    -= UnlockCosmetic;
    }

    public static void UnlockWeapon(ItemProfile item)
    {
        instance.InstanceUnlockWeapon(item);
    }
    void InstanceUnlockWeapon(ItemProfile item)
    {
        // Uses the static accessor, which reads the registered instance's weapon table rather than
        // this component's own field.
        if (!WeaponDataBase.ContainsKey(item))
        {
            Debug.LogErrorFormat("{0} is NOT a weapon in the database. Add it or ensure it is a weapon", item.name);
            return;
        }


        WeaponDataBase[item].unlocked = true;
        // Unlock listeners are notified for every valid weapon. Bonus items also add one to the
        // "Bonus Items Unlocked" stat and trigger the bonus check.
        EventHandler.OnUnlockItem(item);
        if(item.BonusItem)
        {
            EventHandler.OnAddStat("Bonus Items Unlocked", 1);
            StatsManager._instance.CheckAllBonusItems();
        }
    }
    /// <summary>
    /// Sets only the blueprint flag; unlike InstanceUnlockWeapon, it raises no event.
    /// </summary>
    void UnlockWeaponRecipe(ItemProfile item)
    {
        if (!WeaponDataBase.ContainsKey(item))
        {
            Debug.LogErrorFormat("{0} is NOT a weapon in the database. Add it or ensure it is a weapon", item.name);
            return;
        }


        WeaponDataBase[item].blueprintUnlocked = true;
    }
    void UnlockConstruct(string s)
    {
        StyleLibrary construct = constructDB.GetConstructByName(s);

        // Marks the construct found by name as unlocked in the construct table.
        constructDB.constructs[construct] = true;
    }

    public static void UnlockCosmetic(CosmeticType t, int style, int skin = 0)
    {
        if (!instance)
            return;
        
        // Requests out of range are ignored: with 3 styles, style 3 returns here before anything
        // is unlocked or any notification shows.
        if (instance.cosmeticsDB.cosmetics[t].cosmetics.Length <= style)
            return;
        
        if (instance.cosmeticsDB.cosmetics[t].cosmetics[style].skins.Length <= skin)
            return;

        instance.cosmeticsDB.cosmetics[t].cosmetics[style].unlocked = true;
        instance.cosmeticsDB.cosmetics[t].cosmetics[style].skins[skin].unlocked = true;
        InventoryUI.Instance.CreateNotification("Cosmetic Unlocked!");
    }

    public void GetWeaponByName(string itemName)
    {
        weaponDB.GetItemByName(itemName);
    }

    public void GetConstructByName(string constructName)
    {
        constructDB.GetConstructByName(constructName);
    }

    public static int MaxBackPackLevel()
    {
        return instance.backPackLevels.Length - 1;
    }

    public static BackpackProfile GetBackPackLvl(ref int lvl)
    {
        // Clamps the level into the table and writes it back: with 4 profiles, 7 becomes 3 and -2
        // becomes 0.
        lvl = Mathf.Clamp(lvl, 0, instance.backPackLevels.Length - 1);
        return instance.backPackLevels[lvl];
    }

    public static bool hasInstance = instance;

    void OnDestroy()
    {
        // Only a non-singleton manager clears the static reference when it is destroyed.
        if (!makeSingleton)
        {
            if (this == instance)
                instance = null;
        }
    }

    /// <summary>
    /// Each database is handled the same way: starting values are used when nothing is saved or a
    /// new game is loaded, and otherwise the saved data is applied.
    /// </summary>
    void LoadDataBases()
    {
        if (SaveManager.dataBases.savedWeapons == null || SaveManager.dataBases.savedWeapons.Count == 0 || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
        {
            weaponDB.SetToStartingValues();
        }
        else
        {
            // The table is rebuilt from the current keys, matched to saved data by ToString().
            // Keys without a save entry start locked, and saved entries for keys no longer present
            // are dropped.
            ItemEntry newWeapons = new ItemEntry();

            foreach(var w in weaponDB.weapons)
            {
                if(SaveManager.dataBases.savedWeapons.ContainsKey(w.Key.ToString()))
                    newWeapons.Add(w.Key, SaveManager.dataBases.savedWeapons[w.Key.ToString()]);
                else
                    newWeapons.Add(w.Key, new WeaponDBInfo(false, false));
                
            }

            weaponDB.weapons = newWeapons;
        }

        if (SaveManager.dataBases.savedConstructs == null || SaveManager.dataBases.savedConstructs.Count == 0 || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
        {
            constructDB.SetToStartingValues();
        }
        else
        {
            // Same rebuild as for the weapons: saved flags are looked up by ToString() key, and
            // constructs missing from the save get false.
            StyleDictionary newConstructs = new StyleDictionary();

            foreach (var c in constructDB.constructs)
            {
                if (SaveManager.dataBases.savedConstructs.ContainsKey(c.Key.ToString()))
                    newConstructs.Add(c.Key, SaveManager.dataBases.savedConstructs[c.Key.ToString()]);
                else
                    newConstructs.Add(c.Key, false);

            }

            constructDB.constructs = newConstructs;
        }

        if (SaveManager.dataBases.savedCosmetics == null || SaveManager.dataBases.savedCosmetics.Count == 0 || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
        {
            cosmeticsDB.SetToStartingValues();
        }
        else
        {
            cosmeticsDB.LoadCosmeticDatabase();
        }

        if (SaveManager.dataBases.tutorialPrompts == null || SaveManager.dataBases.tutorialPrompts.Count == 0 || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
        {
            // Goes through the static accessor, so it acts on the registered instance's tutorial
            // asset.
            TutorialDataBase.Reset();
        }
        else
        {
            TutorialDataBase.Load();
        }
    }
}
