/*
 * Invokes clicked when the left mouse button is pressed while the pointer is over this element, as
 * tracked by the pointer enter and exit events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Radial_Deselect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent clicked;
    bool mouseOver;

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && mouseOver)
        {
            clicked.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
    }
}
