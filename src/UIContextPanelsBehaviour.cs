using UnityEngine;
using UnityEngine.AI;
public class UIContextPanelsBehaviour : MonoBehaviour
{
    public GameObject[] contextPanels; //context panels in the interaction prompt panel
    private int currentContextPanelID = 0;
    /// <summary>
    /// Requires at least one panel. Hides all panels, then shows the first.
    /// </summary>
    public void SetupContextPanels()
    {
        //clear all panels
        currentContextPanelID = 0;
        for (int i = 0; i < contextPanels.Length; i++) 
        {
            contextPanels[i].SetActive(false);
        }
        //start at first panel
        contextPanels[currentContextPanelID].SetActive(true);
    }
    /// <summary>
    /// Only the currently shown panel is hidden. newContextPanelID must be a valid index into
    /// contextPanels.
    /// </summary>
    public void UpdateContextPanels(int newContextPanelID)
    {
        //switch to new context panel
        contextPanels[currentContextPanelID].SetActive(false);
        currentContextPanelID = newContextPanelID;
        contextPanels[currentContextPanelID].SetActive(true);
    }
}
