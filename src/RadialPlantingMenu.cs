/*
 * Radial menu used for planting on the plot under inspection. PlantButton hovers call UpdateUI to
 * show the crop and its stock, OpenMenu and CloseMenu show or hide the button groups around the
 * base class behaviour, and UpdatePlantLastUI points the quick plant-last button at the most
 * recent choice.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;

public class RadialPlantingMenu : RadialMenu_Base
{
    public Scriptable_Resource curPlant;

    //Radial Menu Components
    [HeaderAttribute("UI Components")]
    public GameObject plantButtonGroup;
    public GameObject plantAllButtonGroup;
    public GameObject[] plantAllButtons;
    public GameObject titleGroup;
    public GameObject quickButton;
    public Image titleBar;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI infoText;
    public TextMeshProUGUI amountText;
    public PlantButton plantLastButton;

    [SoundID]
    public ID plantSound = ID.None;
    [SoundID]
    public ID hoverSound = ID.None;
    [SoundID]
    public ID openSound = ID.None;

    [HeaderAttribute("Back Button")]
    public Animator anim;

    public void UpdateUI(Scriptable_Resource plant, bool canPlant)
    {
        if (titleGroup)
        {
            titleGroup.SetActive(true);
        }

        curPlant = plant;
        
        if (titleBar)
        {
            titleBar.sprite = curPlant.notificationSprite;
        }
        
        if(titleText)
        {
            titleText.text = curPlant.name;
        }

        if(amountText)
        {
            // "n0" adds group separators and no decimals, so 1234 is shown as "1,234 Available" in
            // an English culture.
            amountText.text = Player_ResourceManager.Instance.GetResourceAmount(plant).ToString("n0") + " Available";

            // Yellow when planting is possible and red otherwise.
            if(canPlant)
            {
                amountText.color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
            }
            else
            {
                amountText.color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
            }
        }
    }

    public void BackHoverOn()
    {
        anim.SetBool("hover", true);
        SoundManager.Play(hoverSound);
    }

    public void BackHoverOff()
    {
        anim.SetBool("hover", false);
    }

    public override void OpenMenu()
    {
        // The base menu opens before the sound plays and the groups are shown.
        base.OpenMenu();
        SoundManager.Play(openSound);

        if(plantButtonGroup)
        {
            plantButtonGroup.SetActive(true);
        }
        if(plantAllButtonGroup)
        {
            plantAllButtonGroup.SetActive(true);
        }
        if(quickButton)
        {
            quickButton.SetActive(true);
        }

        if(infoText)
        {
            // Reads the stage description from the plant under inspection, which must be set when
            // the menu opens.
            infoText.text = Plant.plantUnderInspection.currentStage.description;
        }
    }

    public override void CloseMenu()
    {
        if (InteractionManager.currentInteraction)
        {
            // Clearing the current interaction lets PauseMenu.OnPause toggle pause again.
            InteractionManager.currentInteraction = null;
        }

        if (titleGroup)
        {
            titleGroup.SetActive(false);
        }
        if(plantButtonGroup)
        {
            plantButtonGroup.SetActive(false);
        }
        if (plantAllButtonGroup)
        {
            plantAllButtonGroup.SetActive(false);
        }
        if(quickButton)
        {
            quickButton.SetActive(false);
        }

        // Every plant-all button is hidden, whatever its group showed.
        for(int i = 0; i < plantAllButtons.Length; ++i)
        {
            plantAllButtons[i].SetActive(false);
        }

        // The base class closes last, after the groups are hidden.
        base.CloseMenu();
    }

    public void UpdatePlantLastUI(Scriptable_Resource plant, Plant prefab, bool plantAll)
    {
        // The plant resource is assigned before UpdateButtonUI, because that method reads its
        // colour and icon.
        plantLastButton.prefab = prefab;
        plantLastButton.plant = plant;
        plantLastButton.UpdateButtonUI();
        plantLastButton.plantAll = plantAll;
    }
}
