/*
 * Runs one skin button in the building edit menu: it shows the skin's name, icon and paint colour,
 * and a right-click release while hovered applies the skin to BuildingEdit's current construct and
 * deducts its cost. SetupSkinCost is the only place that sets canCraft (the player can afford it)
 * and buttonActive (the skin is already applied). Update and both pointer handlers read those
 * flags to pick hover visuals and the cursor, and to decide whether a click does anything.
 * mouseOver passes pointer state from the event handlers to the per-frame click check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Stem;
using UnityEngine.UI;

public class BuildEditButton_Skin : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Components")]
    public Animator anim;

    public TextMeshProUGUI skinName;
    public Image skinIcon;
    public Image skinColorFade;


    public Image hoverOutline;
    public Image hoverIcon;
    public GameObject[] hoverGroup;
    public Sprite hoverLockedIcon;
    public Sprite hoverEnabledIcon;

    public TextMeshProUGUI costSlot;


    public Skin thisSkin;
    public bool buttonActive;
    public bool canCraft;

    public bool mouseOver;

    public Color32 hoverColor;
    public Color32 transparentColor;

    [SoundID]
    public ID paintSound = ID.None;
    [SoundID]
    public ID buttonSelectSound = ID.None;

    void OnEnable()
    {
        // The pointer is not known to be over the button when it appears, so every hover visual
        // starts hidden.
        for (int i = 0; i < hoverGroup.Length; i++)
        {
            hoverGroup[i].SetActive(false);
        }

        // Details come before the cost; SetupSkinCost reads
        // BuildingEdit.Instance.curObjectConstruct, so that must already be set when the button is
        // enabled.
        SetupSkinDetails();
        SetupSkinCost();
    }

    void Update()
    {
        // The right mouse button release is polled every frame, and mouseOver limits it to the
        // button under the pointer.
        if (Input.GetMouseButtonUp(1))
        {
            if (mouseOver)
            {
                // Only an affordable skin that is not already applied does anything, so clicking
                // the current skin never charges twice.
                if (canCraft && !buttonActive)
                {
                    SoundManager.Play3D(paintSound, transform.position);
                    BuildingEdit.Instance.updatedObj = true;
                    BuildingEdit.Instance.curObjectConstruct.currentSkin = thisSkin;
                    BuildingEdit.Instance.UpdateSkin(thisSkin, false);
                    BuildingEdit.Instance.CloseEditMenus();
                    // The charge is taken after the skin is applied, using the resource and amount
                    // from thisSkin.cost.
                    Player_ResourceManager.Instance.RemoveResource(thisSkin.cost.resource, thisSkin.cost.amount, false, true);
                    // Running this again makes thisSkin match currentSkin, so buttonActive becomes
                    // true and the outline appears.
                    SetupSkinCost();
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SoundManager.Play(buttonSelectSound);
        mouseOver = true;

        for (int i = 0; i < hoverGroup.Length; i++)
        {
            hoverGroup[i].SetActive(true);
        }



        // The applied skin hides its status icon. An affordable skin animates and shows the grab
        // cursor. An unaffordable one gets neither, and its locked icon stays visible.
        if (buttonActive)
        {
            hoverIcon.gameObject.SetActive(false);
        }
        else if (canCraft && !buttonActive)
        {
            anim.SetBool("hover", true);
            Cursor_Manager.Instance.SetCursor(CursorTypes.Grab);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
        anim.SetBool("hover", false);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);

        for (int i = 0; i < hoverGroup.Length; i++)
        {
            hoverGroup[i].SetActive(false);
        }

        if (buttonActive)
        {
            hoverOutline.gameObject.SetActive(true);
        }

        // The locked icon comes back on exit only for a skin that cannot be afforded and is not
        // applied.
        if (!canCraft && !buttonActive)
        {
            hoverIcon.gameObject.SetActive(true);
        }
    }

    public void SetupSkinDetails()
    {
        skinName.text = thisSkin.name;
        skinIcon.sprite = thisSkin.icon;
        skinColorFade.color = UIColorLibrary.paintColors[thisSkin.color];
    }

    public void SetupSkinCost()
    {
        // Cost text is written only for a positive amount, so a free skin keeps whatever text
        // costSlot already had.
        if (thisSkin.cost.amount > 0)
        {
            costSlot.text = "<sprite index=0> " + thisSkin.cost.amount.ToString();
        }


        // Affordability is checked against the amount in resources[0]. The applied skin always
        // counts as craftable; for example, with 5 owned and a cost of 10, a skin that is not
        // applied turns red and locked.
        if (Player_ResourceManager.Instance.resources[0].amount < thisSkin.cost.amount && thisSkin != BuildingEdit.Instance.curObjectConstruct.currentSkin)
        {
            canCraft = false;
            hoverIcon.sprite = hoverLockedIcon;
            hoverIcon.gameObject.SetActive(true);

            costSlot.color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
        }
        else
        {
            canCraft = true;
            hoverIcon.sprite = hoverEnabledIcon;
            hoverIcon.gameObject.SetActive(false);
            costSlot.color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
        }

        if (thisSkin == BuildingEdit.Instance.curObjectConstruct.currentSkin)
        {
            hoverOutline.gameObject.SetActive(true);
            buttonActive = true;
        }
        else
        {
            hoverOutline.gameObject.SetActive(false);
            buttonActive = false;
        }
    }


    /// <summary>
    /// Hover state is cleared so the button does not come back on enable still animated or
    /// outlined.
    /// </summary>
    void OnDisable() {
        mouseOver = false;
        anim.SetBool("hover", false);
        hoverOutline.gameObject.SetActive(false);
    }
}
