/*
 * Builds a collection panel for one item set: one icon per item, tinted by its unlocked flag in
 * the weapon database, plus a collected count. When every item is unlocked, the set bonus slot
 * becomes clickable. Clicking it opens the popup menu with either a craft button or drag text. The
 * panel is rebuilt each time it is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so that a modifier, icon and ratio type can be edited as one entry in the
/// Inspector.
/// </summary>
[System.Serializable]
public class Stat
{
    public string modifier;
    public Sprite icon;
    public DamageRatioType type;
}

public class UI_WeaponSet : MonoBehaviour, ISlotHandler
{
    public ItemSet itemSet;
    public ItemPopupMenu popupMenu;
    public ItemProfile setBonusItem;
    public ItemSlot setBonusSlot;
    public ItemProfile[] items;
    public int unlockedItems;
    public TextMeshProUGUI collectedText;

    public ItemSlot bonusSlot;
    public Transform iconParentGroup;

    public GameObject weaponIconPrefab;

    public bool useSlotNumbers;
    public bool useStackAmount;
    public AcceptedItemTypes types;


    private void OnEnable()
    {
        SetupUI();
    }

    private void SetupUI()
    {
        unlockedItems = 0;

        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop and every old icon is removed.
        for (int j = 0; j < iconParentGroup.childCount; j++)
        {
            Destroy(iconParentGroup.GetChild(j).gameObject);
        }

        for (int i = 0; i < items.Length; i++)
        {
            GameObject obj = Instantiate(weaponIconPrefab, iconParentGroup);

            // Activates iconParentGroup itself, the new icon's parent.
            obj.transform.parent.gameObject.SetActive(true);
            // The prefab's second child holds the icon Image.
            obj.transform.GetChild(1).GetComponent<Image>().sprite = items[i].icon;

            if (DataBase_Manager.WeaponDataBase[items[i]].unlocked)
            {
                obj.transform.GetChild(1).GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                unlockedItems++;
            }
            else
                obj.transform.GetChild(1).GetComponent<Image>().color = new Color32(0, 0, 0, 116);

        }

        // For example, 3 of 5 unlocked reads "3/5 Collected".
        collectedText.text = unlockedItems.ToString() + "/" + items.Length.ToString() + " Collected";

        if (setBonusItem)
        {
            setBonusSlot.handler = this;

            setBonusSlot.DisplaySlotNumber(false);
            setBonusSlot.DisplayStackCount(false);
            setBonusSlot.SetItem(setBonusItem);
            setBonusSlot.SetHoverCursor(CursorTypes.Click);

            // With an empty items array, 0 equals 0 and the bonus counts as unlocked.
            if (unlockedItems == items.Length)
            {
                setBonusSlot.ActivateIcon(true);
                setBonusSlot.SetIconUnlockState(true);
                setBonusSlot.GetComponent<Image>().raycastTarget = true;
            }
            else
            {
                setBonusSlot.ActivateIcon(false);
                setBonusSlot.SetIconUnlockState(false);
                // Turning off raycastTarget stops pointer events from reaching the locked slot.
                setBonusSlot.GetComponent<Image>().raycastTarget = false;
                setBonusSlot.icon.color = new Color32(0, 0, 0, 116);
            }
        }
    }

    public void SetupItemSlots() { }

    public bool UseSlotNumbers => useSlotNumbers;
    public bool UseStackAmount => useStackAmount;
    public SlotSource Source => SlotSource.Storage;
    public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;



    public void ElementClicked(ItemSlot slot)
    {
        popupMenu.ClearItemSlot();
        popupMenu.OpenMenu();
        popupMenu.DisplaySingleButton();

        Stem.SoundManager.Play(ItemPopupMenu.selectedItem.equipSound);
        SetPopup(true);

        // Each optional popup part is checked before use, since any of them may be unassigned.
        if (popupMenu.displayButton)
            popupMenu.displayButton.SetActive(false);
        if (popupMenu.buyButton)
            popupMenu.buyButton.gameObject.SetActive(false);
        if (popupMenu.unlockButton)
            popupMenu.unlockButton.gameObject.SetActive(false);
        if (popupMenu.tripleButtons)
            popupMenu.tripleButtons.SetActive(false);

        // A craft button is offered only while the set bonus item is still locked in the database;
        // otherwise the drag text shows.
        if (!DataBase_Manager.WeaponDataBase[setBonusItem].unlocked)
        {
            popupMenu.craftButton.gameObject.SetActive(true);
        }
        else
            popupMenu.dragText.gameObject.SetActive(true);
    }

    public void SetPopup(bool b)
    {
        popupMenu.gameObject.SetActive(b);
    }
}
