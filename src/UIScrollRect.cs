/*
 * Overrides the ScrollRect drag handlers with empty bodies, so dragging never scrolls; wheel
 * scrolling stays with the base class.
 */
using UnityEngine.EventSystems; 
using UnityEngine.UI;

public class UIScrollRect : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
    }

    public override void OnDrag(PointerEventData eventData)
    {
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
    }

}
