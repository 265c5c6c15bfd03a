/*
 * Moves a hover icon with the cursor while an item slot is dragged, and reports the drop. A grab
 * stores the source slot in the static selection and destination fields, then activates and
 * positions this object. Update follows the cursor each frame until Drop or CancelDrag clears both
 * fields and deactivates it. Hover events move destination between slots, and a switch into a
 * blocked player state raises a cancel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class UIDragDropManager : MonoBehaviour
{
    [Header("HoverItem")]
    public Image image;
    public Color itemColor;
    private Vector2 screenPos => new Vector2(image.transform.position.x, image.transform.position.y);

    RectTransform rectT;


    [Header("DragUI Info")]
    public Image additionalDragUI;
    public Sprite unqeuipIcon;
    public static ItemSlot selection;
    public static ItemSlot destination;
    public List<States> inValidStates = new List<States>() { States.Hit, States.Dead, States.Attack, States.Blocking, States.Parry, States.Watering };

    #region RuntimeInfo
    public bool usingGamepad;
    public bool mouseOnScreen;
    public Vector2 movePos;
    public Vector3 mousePos;
    #endregion

    #region MonoSetup 
    /// <summary>
    /// Subscribes before deactivating itself and unsubscribes only in OnDestroy, so grab events
    /// still arrive while the object is hidden and Update runs only during a drag.
    /// </summary>
    private void Awake()
    {
        rectT = GetComponent<RectTransform>();
        Subscribe();
        gameObject.SetActive(false);
    }
    private void OnDestroy() => Unsubscribe();

    private void Subscribe()
    {
        EventHandler.UIGrab += Grab;
        EventHandler.UIEndDrag += Drop;
        EventHandler.HoverOver += OnHoverOver;
        EventHandler.HoverEnd += OnHoverEnd;
        EventHandler.CancelDrag += CancelDrag;
        EventHandler.StateChange += InterruptDragDrop;
    }
    private void Unsubscribe()
    {
        EventHandler.UIGrab -= Grab;
        EventHandler.UIEndDrag -= Drop;
        EventHandler.HoverOver -= OnHoverOver;
        EventHandler.HoverEnd -= OnHoverEnd;
        EventHandler.CancelDrag -= CancelDrag;
        EventHandler.StateChange -= InterruptDragDrop;
    }
    #endregion

    public void Update() => Drag();

    public void Grab(ItemSlot target)
    {
        // A grab in a blocked state is ignored; the same list cancels a running drag in
        // InterruptDragDrop.
        if (inValidStates.Contains(PlayerInfo.playerState))
            return;

        selection = target;
        // Destination starts at the source slot, so releasing without hovering another slot drops
        // back onto it.
        destination = target;

        image.sprite = target.Item.icon;
        gameObject.SetActive(true);

        if (target.item.itemGroup == ItemGroup.Food)
            image.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        // Positions the icon in the same frame as the grab, before the first Update.
        Drag();
    }
    private void Drag()
    {
        usingGamepad = Singleton<Player>.Instance.playerInput.currentControlScheme == "Gamepad";
        // Returns whether the cursor's screen point hit the canvas plane; movePos receives the
        // point in the canvas rectangle's local space, which TransformPoint then turns into this
        // object's world position.
        mouseOnScreen = RectTransformUtility.ScreenPointToLocalPointInRectangle
        (
            MainCanvas.rectTransform,
            Cursor_Manager.position,
            MainCanvas.UICamera,
            out movePos
        );

        mousePos = MainCanvas.canvas.transform.TransformPoint(movePos);
        transform.position = mousePos;

        EventHandler.OnUIDrag(selection, Cursor_Manager.position);

        ShowDragIconInfo();
    }

    private void ShowDragIconInfo()
    {
        bool condition = Cursor_Manager.overUI == false;

        additionalDragUI.gameObject.SetActive(condition);
    }


    private void OnHoverOver(ItemSlot slot)
    {
        // Hover changes the destination only while something is being dragged.
        if (selection == null)
            return;

        destination = slot;
    }
    private void OnHoverEnd(ItemSlot slot)
    {
        // Clears destination whichever slot ended, so leaving a slot and releasing over empty
        // space drops with a null destination.
        destination = null;
    }

    private void Drop()
    {
        // Uses Unity's object bool check, so a null or destroyed slot means no drag is running.
        if (!selection)
            return;

        if (destination)
        {
            Stem.SoundManager.Play(selection.item.equipSound);
            EventHandler.OnDrop(selection, destination);
        }
        else
            EventHandler.OnDrop(selection, null);

        selection = null;
        destination = null;

        Cursor_Manager.Instance.EndDrag();
        gameObject.SetActive(false);
    }
    private void CancelDrag()
    {
        if (!selection)
            return;

        selection = null;
        destination = null;

        Cursor_Manager.Instance.EndDrag();
        gameObject.SetActive(false);
    }
    #region DebuggerInfo

    private void WriteToDebugger()
    {
        string infoDump = "--- UI Manager --- " + "\n";
        infoDump += $"Using Gamepad = {usingGamepad}, mouseOnScreen = {mouseOnScreen}" + "\n";

        string curPos = Cursor_Manager.Instance.currentMouse.position.ReadValue().ToString("F0");
        string virPos = Cursor_Manager.Instance.virtualMouse.position.ReadValue().ToString("F0");
        string realPos = Cursor_Manager.Instance.realMouse.position.ReadValue().ToString("F0");

        infoDump += $"CM.Position: {curPos} \n";
        infoDump += $"VM.Position: {virPos} \n";
        infoDump += $"RM.Position: {realPos} \n";

        // F0 rounds each component to whole numbers, so (512.6, 300.2) prints as (513, 300).
        infoDump += $"Position: {Cursor_Manager.position.ToString("F0")} \n";
        infoDump += $"MousePos: {mousePos.ToString("F0")} \n";
        infoDump += $"MovePos: {movePos.ToString("F0")} \n";

        CustomDebugger.WriteToDebugger(infoDump);
    }

    #endregion

    private void InterruptDragDrop(States from, States to)
    {
        // Raises the cancel event instead of calling CancelDrag directly; this component receives
        // it through its own CancelDrag subscription.
        if (inValidStates.Contains(to))
            EventHandler.OnCancelDrag();
    }
}
