/*
 * Drives the popup that shows one weapon or item, or one construct blueprint, and lets the player
 * unlock it by paying resources. Most methods read the static selectedItem, selectedSlot and
 * selectedStyle, so the caller must set these before calling. SetupWeaponUI and SetupClickUI fill
 * a weapon view, SetupBuildUI fills a construct view, and CanCraft checks affordability for both.
 * UnlockWeapon and UnlockConstruct remove the costs, record the unlock, rebuild the view and
 * refresh any linked workbench.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;

public class ItemPopupMenu : RadialMenu_Base, ISlotHandler
{
    public ItemSlot slotPrefab;

    /// <summary>
    /// Static, so every popup instance and other classes such as the storage controller read the
    /// same current selection.
    /// </summary>
    public static ItemProfile selectedItem;
    public static ItemSlot selectedSlot;
    public static StyleLibrary selectedStyle;

    public WorkbenchController workbenchController;
    string selectedItemName;
    float gameHour, gameDay, gameMonth = 0;

    public Transform slotParent;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI flavourText;
    public Image buildIcon;
    public Image[] colorBanners;
    public Sprite weaponBanner;
    public Sprite buildBanner;
    public GameObject abilitySlotParent;
    public GameObject unlockedAbilitySlotParent;
    public GameObject costSlotsParent;
    public CostSlot[] costSlots;
    public GameObject[] abilitySlots;
    public GameObject[] unlockedAbilitySlots;
    public GameObject[] statSlots;

    public Button unlockButton;
    public Button craftButton;
    public Button buyButton;
    public Button takeButton;
    public Button learnButton;
    public Button blueprintButton;
    public GameObject tripleButtons;
    public GameObject displayButton;
    public GameObject dragText;

    [SoundID] public ID purchaseSound;
    [SoundID] public ID craftSound;

    public ParticleSystem unlockEffect;


    public bool useSlotNumbers;
    public bool UseSlotNumbers => useSlotNumbers;
    public bool useStackAmount;
    public bool UseStackAmount => useStackAmount;
    /// <summary>
    /// Fixed to Storage whatever the scene holds, so slots created here always report the storage
    /// source.
    /// </summary>
    public SlotSource Source => SlotSource.Storage;
    public AcceptedItemTypes types;
    /// <summary>
    /// Always All; the serialized types field is not consulted here.
    /// </summary>
    public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;

    /// <summary>
    /// Rebuilds the weapon view from selectedItem each time the menu opens, so the selection must
    /// be set first.
    /// </summary>
    public override void OpenMenu()
    {
        base.OpenMenu();
        SetupWeaponUI();
    }

    /// <summary>
    /// Does nothing if the item is already unlocked, so costs are never taken twice. The database
    /// is updated before SetupWeaponUI runs, so the rebuilt view shows the unlocked state (drag
    /// text, hidden costs) instead of the buy or craft buttons.
    /// </summary>
    public void UnlockWeapon()
    {
        ItemProfile item = selectedItem;
        selectedItemName = selectedItem.name;

        if (DataBase_Manager.WeaponDataBase[item].unlocked)
            return;

        gameHour = GameManager.Instance.timeHour;
        gameDay = GameManager.Instance.timeDay;
        gameMonth = GameManager.Instance.timeMonth;

        // Every cost entry is deducted in turn; this method does not check affordability itself
        // and relies on the button having been made interactable only when CanCraft passed.
        for (int i = 0; i < item.craftingCost.Length; i++)
        {
            Player_ResourceManager.Instance.RemoveResource(item.craftingCost[i].resource, item.craftingCost[i].amount);
        }

        InventoryUI.Instance.CreateNotification(item.name + " Unlocked");
        DataBase_Manager.UnlockWeapon(item);
        var main = unlockEffect.main;
        // Tints the particles with the same set colour the banners use, indexed by itemSet.
        main.startColor = UIColorLibrary.weaponSetColors[item.itemSet];
        unlockEffect.Play();
        // Combat items play the purchase sound, all other equip types the craft sound; the item's
        // own equip sound plays after either.
        if (item.equipType == ItemEquipType.Combat)
            SoundManager.Play(purchaseSound);
        else
            SoundManager.Play(craftSound);

        SoundManager.Play(item.equipSound);

        SetupWeaponUI();

        // The workbench is optional; when present it drops the weapon from its locked list and
        // rebuilds its bubbles and weapon list.
        if (workbenchController != null)
        {
            workbenchController.RemoveUnlockedWeapon(selectedItem);
            workbenchController.UpdateWeaponBubbles();
            workbenchController.SetupWeapons();
        }
    }

    /// <summary>
    /// Unlike UnlockWeapon there is no already-unlocked check, so every call deducts the full
    /// blueprint cost again.
    /// </summary>
    public void UnlockConstruct()
    {
        gameHour = GameManager.Instance.timeHour;
        gameDay = GameManager.Instance.timeDay;
        gameMonth = GameManager.Instance.timeMonth;

        for (int i = 0; i < selectedStyle.blueprintCost.Length; i++)
        {
            Player_ResourceManager.Instance.RemoveResource(selectedStyle.blueprintCost[i].resource, selectedStyle.blueprintCost[i].amount);
        }

        // Raises the unlock event with the style's name, while the notification uses its
        // constructName.
        EventHandler.OnUnlockConstruct(selectedStyle.name);

        InventoryUI.Instance.CreateNotification(selectedStyle.constructName + " Unlocked");
        unlockEffect.startColor = Color.yellow;
        unlockEffect.Play();
        SoundManager.Play(craftSound);

        // With a workbench, the popup moves on to the next construct if there is one and closes
        // otherwise; the workbench build list is rebuilt in both cases.
        if (workbenchController != null)
        {
            if (workbenchController.FindNextConstruct(selectedStyle) != null)
            {
                selectedStyle = workbenchController.FindNextConstruct(selectedStyle);
                SetupBuildUI(selectedStyle);
            }
            else
            {
                CloseMenu();
            }


            workbenchController.SetupBuildItems();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same during the loop
    /// and each index still points to a live child.
    /// </summary>
    public void ClearItemSlot()
    {
        for (int i = 0; i < slotParent.childCount; i++)
        {
            Destroy(slotParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// A blueprint slot leaves the buttons as they are; selectedSlot must be set or this throws.
    /// </summary>
    public void DisplayTripleButton()
    {
        if (selectedSlot.blueprint)
        {
            return;
        }

        if(displayButton != null)
            displayButton.SetActive(false);

        if (tripleButtons != null)
            tripleButtons.SetActive(true);
    }

    public void DisplaySingleButton()
    {
        if (selectedSlot.blueprint)
        {
            return;
        }

        if (displayButton != null)
            displayButton.SetActive(true);

        if (tripleButtons != null)
            tripleButtons.SetActive(false);
    }

    /// <summary>
    /// Shows the given item rather than selectedItem, replacing whatever slot was shown before.
    /// </summary>
    public void SetupHoverUI(ItemProfile i)
    {
        ClearItemSlot();

        ItemSlot itemSlot = Instantiate(slotPrefab, slotParent);

        SetupClickUI(i, itemSlot);
    }

    /// <summary>
    /// The new slot is created before the null check, so with no selection an empty slot stays in
    /// the popup.
    /// </summary>
    public void SetupWeaponUI()
    {
        ClearItemSlot();

        ItemProfile item = selectedItem;

        ItemSlot itemSlot = Instantiate(slotPrefab, slotParent);

        if (Source == SlotSource.Hotbar || item == null)
        {
            return;
        }

        SetupClickUI(item, itemSlot);


    }

    /// <summary>
    /// Resets every section to hidden, then shows only the parts this item needs. Stat, ability and
    /// cost slot arrays must be at least as long as the item's stats, special attacks and costs,
    /// since entries are indexed directly.
    /// </summary>
    public void SetupClickUI(ItemProfile item, ItemSlot g)
    {
        if (item == null)
            return;

        g.handler = this;
        g.DisplaySlotNumber(UseSlotNumbers);
        g.DisplayStackCount(UseStackAmount);
        g.SetItem(item);
        g.ToggleGrabTextParent(true);

        for (int i = 0; i < colorBanners.Length; i++)
        {
            colorBanners[i].sprite = weaponBanner;
        }

        title.text = item.name;

        string bodyText = item.description;
        // The crit placeholder is replaced only when the damage placeholder is also present.
        if (bodyText.Contains("[damage]"))
        {
            bodyText = bodyText.Replace("[damage]", (item.Item as Weapon).ConstructDamageOutput());
            bodyText = bodyText.Replace("[critdamage]", (item.Item as Weapon).ConstructCritDamageOutput());
        }

        description.text = bodyText;

        if (unlockedAbilitySlotParent != null)
            unlockedAbilitySlotParent.SetActive(false);

        if (abilitySlotParent != null)
            abilitySlotParent.SetActive(false);

        if (flavourText != null)
            flavourText.text = item.flavour;

        if (tripleButtons != null)
            tripleButtons.SetActive(false);
        if (displayButton != null)
            displayButton.SetActive(false);

        if (learnButton != null)
            learnButton.gameObject.SetActive(false);
        if (buyButton != null)
            buyButton.gameObject.SetActive(false);
        if (craftButton != null)
            craftButton.gameObject.SetActive(false);

        if (buildIcon != null)
            buildIcon.gameObject.SetActive(false);
        if (unlockButton != null)
            unlockButton.gameObject.SetActive(false);
        if (takeButton != null)
            takeButton.gameObject.SetActive(false);

        if (costSlotsParent != null)
        {
            for (int i = 0; i < costSlots.Length; i++)
            {
                costSlots[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < abilitySlots.Length; i++)
            {
                abilitySlots[i].SetActive(false);
            }
        }
        for (int i = 0; i < unlockedAbilitySlots.Length; i++)
        {
            unlockedAbilitySlots[i].SetActive(false);
        }

        // All stat slots are hidden first, then the first stats.Length are filled in order, so a
        // 3-stat item shows slots 0 to 2 and leaves the rest hidden.
        if(statSlots.Length != 0)
        {
            for (int i = 0; i < statSlots.Length; i++)
            {
                statSlots[i].SetActive(false);
            }

            for (int i = 0; i < item.stats.Length; i++)
            {
                statSlots[i].SetActive(true);

                // Each stat slot expects child 0 as the modifier text, child 1 as the icon, child
                // 2 as an image and child 3 as the type label.
                statSlots[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = item.stats[i].modifier;
                statSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = item.stats[i].icon;

                // For None the type label and its image are hidden; any other type shows its enum
                // name.
                if (item.stats[i].type == DamageRatioType.None)
                {
                    statSlots[i].transform.GetChild(3).GetComponent<TextMeshProUGUI>().enabled = false;
                    statSlots[i].transform.GetChild(2).GetComponent<Image>().enabled = false;
                }
                else
                {
                    statSlots[i].transform.GetChild(3).GetComponent<TextMeshProUGUI>().enabled = true;
                    statSlots[i].transform.GetChild(2).GetComponent<Image>().enabled = true;
                    statSlots[i].transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = item.stats[i].type.ToString();
                }

            }
        }

        Color col = UIColorLibrary.weaponSetColors[item.itemSet];
        Color col2 = UIColorLibrary.abilityAtiveColors[item.itemSet];

        // Only RGB comes from the set colour; each banner keeps its own alpha.
        for (int i = 0; i < colorBanners.Length; i++)
        {
            colorBanners[i].color = new Color(col.r, col.g, col.b, colorBanners[i].color.a);
        }

        // Food and Shield items get no ability section.
        if (item.itemGroup != ItemGroup.Food && item.itemGroup != ItemGroup.Shield)
        {
            GameObject[] abilitySlotsParent = new GameObject[0];

            // Unlocked items use the unlocked ability slots and locked ones the preview slots, so
            // the two layouts are never shown together.
            if (DataBase_Manager.WeaponDataBase[item].unlocked || Source == SlotSource.Hotbar)
            {
                abilitySlotsParent = unlockedAbilitySlots;

                if (unlockedAbilitySlotParent != null)
                    unlockedAbilitySlotParent.SetActive(true);
            }
            else
            {
                abilitySlotsParent = abilitySlots;

                if (abilitySlotParent != null)
                    abilitySlotParent.SetActive(true);
            }

            for (int i = 0; i < item.Item.GetComponent<Weapon>().specialAttacks.Length; i++)
            {
                abilitySlotsParent[i].SetActive(true);

                abilitySlotsParent[i].transform.GetChild(0).GetComponent<Image>().color = col;
                abilitySlotsParent[i].transform.GetChild(1).GetComponent<Image>().color = col2;
                abilitySlotsParent[i].transform.GetChild(1).GetComponent<Image>().sprite = item.Item.GetComponent<Weapon>().specialAttacks[i].attkAnim.attackIcon;
            }

            // A weapon with no special attacks has its unlocked ability section hidden again.
            if (item.Item.GetComponent<Weapon>().specialAttacks.Length == 0 && unlockedAbilitySlotParent != null)
                unlockedAbilitySlotParent.SetActive(false);
        }

        // Chooses the action: unlocked items show only the drag hint; locked ones show craft for
        // blueprint slots, buy for Combat or Scroll, craft for Craft, or take for Disover, which
        // returns before any cost is shown.
        if (item.itemGroup != ItemGroup.Food)
        {
            if (DataBase_Manager.WeaponDataBase[item].unlocked)
            {
                if (dragText != null)
                    dragText.SetActive(true);

                if (costSlotsParent != null)
                    costSlotsParent.SetActive(false);

                if (craftButton != null)
                    craftButton.gameObject.SetActive(false);

                if (buyButton != null)
                    buyButton.gameObject.SetActive(false);
            }

            else
            {
                if (dragText != null)
                    dragText.SetActive(false);

                if (selectedSlot && selectedSlot.blueprint)
                {
                    if (craftButton != null)
                        craftButton.gameObject.SetActive(true);
                }
                else if (item.equipType == ItemEquipType.Combat || item.equipType == ItemEquipType.Scroll)
                {
                    if (buyButton != null)
                        buyButton.gameObject.SetActive(true);
                }
                else if (item.equipType == ItemEquipType.Craft)
                {
                    if (craftButton != null)
                        craftButton.gameObject.SetActive(true);
                }
                else if (item.equipType == ItemEquipType.Disover)
                {
                    costSlotsParent.SetActive(false);
                    if (takeButton != null)
                        takeButton.gameObject.SetActive(true);
                    
                    return;
                }



                if (costSlotsParent != null)
                {
                    // With no cost entries the cost area is hidden and the buttons are made
                    // interactable.
                    if (item.craftingCost.Length < 1)
                    {
                        costSlotsParent.SetActive(false);
                        if (craftButton != null)
                            craftButton.interactable = true;
                        if (buyButton != null)
                            buyButton.interactable = true;
                        return;
                    }

                    // Example: two cost entries fill costSlots 0 and 1; both buttons are enabled
                    // only if CanCraft finds enough of every resource.
                    for (int i = 0; i < item.craftingCost.Length; i++)
                    {
                        costSlots[i].SetupSlot(item.craftingCost[i].resource, item.craftingCost[i].amount);
                    }

                    costSlotsParent.SetActive(true);

                    if (craftButton != null)
                        craftButton.interactable = CanCraft();

                    if (buyButton != null)
                        buyButton.interactable = CanCraft();
                }
            }
        }
    }

    /// <summary>
    /// Shows a construct using only its first style entry for description and icon. The learn
    /// button appears only while the construct database marks the style as not learned, and its
    /// interactable state comes from CanCraft with the blueprint costs.
    /// </summary>
    public void SetupBuildUI(StyleLibrary style)
    {
        ClearItemSlot();

        if (unlockedAbilitySlotParent != null)
            unlockedAbilitySlotParent.SetActive(false);
        if (abilitySlotParent != null)
            abilitySlotParent.SetActive(false);

        if (tripleButtons != null)
            tripleButtons.SetActive(false);
        if (displayButton != null)
                displayButton.SetActive(false);

        if (buyButton != null)
            buyButton.gameObject.SetActive(false);
        if (craftButton != null)
            craftButton.gameObject.SetActive(false);

        if (learnButton != null)
            learnButton.gameObject.SetActive(false);

        for (int i = 0; i < unlockedAbilitySlots.Length; i++)
        {
            unlockedAbilitySlots[i].SetActive(false);
        }

        for (int i = 0; i < statSlots.Length; i++)
        {
            statSlots[i].SetActive(false);
        }

        title.text = style.constructName;

        description.text = style.styles[0].description;
        buildIcon.sprite = style.styles[0].icon;

        for (int i = 0; i < colorBanners.Length; i++)
        {
            colorBanners[i].sprite = buildBanner;
            colorBanners[i].color = new Color(255, 255, 255, 255);
        }


        buildIcon.gameObject.SetActive(true);

        if (DataBase_Manager.ConstructDataBase[style] == false)
        {
            if (learnButton != null)
                learnButton.gameObject.SetActive(true);

            if (learnButton != null)
                learnButton.interactable = CanCraft(true);

            costSlotsParent.SetActive(true);
        }
        else
        {
            if (learnButton != null)
                learnButton.gameObject.SetActive(false);

            if (learnButton != null)
                learnButton.interactable = false;

            costSlotsParent.SetActive(false);
        }

        // Hides every cost slot, then fills one per blueprint cost in order; the array must be at
        // least that long.
        if (costSlotsParent != null)
        {
            for (int i = 0; i < costSlots.Length; i++)
            {
                costSlots[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < style.blueprintCost.Length; i++)
            {
                costSlots[i].SetupSlot(style.blueprintCost[i].resource, style.blueprintCost[i].amount);
            }
        }

        // Activating the object here opens the popup as part of the setup.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks selectedItem's crafting costs, or selectedStyle's blueprint costs when isBuildingPart
    /// is true. For each cost it scans the player's resource list and fails as soon as a matching
    /// entry holds less than required, e.g. 5 wood needed with 3 held gives false. A cost whose
    /// resource is not in the list does not fail, and an empty cost list gives true.
    /// </summary>
    bool CanCraft(bool isBuildingPart = false)
    {
        Cost[] costs;
        if (!isBuildingPart)
            costs = selectedItem.craftingCost;
        else
            costs = selectedStyle.blueprintCost;

        for (int i = 0; i < costs.Length; i++)
        {
            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
            {
                if (Player_ResourceManager.Instance.resources[j].resource == costs[i].resource)
                {
                    if (Player_ResourceManager.Instance.resources[j].amount < costs[i].amount)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }



    public void SetupItemSlots()
    {

    }



    public void ElementClicked(ItemSlot slot)
    {
        
    }
}
