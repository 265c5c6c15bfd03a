/*
 * Shows a vendor's item and lets the player buy, craft or equip it. Start hides the panel and
 * fills the fixed fields from the EquipItem_Base data. TurnOnItem shows the panel and refreshes
 * the buttons and costs against Player_ResourceManager, while TurnOffItem hides it. EquipItem
 * charges the cost once, unlocks the item, gives it to the Player in equipSlot and removes the
 * vendor display.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;
using Stem;

public class Vendor_Item : MonoBehaviour
{
    public EquipItem_Base thisItem;
    /// <summary>
    /// The slot the bought item is spawned into and then selected in.
    /// </summary>
    public int equipSlot = 2;
    public ItemProfile newEquipObject;

    [SoundID]
    public ID buySFX;

    [SoundID]
    public ID clickSFX;

    public Image icon;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public HighlightPlus.HighlightEffect outline;   

    public GameObject canvasGroup;
    public GameObject costSlotsGroup;
    
    public GameObject[] equipButtons;
    public GameObject[] costSlots;
    public GameObject[] statSlots;
    public Image[] coloredBits;

    private void Start()
    {
        TurnOffItem();
        SetupUI();
    }

    public void EquipItem()
    {
        // Unlocked items are not charged again, so equipping them a second time costs nothing.
        if (!thisItem.unlocked && thisItem.craftingCost != null)
        {
            Player_ResourceManager.Instance.Purchase(thisItem.craftingCost);
        }
        thisItem.unlocked = true;
        Singleton<Player>.Instance.SpawnAndPositionItem(newEquipObject, equipSlot);
        Singleton<Player>.Instance.SelectItem(equipSlot, false);
        DestroyItem();
        // Destroy takes effect at the end of the frame, so this transform can still be read for
        // the sound position.
        SoundManager.Play3D(buySFX, base.transform.position);
    }

    public void TurnOnItem()
    {
        SoundManager.Play3D(clickSFX, base.transform.position);
        canvasGroup.SetActive(true);
        UpdateUI();
    }

    public void TurnOffItem()
    {
        canvasGroup.SetActive(false);
    }

    private void DestroyItem()
    {
        Destroy(gameObject.transform.parent.gameObject);
    }

    private void SetupUI()
    {
        icon.sprite = thisItem.icon;
        title.text = thisItem.name;
        description.text = thisItem.attributes;
        if ((bool)outline)
        {
            outline.outlineColor = UIColorLibrary.weaponSetColors[thisItem.itemSet];
        }

        // Only the set color's RGB is applied, and each bit keeps its own alpha.
        Color c = UIColorLibrary.weaponSetColors[thisItem.itemSet];

        for (int i = 0; i < coloredBits.Length; i++)
        {
            coloredBits[i].color = new Color(c.r, c.g, c.b, coloredBits[i].color.a);
        }

        // All stat slots are hidden, then the first stats.Length are filled, so statSlots needs at
        // least as many entries as the item has stats.
        for (int i = 0; i < statSlots.Length; i++)
        {
            statSlots[i].SetActive(false);
        }

        Stat[] stats = thisItem.stats;
        for (int i = 0; i < stats.Length; i++)
        {
            statSlots[i].SetActive(true);
            statSlots[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = stats[i].modifier;
            statSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = stats[i].icon;
        }
    }


    private void UpdateUI()
    {
        // In equipButtons, index 0 is buy, 1 is craft and 2 is equip. Unlocked items get an
        // interactable equip button and no costs shown, and an item matching no branch shows no
        // button.
        for (int i = 0; i < equipButtons.Length; i++)
        {
            equipButtons[i].SetActive(false);
        }
        if (thisItem.unlocked)
        {
            equipButtons[2].SetActive(true);
            equipButtons[2].GetComponent<Button>().interactable = true;
            costSlotsGroup.SetActive(false);
        }
        else if (!thisItem.unlocked && thisItem.equipType == ItemEquipType.Buy)
        {
            equipButtons[0].SetActive(true);
            equipButtons[0].GetComponent<Button>().interactable = CheckIfCanCraft();
            costSlotsGroup.SetActive(true);
        }
        else if (!thisItem.unlocked && thisItem.equipType == ItemEquipType.Craft)
        {
            equipButtons[1].SetActive(true);
            equipButtons[1].GetComponent<Button>().interactable = CheckIfCanCraft();
            costSlotsGroup.SetActive(true);
        }
        else if (thisItem.equipType == ItemEquipType.Equip)
        {
            // Equip-type items hide their costs but still gate the button on affordability, which
            // passes when craftingCost is null.
            equipButtons[2].SetActive(true);
            equipButtons[2].GetComponent<Button>().interactable = CheckIfCanCraft();
            costSlotsGroup.SetActive(false);
        }

        for (int i = 0; i < costSlots.Length; i++)
        {
            costSlots[i].SetActive(false);
        }
        // Each cost shows its icon in child 1 and its amount in child 2 with thousands separators.
        // The amount turns red when the player holds less and yellow otherwise, and a resource the
        // player does not track keeps its previous color.
        for (int i = 0; thisItem.craftingCost != null && i < thisItem.craftingCost.Length; i++)
        {
            costSlots[i].gameObject.SetActive(true);
            costSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = thisItem.craftingCost[i].resource.icon;
            costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = thisItem.craftingCost[i].amount.ToString("n0");

            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
            {
                if (Player_ResourceManager.Instance.resources[j].resource == thisItem.craftingCost[i].resource)
                {
                    if (Player_ResourceManager.Instance.resources[j].amount < thisItem.craftingCost[i].amount)
                    {
                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
                    }
                    else
                    {
                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false as soon as any tracked resource falls short. Example: a cost of 30 for a
    /// resource the player has 20 of returns false. Resources missing from the player's list never
    /// block, and a null cost always passes.
    /// </summary>
    bool CheckIfCanCraft()
    {
        if (thisItem.craftingCost == null)
        {
            return true;
        }
        for (int i = 0; i < thisItem.craftingCost.Length; i++)
        {
            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
            {
                if (Player_ResourceManager.Instance.resources[j].resource == thisItem.craftingCost[i].resource && Player_ResourceManager.Instance.resources[j].amount < thisItem.craftingCost[i].amount)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The component's enabled state follows this object's renderer visibility to any camera.
    /// </summary>
    private void OnBecameVisible()
    {
        enabled = true;
    }

    private void OnBecameInvisible()
    {
        enabled = false;
    }
}
