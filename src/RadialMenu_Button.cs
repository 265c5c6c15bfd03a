/*
 * One slice of a radial build-edit menu. RadialMenu_Controller calls ButtonSelect and
 * ButtonDeselect as the mouse moves between slices. Selecting highlights the image and sets the
 * grab cursor. A skin slice then fills its child buttons from the skins of BuildingEdit's current
 * object's style, and a style slice fills them from the current library's styles. Deselecting
 * restores the colour and cursor and hides the children unless destroyButton is set. OnEnable
 * hides the children so the menu opens with none shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RadialMenu_Button : MonoBehaviour
{
    public Transform anchor;
    public Color deselectColor;
    public Color selectColor;
    public Image spriteImage;
    /// <summary>
    /// Cached in Start from BuildingEdit.Instance and used only by DestroyBuildObject.
    /// </summary>
    private BuildingEdit buildScript;
    private bool selected;
    public bool destroyButton;
    public bool skinButton;
    public bool styleButton;
    public BuildEditButton_Skin[] skinButtons;
    public BuildEditButton_Style[] styleButtons;
    void Start()
    {
        buildScript = BuildingEdit.Instance;
    }
    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// When both flags are set, skinButton wins and the style buttons are left alone.
    /// </summary>
    void OnEnable()
    {
        if (skinButton)
        {
            for (int i = 0; i < skinButtons.Length; i++)
                skinButtons[i].gameObject.SetActive(false);
        }
        else if (styleButton)
        {
            for (int i = 0; i < styleButtons.Length; i++)
                styleButtons[i].gameObject.SetActive(false);
        }
    }
    public void ButtonSelect()
    {
        selected = true;
        spriteImage.color = selectColor;
        Cursor_Manager.Instance.SetCursor(CursorTypes.Grab);
        // Only the selected slice takes pointer raycasts; ButtonDeselect turns this off again.
        spriteImage.raycastTarget = true;

        if (skinButton)
        {
            for (int i = 0; i < skinButtons.Length; i++)
            {
                skinButtons[i].gameObject.SetActive(false);
            }
            SetupSkinButtons();
        }
        else if (styleButton)
        { 
            for (int i = 0; i < styleButtons.Length; i++)
            {
                styleButtons[i].gameObject.SetActive(false);
            }
            SetupStyleButtons();
        }
    }
    public void ButtonDeselect()
    {
        selected = false;
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        spriteImage.color = deselectColor;
        spriteImage.raycastTarget = false;
        // A slice with destroyButton set keeps its child buttons showing when deselected.
        if (skinButton && !destroyButton)
        {
            for (int i = 0; i < skinButtons.Length; i++)
            {
                skinButtons[i].gameObject.SetActive(false);
            }
        }
        else if (styleButton && !destroyButton)
        {
            for (int i = 0; i < styleButtons.Length; i++)
            {
                styleButtons[i].gameObject.SetActive(false);
            }
        }
    }
    public void ButtonClick()
    {
    }

    public void SetupSkinButtons()
    {
        // Nothing changes when the style has no skins; otherwise, for example, 3 skins with 5
        // buttons shows buttons 0 to 2. skinButtons needs at least as many entries as there are
        // skins.
        if (BuildingEdit.Instance.curObjectConstruct.currentStyle.skins.Length > 0)
        {
            for (int i = 0; i < skinButtons.Length; i++)
            {
                skinButtons[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < BuildingEdit.Instance.curObjectConstruct.currentStyle.skins.Length; i++)
            {
                skinButtons[i].gameObject.SetActive(true);
                skinButtons[i].thisSkin = BuildingEdit.Instance.curObjectConstruct.currentStyle.skins[i];
                // Hover groups are hidden so newly shown buttons start unhovered.
                for (int j = 0; j < skinButtons[i].hoverGroup.Length; j++)
                {
                    skinButtons[i].hoverGroup[j].SetActive(false);
                }
                skinButtons[i].SetupSkinDetails();
                skinButtons[i].SetupSkinCost();
            }
        }
    }

    /// <summary>
    /// Unlike the skin setup, there is no empty check; with zero styles, every button stays hidden.
    /// </summary>
    public void SetupStyleButtons()
    {
        for (int i = 0; i < styleButtons.Length; i++)
        {
            styleButtons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < BuildingEdit.Instance.curObjectLibrary.styles.Length; i++)
        {
            styleButtons[i].gameObject.SetActive(true);
            styleButtons[i].thisStyle = BuildingEdit.Instance.curObjectLibrary.styles[i];
            for (int j = 0; j < styleButtons[i].hoverGroup.Length; j++)
            {
                styleButtons[i].hoverGroup[j].SetActive(false);
            }
            styleButtons[i].SetupStyleDetails();
        }
    }

    private void DestroyBuildObject()
    {
        // Menus are closed before the object is deleted.
        buildScript.CloseEditMenus();
        buildScript.curObjectConstruct.Delete();
    }
}
