/*
 * Shows one resource cost in a UI list. SetupSlot activates the slot, fills in the icon, amount
 * and name, then colors the amount by comparing it with the player's stock of that resource.
 * HoverOn and HoverOff toggle the name tooltip's parent object, and disabling the slot hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CostSlot : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI amount;
    public TextMeshProUGUI hoverText;

    public Scriptable_Resource resource;

    public void SetupSlot(Scriptable_Resource r, int a)
    {
        gameObject.SetActive(true);
        icon.sprite = r.icon;
        // The n0 format adds group separators and drops decimals, so 12000 becomes 12,000 in an
        // English culture.
        amount.text = a.ToString("n0");
        hoverText.text = r.name;
        // The tooltip starts hidden on every setup, whatever state it was left in.
        hoverText.transform.parent.gameObject.gameObject.SetActive(false);
        
        // The amount turns red when the player holds less than required and yellow otherwise. If
        // the resource is not in the player's list, the amount keeps whatever color it had before.
        for(int i = 0; i < Player_ResourceManager.Instance.resources.Length; i++)
        {
            if(Player_ResourceManager.Instance.resources[i].resource == r)
            {
                if(Player_ResourceManager.Instance.resources[i].amount < a)
                {
                    amount.color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
                }
                else
                {
                    amount.color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
                }
            }
        }
    }

    /// <summary>
    /// Hiding the tooltip here stops it from reappearing when the slot is enabled again.
    /// </summary>
    private void OnDisable()
    {
        HoverOff();
    }

    public void HoverOn()
    {
        hoverText.transform.parent.gameObject.SetActive(true);
    }

    public void HoverOff()
    {
        hoverText.transform.parent.gameObject.SetActive(false);
    }


}
