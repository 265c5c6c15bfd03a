/*
 * Shows one blueprint as a clickable slot, tinted with lockedColor when the player lacks resources
 * for its blueprint cost. SetupSlot assigns the style library and its first icon, while OnEnable
 * and the UpdateUI event refresh the tint. A pointer press stores the style in ItemPopupMenu's
 * static selection, then sets up and opens the popup menu with it. Hovering only toggles a
 * highlight image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class UI_BlueprintSlot : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{

    public StyleLibrary item;
    public ItemPopupMenu popupMenu;

    Player_ResourceManager resourceManager;
        
    public Image mainImage;
    public Image hoverImage;

    public Color regularColor;
    public Color lockedColor;

    [SoundID]
    public ID clickSound;

    void OnEnable()
    {
        // Subscribes on every enable and catches up on changes missed while disabled; OnDisable
        // removes the handler again.
        EventHandler.UpdateUI += UpdateCraftingCost;
        UpdateCraftingCost();
    }

    void OnDisable()
    {
        EventHandler.UpdateUI -= UpdateCraftingCost;
        hoverImage.gameObject.SetActive(false);
    }

    public void Start()
    {
        resourceManager = Player_ResourceManager.Instance;

        hoverImage.gameObject.SetActive(false);
    }

    public void SetupSlot(StyleLibrary style)
    {
        // Takes the icon of the first style, so the library must hold at least one style.
        item = style;
        mainImage.sprite = style.styles[0].icon;

        UpdateCraftingCost();
    }

    public void ClickSlot()
    {
        SoundManager.Play(clickSound);
        // The static selection is set before SetupBuildUI runs and before the menu is activated.
        ItemPopupMenu.selectedStyle = item;
        popupMenu.SetupBuildUI(item);
        popupMenu.gameObject.SetActive(true);
        
    }

    public void UpdateCraftingCost()
    {
        // Does nothing until SetupSlot has supplied a style, which covers the call from OnEnable
        // before setup.
        if (item && mainImage)
        {
            // Starts from regularColor and turns locked if any cost line exceeds the matching held
            // amount; a cost resource with no entry in the resources array does not lock the slot.
            // For example, a cost of 5 wood with 3 held gives lockedColor.
            mainImage.color = regularColor;

            for (int i = 0; i < item.blueprintCost.Length; i++)
            {
                for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
                {
                    if(Player_ResourceManager.Instance.resources[j].resource == item.blueprintCost[i].resource)
                    {
                        if(Player_ResourceManager.Instance.resources[j].amount < item.blueprintCost[i].amount)
                        {
                            mainImage.color = lockedColor;
                        }
                    }

                    
                }

            }

            
        }
        
    }


    #region Event Interface
    public void OnPointerDown(PointerEventData eventData)
    {
        ClickSlot();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hoverImage.gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hoverImage.gameObject.SetActive(false);
    }

    #endregion
}
