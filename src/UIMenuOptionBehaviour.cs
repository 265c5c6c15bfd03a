/*
 * Forwards its configured panel ID to UIManager when this menu option is selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMenuOptionBehaviour : MonoBehaviour
{
    public int contextPanelID;

    public void ButtonOptionSelected()
    {
        UIManager.Instance.MenuButtonOptionSelected(contextPanelID);
    }
}
