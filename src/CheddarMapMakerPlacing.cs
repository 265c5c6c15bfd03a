/*
 * Handles pointer input on the map surface. A left click places a marker under the cursor through
 * the UI manager, and releasing the pointer after a drag clears the selected marker so the map
 * stops following it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CheddarMapMakerPlacing : MonoBehaviour, IPointerClickHandler, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.dragging)
        {
            CheddarMapUIManager.selectedmarker = null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        CheddarMapUIManager.Instance.PlaceNewMarker();
    }
}
