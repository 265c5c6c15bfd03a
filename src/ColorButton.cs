using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A skin button for the cosmetic equipped in this type's slot. Hovering previews the skin and
/// shows its cost. Purchase equips the skin if it is unlocked and buys it otherwise.
/// </summary>
public class ColorButton : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
  
    public int index;

    public GameObject colorList; //Only needed for the colour button not the cosmetic button

    public AppearanceCategory category;
    public CosmeticType type;

    public Cost[] cost;

    public Animator anim;

    public CharacterCustomizer customizer;

    public GameObject lockedIcon;
    public GameObject purchaseIcon;
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        customizer.PreviewSkin(type, index);
        anim.SetBool("hover", true);
        // index refers to a skin of whichever cosmetic is currently equipped for this type. The
        // cost is shown only for locked skins.
        if (!DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics[customizer.clothing.equippedCosmetics[(int)type].Item1].skins[index].unlocked) {
            customizer.ShowCraftingCost(this.GetComponent<RectTransform>(), cost);
        }
        // The purchase icon needs a non-empty cost, enough resources and a locked skin.
        if (CanCraft() && cost.Length != 0 && !DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics[customizer.clothing.equippedCosmetics[(int)type].Item1].skins[index].unlocked) {
            purchaseIcon.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit always restores the equipped skin and hides the cost and purchase icon, locked or
        // not.
        customizer.HideCraftingCost();
        customizer.ResetSkin(type);
        anim.SetBool("hover", false);
        purchaseIcon.SetActive(false);
    }

    public void Purchase() {
        if (DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics[customizer.clothing.equippedCosmetics[(int)type].Item1].skins[index].unlocked)
        {
            customizer.SetSkin(type, index);
        }
        else
        {
           customizer.PurchaseSkin(type, index);
        }
    }

    /// <summary>
    /// Open and close a colour selection menu.
    /// Needs a second selection button where the players actual pick will show.
    /// </summary>
    public void ToggleList()
    {
        colorList.SetActive(!colorList.activeSelf);
    }

    private bool CanCraft()
    {
        // Without a resource manager, nothing counts as craftable.
        if (Player_ResourceManager.Instance == null)
        {
            return false;
        }


        //Check ingredients based on player amounts (cycle through each cost in the costlist)
        for (int i = 0; i < cost.Length; i++)
        {
            //Run through the players list of resources
            for (int ii = 0; ii < Player_ResourceManager.Instance.resources.Length; ii++)
            {
                //If they find a match for a needed resource, check the amount
                if (Player_ResourceManager.Instance.resources[ii].resource == cost[i].resource)
                {
                    //If they dont have enough of one resource, return false
                    if (Player_ResourceManager.Instance.resources[ii].amount < cost[i].amount)
                    {
                        return false;
                    }
                    // If they do have enough, Continue to next resource.
                }
            }
            // Next resorce or if they have enough of the last resource it will go to the next cost.
        }
        // A cost resource missing from the player's list never fails the check, and an empty cost
        // array passes.
        return true; //If they make it through every cost with a result of ture,
    }

    public void SetButton() {
        // Locked skins show the lock icon and are clickable only when affordable. Unlocked skins
        // are always clickable.
        if (!DataBase_Manager.CosmeticDataBase.cosmetics[type].cosmetics[customizer.clothing.equippedCosmetics[(int)type].Item1].skins[index].unlocked)
        {
            lockedIcon.SetActive(true);
            this.GetComponent<Button>().interactable = CanCraft();
        }
        else {
            lockedIcon.SetActive(false);
            this.GetComponent<Button>().interactable = true;
        }
        
        purchaseIcon.SetActive(false);
    }
}
