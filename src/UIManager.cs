using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// User Interface Manager.
/// -
/// Forwards menu calls to the UI menu behaviour.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    [Header("Sub-Behaviours")]
    public UIMenuBehaviour uiMenuBehaviour;

    /// <summary>
    /// Sets up the manager.
    /// </summary>
    public void SetupManager()
    {
        // uiMenuBehaviour must be assigned, or every forwarding call here throws.
        uiMenuBehaviour.SetupBehaviour();
    }

    public void UpdateUIMenuState(bool newState)
    {
        uiMenuBehaviour.UpdateUIMenuState(newState);
    }

    /// <summary>
    /// UI option selection handler for the UI panel.
    /// Switches the UI panel context between options on selecting diff. table items.
    /// </summary>
    public void MenuButtonOptionSelected(int newPanelID)
    {
        // The panel ID is forwarded unchanged.
        uiMenuBehaviour.SwitchUIContextPanels(newPanelID);
    }
}
