using UnityEngine;

/// <summary>
/// The menu behind UIManager: shows or hides the menu and switches its context panels.
/// </summary>
public class UIMenuBehaviour : MonoBehaviour
{
    public GameObject uiMenuCanvasObject;
    public UIContextPanelsBehaviour uiContextPanelsBehaviour;

    public void SetupBehaviour()
    {
        uiContextPanelsBehaviour.SetupContextPanels();
    }

    public void UpdateUIMenuState(bool newState)
    {
        uiMenuCanvasObject.SetActive(newState);
    }

    public void SwitchUIContextPanels(int newPanelID)
    {
        uiContextPanelsBehaviour.UpdateContextPanels(newPanelID);
    }
}
