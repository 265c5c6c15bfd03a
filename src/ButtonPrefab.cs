/*
 * Drives one purchasable style or skin button in the building edit UI. On enable it fills the cost
 * slots from the style or skin price, colours each amount yellow or red against the player's
 * resources, and sets buttonEnabled from that. Hovering shows the name and info elements and swaps
 * the hover and outline sprites and the cursor by state. For an affordable style, hovering also
 * previews it on the construct being edited. A left click while hovering an enabled, inactive
 * button applies the style or skin through BuildingEdit, marks the button active and recomputes
 * the cost. The construct is fetched only on pointer enter, so the click path relies on a hover
 * having happened first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonPrefab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [Header("Components")]
    public Animator anim;
    public TextMeshProUGUI title;
    public Image image;
    public Image outlineImage;
    public Image hoverImage;
    public Sprite hoverImageEnabled;
    public Sprite hoverImageLocked;
    public Sprite outlineImageLocked;
    /// <summary>
    /// Captured in OpenButtonUI from the outline's first child, so hover can put it back after the
    /// locked outline sprite was shown.
    /// </summary>
    private Sprite outlineImageEnabled;
    public GameObject[] costSlots;
    public GameObject[] infoElements;

    [Header("Variables")]
    public bool canCraft;
    /// <summary>
    /// True between pointer enter and exit; Update uses it to tie the global mouse click to this
    /// button.
    /// </summary>
    public bool mouseOver;
    public bool styleButton;
    public bool skinButton;
    /// <summary>
    /// True when affordable. Once a button is active, the cost checks no longer clear this flag,
    /// even if resources drop.
    /// </summary>
    public bool buttonEnabled;
    /// <summary>
    /// Set by the click and never cleared in this class.
    /// </summary>
    public bool buttonActive;
    public Style thisStyle;
    public Skin thisSkin;
    public Color32 redColor;
    public Color32 yellowColor;
    /// <summary>
    /// Refreshed from BuildingEdit.curObjectConstruct on each pointer enter.
    /// </summary>
    private PlaceableObject selectedConstruct;
    private BuildingEdit buildingEditScript;

    void Update() {
        // if the player left-clicks and was hovering over the button, then "activate" the button 
        if (Input.GetMouseButtonDown(0) && mouseOver == true) {
            // Clicks on active or locked buttons do nothing.
            if (buttonActive == false) {
                if (buttonEnabled == true) {
                    buttonActive = true;
                    if (styleButton == true) {
                        selectedConstruct.currentStyle = thisStyle;
                        // Passes true where the hover preview passes false. The cost is then
                        // re-run so the colours reflect the button's new active state.
                        buildingEditScript.UpdateStyle(thisStyle, true);
                        SetupStyleCost();
                    } else if (skinButton == true) {
                        selectedConstruct.currentSkin = thisSkin;
                        buildingEditScript.UpdateSkin(thisSkin, true);
                        SetupSkinCost();
                    }
                    // Hidden at once because the pointer is still over the button and no new enter
                    // event will fire to update it.
                    hoverImage.enabled = false;
                    Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
                }
            }
        }
    }

    void OnEnable() {
        // The cost setup here does not use buildingEditScript, so caching it afterwards is enough
        // for the hover and click paths.
        OpenButtonUI();
        buildingEditScript = BuildingEdit.Instance;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        selectedConstruct = buildingEditScript.curObjectConstruct;
        // Locked buttons skip the hover animation, but exit always clears the flag.
        if (buttonEnabled)
            anim.SetBool("hover", true);

        this.outlineImage.gameObject.SetActive(true);
        mouseOver = true;

        // There are three cases. Enabled and idle shows the enabled overlay and the grab cursor.
        // Locked and idle shows the locked overlay and outline. Active shows no overlay and the
        // normal outline.
        if (this.buttonEnabled == true && this.buttonActive == false) {
            hoverImage.enabled = true;
            hoverImage.sprite = hoverImageEnabled;
            outlineImage.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = outlineImageEnabled;
            Cursor_Manager.Instance.SetCursor(CursorTypes.Grab);
        }

        else if (this.buttonEnabled == false && this.buttonActive == false) {
            hoverImage.enabled = true;
            hoverImage.sprite = hoverImageLocked;
            outlineImage.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = outlineImageLocked;
            Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        }

        else if (this.buttonActive == true) {
            hoverImage.enabled = false;
            outlineImage.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = outlineImageEnabled;
            Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        }

        // show the extra information in the style menu when you hover over a specific button
        if (styleButton == true) {
            title.text = thisStyle.name;
            for(int i = 0; i < infoElements.Length; i++) {
                infoElements[i].SetActive(true);
            }
        }

        else if (skinButton == true) {
            title.text = thisSkin.name;
            for (int i = 0; i < infoElements.Length; i++) {
                infoElements[i].SetActive(true);
            }
        }

        // Hovering an affordable style already applies it to the construct as a preview, before
        // any click; only the click pays.
        if (styleButton == true && buttonEnabled == true) {
            selectedConstruct.currentStyle = thisStyle;
            buildingEditScript.UpdateStyle(thisStyle, false);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        anim.SetBool("hover", false);

        // Active buttons keep their outline visible as a selection marker.
        if(buttonActive == false)
            outlineImage.gameObject.SetActive(false);
        mouseOver = false;
        // Locked, inactive buttons keep the locked overlay after the pointer leaves, matching the
        // state OpenButtonUI sets.
        if (this.buttonEnabled == true || this.buttonActive == true) {
            hoverImage.enabled = false;
        }
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);

        if (skinButton == true || styleButton == true) {
            for (int i = 0; i < infoElements.Length; i++) {
                infoElements[i].SetActive(false);
            }
        }
    }

    void OpenButtonUI() {
        if (styleButton == true) {
            SetupStyleCost();
        } else if (skinButton == true) {
            SetupSkinCost();
        }

        // grab the hover image sprite to swap out later
        outlineImageEnabled = outlineImage.transform.GetChild(0).gameObject.GetComponent<Image>().sprite;

        // if the button isn't active, set the button's outline image to be disabled 
        if (buttonActive == false) {
            outlineImage.gameObject.SetActive(false);
        }
        else
            outlineImage.gameObject.SetActive(true);

        // set up the hover image based on if the button is enabled or not
        if (this.buttonEnabled == false) {
            hoverImage.enabled = true;
            hoverImage.sprite = hoverImageLocked;
        } else {
            hoverImage.enabled = false;
        }
        
        // turn off all the cost slots and other information that only shows during specific circumstances
        for (int i = 0; i < infoElements.Length; i++) {
            infoElements[i].SetActive(false);
        }
    }

    void SetupStyleCost() {
        // Hides every slot first; the loop below then needs at least as many slots as the style
        // has cost lines.
        for (int i = 0; i < costSlots.Length; i++) {
            costSlots[i].SetActive(false);
        }

        // Latches once any line is unaffordable so later affordable lines cannot re-enable the
        // button. For example, with costs A 5 and B 3 against holdings A 2 and B 10, A turns red
        // and disables the button. B shows yellow but leaves it disabled.
        bool shortfall = false;
        for (int i = 0; i < thisStyle.cost.Length; i++) {
            costSlots[i].gameObject.SetActive(true);
            // In each slot, child 1 holds the resource icon and child 2 the amount text.
            costSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = this.thisStyle.cost[i].resource.icon;
            costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = this.thisStyle.cost[i].amount.ToString();

            // A cost line whose resource is missing from the player's list leaves the flags and
            // the colour unchanged.
            for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++) {
                if (Player_ResourceManager.Instance.resources[j].resource == this.thisStyle.cost[i].resource) {
                    if (Player_ResourceManager.Instance.resources[j].amount < this.thisStyle.cost[i].amount) {
                        shortfall = true;
                        this.canCraft = false;
                        if (buttonActive == false) {
                            this.buttonEnabled = false;
                        }
                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = redColor;
                    } else if (Player_ResourceManager.Instance.resources[j].amount >= this.thisStyle.cost[i].amount) {
                        if (shortfall == false) {
                            this.canCraft = true;
                            this.buttonEnabled = true;
                        }
                        costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = yellowColor;
                    }
                }
            }
        }
    }

    void SetupSkinCost() {
        for (int i = 0; i < costSlots.Length; i++) {
            costSlots[i].SetActive(false);
        }

        // A skin has a single cost line, shown in slot 0 and only when its amount is positive.
        if(this.thisSkin.cost.amount > 0) {
            costSlots[0].gameObject.SetActive(true);
            costSlots[0].transform.GetChild(1).GetComponent<Image>().sprite = this.thisSkin.cost.resource.icon;
            costSlots[0].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = this.thisSkin.cost.amount.ToString();
        }

        // Compares against the player's first resource entry. A zero cost passes whenever that
        // balance is non-negative, giving an enabled button with its slot hidden.
        if (Player_ResourceManager.Instance.resources[0].amount < this.thisSkin.cost.amount) {
            this.canCraft = false;
            if (buttonActive == false) {
                this.buttonEnabled = false;
            }
            costSlots[0].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = redColor;
        } else {
            this.canCraft = true;
            // Unlike the style check, this branch sets buttonEnabled whether or not the button is
            // already active.
            this.buttonEnabled = true;
            costSlots[0].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = yellowColor;
        }
    }
}
