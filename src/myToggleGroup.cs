/*
 * Shows every object in curToggleGroup.toggleObjects while the pointer is over this UI element and
 * hides them on exit; it does nothing when no group is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class myToggleGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ToggleElement curToggleGroup;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (curToggleGroup != null)
        {
            for (int i = 0; i < curToggleGroup.toggleObjects.Length; i++)
            {
                // The objects stay active until the matching exit event.
                curToggleGroup.toggleObjects[i].SetActive(true);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (curToggleGroup != null)
        {
            for (int i = 0; i < curToggleGroup.toggleObjects.Length; i++)
            {
                curToggleGroup.toggleObjects[i].SetActive(false);
            }
        }
    }
}
