/*
 * Fills a trade boat's display with scroll and weapon rewards in random order when the scene
 * starts, and turns unlocks of the shown weapons into an NPC remark. Scrolls are drawn without
 * repeats from scrollList and placed at random free positions; weapons are drawn without repeats
 * and placed in position order. The chosen items are kept in activeScrollItems and
 * activeWeaponItems, which LoadScrolls reuses to rebuild the scroll display. The UnlockItem
 * subscription lasts only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TradeBoat : MonoBehaviour
{
    public NPC npcScript;

    public Animator boatAnimator;

    public int daysAway = 2;
    public int daysDocked = 2;

    /// <summary>
    ///  Rewards from scrolls
    /// </summary>
    public GameObject scrollPrefab;

    public ItemProfile[] scrollList;
    public int numberOfScrollsToSpawn = 3;

    public Transform[] scrollPositions;

    private List<Transform> availableScrollPositions = new List<Transform>();
    private List<ItemProfile> availableScrolls = new List<ItemProfile>();

    /// <summary>
    /// Weapon Rewards
    /// </summary>
    public ItemProfile[] weaponList;

    public Transform[] weaponPositions;

    public List<ItemProfile> availableWeapons = new List<ItemProfile>();

    /// <summary>
    /// For Loading
    /// </summary>
    public ItemProfile[] activeScrollItems;

    public ItemProfile[] activeWeaponItems;

    private void OnEnable()
    {
        EventHandler.UnlockItem += CheckUnlockedItem;
    }

    private void OnDisable()
    {
        EventHandler.UnlockItem -= CheckUnlockedItem;
    }

    // Start is called before the first frame update
    void Start()
    {
        SetupScrolls();
        SetupWeapons();
    }

    private void SetupScrolls()
    {
        // The configured count is overwritten, so every scroll is spawned; each one takes a
        // position and removes it, e.g. 3 scrolls and 5 positions leave 2 empty.
        numberOfScrollsToSpawn = scrollList.Length;

        availableScrollPositions = new List<Transform>(scrollPositions);

        availableScrolls = new List<ItemProfile>(scrollList);

        activeScrollItems = new ItemProfile[numberOfScrollsToSpawn];

        for (int i = 0; i < numberOfScrollsToSpawn; i++)
        {
            // Random.Range with int bounds excludes the maximum, so the index stays inside the
            // shrinking list.
            ItemProfile item = availableScrolls[UnityEngine.Random.Range(0, availableScrolls.Count)];
            activeScrollItems[i] = item;
            availableScrolls.Remove(item);

            Transform pos = availableScrollPositions[UnityEngine.Random.Range(0, availableScrollPositions.Count)];

            GameObject scroll = Instantiate(scrollPrefab, pos);

            scroll.GetComponent<ItemScroll>().SetScroll(activeScrollItems[i]);

            availableScrollPositions.Remove(pos);
        }
    }

    private void LoadScrolls() {
        availableScrollPositions = new List<Transform>(scrollPositions);
        // Positions are drawn at random again, so a loaded scroll may appear at a different spot.
        for (int i = 0; i < activeScrollItems.Length; i++)
        {
            Transform pos = availableScrollPositions[UnityEngine.Random.Range(0, availableScrollPositions.Count)];

            GameObject scroll = Instantiate(scrollPrefab, pos);

            scroll.GetComponent<ItemScroll>().SetScroll(activeScrollItems[i]);

            availableScrollPositions.Remove(pos);
        }
    }

    private void SetupWeapons() {
        availableWeapons = new List<ItemProfile>(weaponList);
        activeWeaponItems = new ItemProfile[weaponList.Length];

        // i holds the fixed count while ii walks it, so weaponPositions needs at least
        // weaponList.Length entries.
        for (int i = weaponList.Length, ii = 0; ii < i; ii++)
        {
            int itemToDrop = UnityEngine.Random.Range(0, availableWeapons.Count);

            ItemProfile rwrd = availableWeapons[itemToDrop];
            activeWeaponItems[ii] = rwrd;

            GameObject Weapon = Instantiate(availableWeapons[itemToDrop].worldItem.gameObject, weaponPositions[ii]);

            availableWeapons.Remove(rwrd);

        }
    }

    /// <summary>
    /// Methods
    /// </summary>
    public void CheckUnlockedItem(ItemProfile item)
    {
        // Matching is by reference, and only the first match produces a remark.
        foreach (ItemProfile weapon in activeWeaponItems)
        {
            if (weapon == item)
            {
                npcScript.PopulateRemark(npcScript.ConstructPurchaseSentence(item.name));
                return;
            }
        }
    }
}
