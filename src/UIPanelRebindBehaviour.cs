/*
 * Refreshes the binding display of each listed rebind action behaviour, in array order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelRebindBehaviour : MonoBehaviour
{
    public UIRebindActionBehaviour[] uiRebindActionBehaviours;

    public void UpdateRebindActions()
    {
        for (int i = 0; i < uiRebindActionBehaviours.Length; i++)
        {
            uiRebindActionBehaviours[i].UpdateBehaviour();
        }
    }
}
