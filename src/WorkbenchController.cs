/*
 * Drives an upgradable workbench. The static tier selects the bench mesh, title, sprite group and
 * next upgrade cost, and the UI lists weapon blueprints and build pieces on tabbed pages with
 * count bubbles. Most setup methods return early unless open is true, so OpenUI and Awake set it
 * first. UpgradeBench raises the tier, charges for it, swaps the mesh, unlocks that tier's weapon
 * blueprints and rebuilds the pages. As the ISlotHandler for weapon slots, it opens a popup on
 * click. While enabled, it refreshes on EventHandler.UpdateUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Stem;
using TMPro;

public class WorkbenchController : MonoBehaviour, ISlotHandler
{
    public WorkBenchLevel[] upgradeLevels;
    /// <summary>
    /// Index into upgradeLevels, with 0 as the starting tier. It is static, so every workbench
    /// instance shares one tier.
    /// </summary>
    public static int level = 0;

    public List<ItemSlot> itemSlots = new List<ItemSlot>();
    /// <summary>
    /// Gate for SetupBench, SetupWeapons, SetupBuildItems and UpdateUI, which skip all work while
    /// this is false.
    /// </summary>
    private bool open = false;

    public ConstructDatabase constructDatabase;
    public UI_BlueprintSlot blueprintSlotPrefab;

    public NumberBubble PageBlueprintBubble;
    public BlueprintPage[] constructPages;

    public WeaponDataBase weaponDatabase;
    public ItemSlot slotPrefab;

    public ItemPopupMenu popupMenu;
    public ItemSlot selectedItemScript;

    public BlueprintPage[] weaponPages;
    public NumberBubble PageWeaponBubble;
    public TextMeshProUGUI collectedText;

    public bool itemClickedOn = false;

    public bool useSlotNumbers;
    public bool useStackAmount;

    public AcceptedItemTypes types;

    public TextMeshProUGUI titleText;

    public Button upgradeButton;
    public GameObject canvasParentGroup, craftingSlotParent;

    public Transform meshParent;
    public GameObject[] spriteGroups;
    public GameObject[] craftingSlots;
    public ParticleSystem[] upgradeParticles;

    [SoundID]
    public ID openSound;
    [SoundID]
    public ID closeSound;
    [SoundID]
    public ID upgradeSound;

    public GameObject chest;
    public CheddarHighlight chestHighlight;
    public PlaceableMesh placeableMesh;
    public Occluder curMeshOccluder;

    public bool UseSlotNumbers
    {
        get { return useSlotNumbers; }
    }
    public bool UseStackAmount
    {
        get { return useStackAmount; }
    }
    public SlotSource Source
    {
        get { return SlotSource.Workbench; }
    }

    /// <summary>
    /// Reports All regardless of the types field.
    /// </summary>
    public AcceptedItemTypes AcceptedItems
    {
        get { return AcceptedItemTypes.All; }
    }

    public void SetupItemSlots()
    {

    }

    /// <summary>
    /// The slot argument is not used. The sound comes from the static ItemPopupMenu.selectedItem,
    /// which must be set before this runs.
    /// </summary>
    public void ElementClicked(ItemSlot slot)
    {
        popupMenu.ClearItemSlot();
        popupMenu.OpenMenu();
        popupMenu.DisplaySingleButton();
        SoundManager.Play(ItemPopupMenu.selectedItem.equipSound);
        SetPopup(true);
    }

    public void SetPopup(bool b)
    {
        popupMenu.gameObject.SetActive(b);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops the event from reaching a disabled
    /// bench.
    /// </summary>
    void OnEnable()
    {
        EventHandler.UpdateUI += UpdateUI;
    }

    void OnDisable()
    {
        open = false;
        EventHandler.UpdateUI -= UpdateUI;
    }

    /// <summary>
    /// Hides all UI and resets the canvas rotation. It then turns open on just long enough for
    /// SetupBench to spawn the current tier's mesh.
    /// </summary>
    void Awake()
    {
        craftingSlotParent.gameObject.SetActive(false);
        canvasParentGroup.SetActive(false);
        popupMenu.gameObject.SetActive(false);
        canvasParentGroup.transform.rotation = Quaternion.identity;

        open = true;
        SetupBench();
        open = false;
    }

    public void OpenUI()
    {
        open = true;
        craftingSlotParent.gameObject.SetActive(false);
        canvasParentGroup.SetActive(true);
        SoundManager.Play3D(openSound, transform.position);
        // Rebuilds costs, weapon slots and build pages each time the UI opens, since holdings and
        // unlocks may have changed.
        UpdateUI();
        SetupWeapons();
        SetupBuildItems();

        if (level == 2)
        {
            upgradeButton.gameObject.SetActive(false);

        }
    }

    public void CloseUI()
    {
        open = false;
        craftingSlotParent.gameObject.SetActive(false);
        // Ends any drag in progress before the canvas is hidden.
        EventHandler.OnEndDrag();
        canvasParentGroup.SetActive(false);
        popupMenu.gameObject.SetActive(false);
        SoundManager.Play3D(closeSound, transform.position);
    }

    public void UpgradeBench()
    {
        // At tier 2 or above nothing is charged; the method only hides the upgrade button and cost
        // slots.
        if(level >= 2)
        {
            upgradeButton.gameObject.SetActive(false);
            craftingSlotParent.gameObject.SetActive(false);
            return;
        }

        // level is raised before Purchase, so the cost charged belongs to the new tier. From tier
        // 0, this pays upgradeLevels[1].cost, which matches the cost UpdateUI showed as level + 1.
        level++;
        Player_ResourceManager.Instance.Purchase(upgradeLevels[level].cost);

        for (int i = 0; i < upgradeParticles.Length; i++)
            upgradeParticles[i].Play();

        // The old tier's mesh is destroyed here. SetupBench spawns the replacement only if open is
        // true.
        Destroy(curMeshOccluder.gameObject);
        SoundManager.Play(upgradeSound);

        SetupBench();
        SetupBuildItems();

        // Unlocks only the new tier's item profiles in weaponDatabase. SetupWeapons runs
        // afterwards so they appear in the list.
        for (int i = 0; i < upgradeLevels[level].blueprintsUnlocked.itemProfiles.Length; i++)
            weaponDatabase.weapons[upgradeLevels[level].blueprintsUnlocked.itemProfiles[i]].blueprintUnlocked = true;

        SetupWeapons();

        if(level == 2)
        {
            upgradeButton.gameObject.SetActive(false);
            craftingSlotParent.gameObject.SetActive(false);
        }
    }

    void SetupBench()
    {
        if (!open)
            return;

        // Spawns the tier mesh under meshParent and wires its Occluder into placeableMesh before
        // placeableMesh.SetUp. The chest is kept from fading, and its outline meshes and tinted
        // renderers are appended so the chest highlights together with the bench.
        curMeshOccluder = Instantiate(upgradeLevels[level].mesh, meshParent).GetComponent<Occluder>();
        placeableMesh.occluder = curMeshOccluder;
        curMeshOccluder.SetUp();
        curMeshOccluder.AddNonFadeable(chest);
        placeableMesh.SetUp();
        placeableMesh.SetupCheddarHighlight();
        placeableMesh.cheddarHighlight.meshesToOutline.AddRange(chestHighlight.meshesToOutline);
        placeableMesh.cheddarHighlight.renderersToTinge.AddRange(chestHighlight.renderersToTinge);

        titleText.text = upgradeLevels[level].levelName;
        upgradeButton.GetComponentInChildren<TextMeshProUGUI>().text = upgradeLevels[level].upgradeText;

        // Only the sprite group whose index equals level stays active.
        for (int i = 0; i < spriteGroups.Length; i++)
        {
            if (i == level)
                spriteGroups[i].SetActive(true);
            else
                spriteGroups[i].SetActive(false);
        }

        if (level == upgradeLevels.Length)
        {
            upgradeButton.gameObject.SetActive(false);
            craftingSlotParent.SetActive(false);
        }
    }

    public void SetupWeapons()
    {
        if (!open)
            return;

        // Empties each page's list and destroys its slot objects. Destroy takes effect at frame
        // end, so childCount stays stable through the loop.
        for (int i = 0; i < weaponPages.Length; i++)
        {
            weaponPages[i].itemList.Clear();

            for (int j = 0; j < weaponPages[i].pageGroup.childCount; j++)
                Destroy(weaponPages[i].pageGroup.GetChild(j).gameObject);
        }

        var profiles = weaponDatabase.GetUnlockedBlueprints();

        Transform g;
        int pageCount;
        for (int i = 0; i < profiles.Length; i++)
        {
            // Axe, Pickaxe and Misc profiles go to weapon page 1 and all others to page 0.
            // pageCount records the same page for the list.
            if (profiles[i].itemGroup == ItemGroup.Axe || profiles[i].itemGroup == ItemGroup.Pickaxe || profiles[i].itemGroup == ItemGroup.Misc)
            {
                g = weaponPages[1].pageGroup;
                pageCount = 1;
            }
            else
            {
                g = weaponPages[0].pageGroup;
                pageCount = 0;
            }

            var curSlot = Instantiate(slotPrefab, g);
            curSlot.handler = this;
            curSlot.blueprint = true;

            curSlot.DisplaySlotNumber(UseSlotNumbers);
            curSlot.DisplayStackCount(UseStackAmount);
            curSlot.SetItem(profiles[i]);
            curSlot.SetHoverCursor(CursorTypes.Click);
            // The icon starts hidden. It is shown, and marked unlocked, when the weapon is
            // unlocked or the player can currently afford its crafting cost.
            curSlot.ActivateIcon(false);
            if (DataBase_Manager.WeaponDataBase[profiles[i]].unlocked)
            {
                curSlot.SetIconUnlockState(true);
                curSlot.ActivateIcon(true);
            }
            else
            {
                curSlot.SetIconUnlockState(Player_ResourceManager.Instance.CanPurchase(profiles[i].craftingCost));
                curSlot.ActivateIcon(Player_ResourceManager.Instance.CanPurchase(profiles[i].craftingCost));
            }

            itemSlots.Add(curSlot);

            weaponPages[pageCount].itemList.Add(profiles[i]);
        }

        UpdateWeaponBubbles();
    }

    public void SetupBuildItems()
    {
        if (!open)
            return;

        for (int x = 0; x < constructPages.Length; x++)
        {
            constructPages[x].constructList.Clear();
            for (int i = 0; i < constructPages[x].pageGroup.childCount; i++)
                Destroy(constructPages[x].pageGroup.GetChild(i).gameObject);
        }

        Transform g;
        int pageCount;
        // Walks tiers 0 through the current one, so pieces from lower tiers stay listed.
        for (int i = 0; i < level + 1; i++)
        {
            for (int j = 0; j < upgradeLevels[i].blueprintsUnlocked.buildingPieces.Length; j++)
            {
                // Each piece goes to the page for its group type. Unknown types fall back to page
                // 0.
                switch (upgradeLevels[i].blueprintsUnlocked.buildingPieces[j].groupType)
                {
                    case ConstructGroupType.Building:
                        g = constructPages[0].pageGroup;
                        pageCount = 0;
                        break;
                    case ConstructGroupType.Storage:
                        g = constructPages[1].pageGroup;
                        pageCount = 1;
                        break;
                    case ConstructGroupType.Decoration:
                        g = constructPages[2].pageGroup;
                        pageCount = 2;
                        break;
                    case ConstructGroupType.Farming:
                        g = constructPages[3].pageGroup;
                        pageCount = 3;
                        break;
                    default:
                        g = constructPages[0].pageGroup;
                        pageCount = 0;
                        break;
                }

                // A slot is created only when the ConstructDataBase entry for the piece is false.
                if (!DataBase_Manager.ConstructDataBase[upgradeLevels[i].blueprintsUnlocked.buildingPieces[j]])
                {
                    var curSlot = Instantiate(blueprintSlotPrefab, g);
                    curSlot.SetupSlot(upgradeLevels[i].blueprintsUnlocked.buildingPieces[j]);
                    curSlot.popupMenu = popupMenu;
                    constructPages[pageCount].constructList.Add(upgradeLevels[i].blueprintsUnlocked.buildingPieces[j]);
                }
            }
        }

        UpdateBuildingBubbles();
    }

    /// <summary>
    /// Each page bubble shows its list count and hides at zero, and the page counts are summed into
    /// the main blueprint bubble. With pages holding 3, 0, 2 and 0 pieces, the bubbles read 3,
    /// hidden, 2, hidden, and the main bubble reads 5.
    /// </summary>
    void UpdateBuildingBubbles()
    {
        for (int i = 0; i < constructPages.Length; i++)
        {
            int count = 0;

            // The loop leaves count equal to constructList.Count.
            for (int j = 0; j < constructPages[i].constructList.Count; j++)
                count++;

            if (count > 0)
            {
                constructPages[i].bubble.bubble.SetActive(true);
                constructPages[i].bubble.curAmount = count;
                constructPages[i].bubble.text.text = count.ToString("n0");
            }
            else
            {
                constructPages[i].bubble.bubble.SetActive(false);
                constructPages[i].bubble.curAmount = 0;
            }
        }

        int currentCount = 0;
        for (int i = 0; i < constructPages.Length; i++)
            currentCount += constructPages[i].bubble.curAmount;

        if (currentCount > 0)
        {
            PageBlueprintBubble.bubble.SetActive(true);
            PageBlueprintBubble.text.text = currentCount.ToString("n0");
            PageBlueprintBubble.curAmount = currentCount;
        }
        else
        {
            PageBlueprintBubble.bubble.SetActive(false);
            PageBlueprintBubble.curAmount = 0;
        }
    }

    /// <summary>
    /// Works like UpdateBuildingBubbles over the weapon pages, feeding PageWeaponBubble.
    /// </summary>
    public void UpdateWeaponBubbles()
    {
        for (int i = 0; i < weaponPages.Length; i++)
        {
            int count = 0;

            for (int j = 0; j < weaponPages[i].itemList.Count; j++)
                count++;

            if (count > 0)
            {
                weaponPages[i].bubble.bubble.SetActive(true);
                weaponPages[i].bubble.curAmount = count;
                weaponPages[i].bubble.text.text = count.ToString("n0");
            }
            else
            {
                weaponPages[i].bubble.bubble.SetActive(false);
                weaponPages[i].bubble.curAmount = 0;
            }
        }

        int currentCount = 0;
        for (int i = 0; i < weaponPages.Length; i++)
            currentCount += weaponPages[i].bubble.curAmount;

        if(currentCount > 0)
        {
            PageWeaponBubble.bubble.SetActive(true);
            PageWeaponBubble.text.text = currentCount.ToString("n0");
            PageWeaponBubble.curAmount = currentCount;
        }
        else
        {
            PageWeaponBubble.bubble.SetActive(false);
            PageWeaponBubble.curAmount = 0;
        }
    }

    /// <summary>
    /// Removes the item from the first page that contains it. Bubbles are not refreshed here.
    /// </summary>
    public void RemoveUnlockedWeapon(ItemProfile item)
    {
        for (int i = 0; i < weaponPages.Length; i++)
        {
            if (weaponPages[i].itemList.Contains(item))
            {
                weaponPages[i].itemList.Remove(item);
                break;
            }
        }
    }

    void UpdateUI()
    {
        if (!open)
            return;

        // While a higher tier exists, fills one cost slot per entry of the next tier's cost. Child
        // 1 shows the resource icon, and child 2 shows the amount in red if the player holds less,
        // yellow otherwise. A cost resource with no matching entry keeps its previous colour.
        // craftingSlots needs at least as many entries as that cost array.
        if (level < upgradeLevels.Length - 1)
        {
            for (int i = 0; i < upgradeLevels[level + 1].cost.Length; i++)
            {
                craftingSlots[i].SetActive(true);
                craftingSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = upgradeLevels[level + 1].cost[i].resource.icon;
                craftingSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = upgradeLevels[level + 1].cost[i].amount.ToString("n0");

                for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
                {
                    if (Player_ResourceManager.Instance.resources[j].resource == upgradeLevels[level + 1].cost[i].resource)
                    {
                        if (Player_ResourceManager.Instance.resources[j].amount < upgradeLevels[level + 1].cost[i].amount)
                            craftingSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
                        else
                            craftingSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
                    }
                }
            }

            // CanPurchase drives both interactable and raycastTarget, so an unaffordable button
            // ignores clicks entirely.
            bool b = Player_ResourceManager.Instance.CanPurchase(upgradeLevels[level + 1].cost);

            upgradeButton.interactable = b;
            upgradeButton.GetComponent<Image>().raycastTarget = b;
        }
        else
            upgradeButton.gameObject.SetActive(false);

        // Counts every weapon database key and how many are unlocked, producing text such as "3/12
        // Collected".
        int count = 0, walletCount = 0;
        foreach (ItemProfile i in DataBase_Manager.WeaponDataBase.Keys)
        {
            count++;
            if (DataBase_Manager.WeaponDataBase[i].unlocked)
                walletCount++;
        }
        collectedText.text = walletCount.ToString() + "/" + count.ToString() + " Collected";

        SetupWeapons();
    }

    /// <summary>
    /// Returns the neighbour of style within its page: the next entry if any, otherwise the
    /// previous one, otherwise null. With [A, B, C], B gives C and C gives B; a lone A gives null.
    /// A style on no page also gives null.
    /// </summary>
    public StyleLibrary FindNextConstruct(StyleLibrary style)
    {
        for (int i = 0; i < constructPages.Length; i++)
        {
            if (constructPages[i].constructList.Contains(style))
            {
                var index = constructPages[i].constructList.IndexOf(style);

                if (index + 1 < constructPages[i].constructList.Count)
                    return constructPages[i].constructList[index + 1];
                else if (index - 1 > -1)
                    return constructPages[i].constructList[index - 1];
                else
                    return null;
            }
        }

        return null;
    }
}

/// <summary>
/// Per-tier data. cost is what UpgradeBench charges on reaching this tier, and mesh is spawned by
/// SetupBench as the bench model.
/// </summary>
[System.Serializable]
public class WorkBenchLevel
{
    public string levelName;
    public string upgradeText;
    public GameObject mesh;
    public Cost[] cost;
    public WorkbenchBlueprints blueprintsUnlocked;
}

/// <summary>
/// buildingPieces are read cumulatively over tiers by SetupBuildItems. itemProfiles are unlocked by
/// UpgradeBench only when this tier is reached.
/// </summary>
[System.Serializable]
public class WorkbenchBlueprints
{
    public BackpackUpgrade backpackUpgrade;
    public StyleLibrary[] buildingPieces;
    public ItemProfile[] itemProfiles;
}

[System.Serializable]
public class BackpackUpgrade
{
    public bool upgradeable;
    public int maxSlots = 250, hotbarSlots = 4;
}

/// <summary>
/// pageGroup parents the slot objects. constructList and itemList mirror what is listed and feed
/// the bubbles and FindNextConstruct.
/// </summary>
[System.Serializable]
public class BlueprintPage
{
    public Transform pageGroup;
    public NumberBubble bubble;
    public List<StyleLibrary> constructList;
    public List<ItemProfile> itemList;
}

/// <summary>
/// curAmount caches the shown count so the page totals can be summed into the main bubbles.
/// </summary>
[System.Serializable]
public class NumberBubble
{
    public GameObject bubble;
    public TextMeshProUGUI text;
    public int curAmount = 0;
}
