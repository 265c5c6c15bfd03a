/*
 * Runs one style button in the build edit radial menu. SetupStyleDetails fills in the name, icon
 * and colour. SetupStyleCost(currentStyle) fills one cost slot per cost entry, colours each by
 * affordability and sets canCraft and isCurrentStyle. Those two flags drive the hover visuals and
 * gate PurchaseStyle. PurchaseStyle applies the style through Radial_EditMenu.placeable, then
 * settles resources by pairing the previous style's costs with the new one's. OnEnable only hides
 * the hover visuals, so SetupStyleCost has to run before hover or purchase can act on current
 * flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Stem;

public class BuildEditButton_Style : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Components")]
    public Animator anim;

    public TextMeshProUGUI styleName;
    public UnityEngine.UI.Image styleIcon;
    public UnityEngine.UI.Image styleColorFade;


    public UnityEngine.UI.Image hoverOutline;
    public UnityEngine.UI.Image hoverIcon;
    public GameObject[] hoverGroup;
    public Sprite hoverLockedIcon;
    public Sprite hoverEnabledIcon;

    public GameObject[] costSlots;


    public Style thisStyle;
    public bool isCurrentStyle;
    public bool canCraft;

    public bool mouseOver;

    public Color32 redColor;
    public Color32 yellowColor;
    public Color32 hoverColor;
    public Color32 transparentColor;

    [SoundID]
    public ID upgradeSound = ID.None;
    [SoundID]
    public ID buttonSelectSound = ID.None;

    public PlaceableObject buildObject;

    void OnEnable()
    {
        // Hover visuals start hidden because the pointer may not be over the button when it is
        // enabled.
        for (int i = 0; i < hoverGroup.Length; i++)
        {
            hoverGroup[i].SetActive(false);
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

        // The current style hides its status icon. An affordable other style animates and shows
        // the grab cursor. An unaffordable one keeps its locked icon.
        if (isCurrentStyle)
        {
            hoverIcon.gameObject.SetActive(false);
        }
        else if (canCraft && !isCurrentStyle)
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

        // The return keeps the locked icon from reappearing on the current style; it gets its
        // outline back instead.
        if (isCurrentStyle)
        {
            hoverOutline.gameObject.SetActive(true);
            return;
        }

        if (!canCraft)
        {
            hoverIcon.gameObject.SetActive(true);
        }
    }

    public void SetupStyleDetails()
    {
        styleName.text = thisStyle.name;
        styleIcon.sprite = thisStyle.icon;
        styleColorFade.color = UIColorLibrary.styleColors[thisStyle.color];
    }

    /// <summary>
    /// The method starts by assuming the style is craftable, and any single shortfall below
    /// switches that off.
    /// </summary>
    public void SetupStyleCost(Style currentStyle)
    {
        canCraft = true;
        hoverIcon.sprite = hoverEnabledIcon;
        hoverIcon.gameObject.SetActive(false);

        // Every slot is hidden first, so slots left over from a style with more cost entries do
        // not stay visible.
        for (int i = 0; i < costSlots.Length; i++)
        {
            costSlots[i].SetActive(false);
        }

        // thisStyle.cost must not have more entries than costSlots. In each slot, child 1 is the
        // resource icon and child 2 is the amount text.
        for (int i = 0; i < thisStyle.cost.Length; i++)
        {
            costSlots[i].gameObject.SetActive(true);
            costSlots[i].transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = thisStyle.cost[i].resource.icon;
            costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = thisStyle.cost[i].amount.ToString();
        }
        // Each cost is matched to the player's entry for the same resource. For example, a cost of
        // 10 wood with 4 owned turns that slot red and locks the button. A cost whose resource is
        // not in the list leaves its colour unchanged and does not lock.
        for (int i = 0; i < thisStyle.cost.Length; i++)
        {
            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
            {
                if (Player_ResourceManager.Instance.resources[j].resource == thisStyle.cost[i].resource)
                {
                    // The current style never locks, even when the player cannot afford it.
                    if (Player_ResourceManager.Instance.resources[j].amount < thisStyle.cost[i].amount && thisStyle != currentStyle)
                    {
                        canCraft = false;
                        hoverIcon.sprite = hoverLockedIcon;
                        hoverIcon.gameObject.SetActive(true);

                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = redColor;
                    }
                    else
                    {
                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = yellowColor;
                    }

                }

            }
        }


        // The current style is matched by name here but by reference above, so any style that
        // shares the current style's name is marked current.
        if (thisStyle.name == currentStyle.name)
        {
            hoverOutline.gameObject.SetActive(true);
            isCurrentStyle = true;
        }
        else
        {
            hoverOutline.gameObject.SetActive(false);
            isCurrentStyle = false;
        }
    }

    /// <summary>
    /// Does nothing for a locked style or for the one already in use.
    /// </summary>
    public void PurchaseStyle()
    {
        if (!canCraft)
        {
            return;
        }
        if (isCurrentStyle)
        {
            return;
        }

        /*CONSUME COST*/
        Dictionary<Scriptable_Resource, (int, int)> prev = new Dictionary<Scriptable_Resource, (int, int)>();
        // prev maps each resource to a pair: the previous style's amount in Item1 and the new
        // style's amount in Item2. The old costs are read from buildObject.currentStyle before
        // SetStyle runs.
        foreach (var c in buildObject.currentStyle.cost)
        {
            prev.Add(c.resource, (c.amount, 0));
        }
        SoundManager.Play3D(thisStyle.placementSound, transform.position);
        // The new style is applied with its first skin, so thisStyle.skins must not be empty.
        Radial_EditMenu.placeable.SetStyle(thisStyle, thisStyle.skins[0]);


        // For example, if the old style cost 5 wood and the new one costs 8 wood and 2 stone, the
        // pairs are wood (5, 8) and stone (0, 2).
        foreach (Cost c in thisStyle.cost)
        {
            if (prev.ContainsKey(c.resource))
            {
                prev[c.resource] = (prev[c.resource].Item1, c.amount);
            }
            else
            {
                prev.Add(c.resource, (0, c.amount));
            }
        }
        foreach (var res in prev)
        {
            Player_ResourceManager.Instance.CalculateNetResult(res.Key, res.Value);
        }

        // After a purchase, any running interaction is ended, all radial menus are closed and the
        // cursor is reset.
        if(InteractionManager.currentInteraction)
            InteractionManager.currentInteraction.EndInteraction();
        RadialMenu_Base.CloseAll();
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);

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
