using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One cell of the hotbar, storage, workbench or item popup. Its handler fills it and answers its
/// clicks; dragging it raises the grab, hover and end-drag events the drag and drop manager and
/// the player follow.
/// </summary>
public class ItemSlot : MonoBehaviour, IDragDropable, IDragHandler, IPointerUpHandler, IPointerClickHandler,
    IPointerEnterHandler, IPointerExitHandler
{
    public ISlotHandler handler;
    public ItemProfile item;
    /// <summary>
    /// 0-based index in the handler's slots; the number shown is set separately.
    /// </summary>
    public int slotNumber;
    /// <summary>
    /// A workbench recipe slot: it crafts instead of equipping and cannot be dragged.
    /// </summary>
    public bool blueprint;

    [Header("Components")]
    public Image icon;
    public Image boarder;
    public Image centreFillable;
    public TextMeshProUGUI slotNumberText;
    public TextMeshProUGUI stackCountText;
    public GameObject grabTextParent;
    public GameObject lockedOverlay;

    [Header("Icon")]
    public Color activeColor = Color.white;
    public Color inactiveColor = new Color(1f, 1f, 1f, 0.5f);
    /// <summary>
    /// Speed, in fill per second, at which the cooldown fill follows its per-frame refresh.
    /// </summary>
    public float fillSpeed = 4f;

    private CursorTypes hoverCursor = CursorTypes.Normal;
    private bool pointerOver;

    public ItemProfile Item => item;
    public int SlotNumber => slotNumber;

    private bool Dragging => UIDragDropManager.selection == this;

    private bool CanDrag => item != null && !blueprint && handler != null && handler.Source != SlotSource.Workbench;

    public void SetItem(ItemProfile newItem)
    {
        item = newItem;

        if (item == null)
        {
            ClearItem();
            return;
        }

        icon.sprite = item.icon;
        icon.enabled = true;
    }

    public void ClearItem()
    {
        item = null;
        icon.sprite = null;
        icon.enabled = false;
        DisplayStackCount(false);
        if (centreFillable)
            centreFillable.fillAmount = 0f;
    }

    public void SetSlotNumber(int shownNumber)
    {
        if (slotNumberText)
            slotNumberText.text = shownNumber.ToString();
    }

    public void DisplaySlotNumber(bool show)
    {
        if (slotNumberText)
            slotNumberText.gameObject.SetActive(show);
    }

    public void DisplayStackCount(bool show)
    {
        if (stackCountText)
            stackCountText.gameObject.SetActive(show);
    }

    public void SetStackCount(int count)
    {
        if (stackCountText)
            stackCountText.text = count.ToString();
    }

    /// <summary>
    /// An active icon is drawn in full colour (selected in the hotbar, affordable or owned
    /// elsewhere); an inactive one is dimmed.
    /// </summary>
    public void ActivateIcon(bool active)
    {
        icon.color = active ? activeColor : inactiveColor;
    }

    /// <summary>
    /// Hides the lock overlay when the item is unlocked or can be unlocked.
    /// </summary>
    public void SetIconUnlockState(bool unlocked)
    {
        if (lockedOverlay)
            lockedOverlay.SetActive(!unlocked);
    }

    /// <summary>
    /// Shows a cooldown or charge fill (0 to 1). Instant sets it at once, as on selection; otherwise
    /// it moves toward the value at fillSpeed, as the per-frame refresh does.
    /// </summary>
    public void SetFillAmounts(float fill, bool instant)
    {
        if (!centreFillable)
            return;

        fill = Mathf.Clamp01(fill);
        centreFillable.fillAmount = instant ? fill : Mathf.MoveTowards(centreFillable.fillAmount, fill, fillSpeed * Time.deltaTime);
    }

    public void SetHoverCursor(CursorTypes cursor)
    {
        hoverCursor = cursor;
    }

    public void ToggleGrabTextParent(bool show)
    {
        if (grabTextParent)
            grabTextParent.SetActive(show);
    }

    void OnDisable()
    {
        if (pointerOver)
        {
            pointerOver = false;
            EventHandler.OnHoverEnd(this);
        }
    }

    #region Event Interface
    /// <summary>
    /// The drag starts once the pressed pointer moves, so a plain click only selects.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left || Dragging || !CanDrag)
            return;

        EventHandler.OnUIGrab(this);

        if (Dragging)
            EventHandler.OnCursorChange(CursorTypes.GrabClick);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Dragging)
            EventHandler.OnEndDrag();
    }

    /// <summary>
    /// Makes this slot and its item the popup's selection before the handler reacts, since the
    /// handlers open the popup from it.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left || handler == null || item == null)
            return;

        ItemPopupMenu.selectedSlot = this;
        ItemPopupMenu.selectedItem = item;
        handler.ElementClicked(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOver = true;
        EventHandler.OnHoverOver(this);

        if (UIDragDropManager.selection == null)
            EventHandler.OnCursorChange(hoverCursor);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerOver = false;
        EventHandler.OnHoverEnd(this);

        if (UIDragDropManager.selection == null)
            EventHandler.OnCursorChange(CursorTypes.Normal);
    }
    #endregion
}
