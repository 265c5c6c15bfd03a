/*
 * Paint menu that shows one skin button per skin of BuildingEdit's current object's current style.
 * The remaining buttons are hidden, and the shown ones are recorded in activeButtons for
 * layoutCircle. skinButtons must hold at least as many entries as that style has skins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Radial_PaintMenu : RadialMenu_Base
{
    BuildingEdit buildScript;
    public BuildEditButton_Skin[] skinButtons;
    public List<GameObject> activeButtons;
    public UnityEvent layoutCircle;

    public void SetupSkinButtons()
    {
        // Read afresh on each call rather than cached in Awake.
        buildScript = BuildingEdit.Instance;
        activeButtons.Clear();

        for (int i = 0; i < skinButtons.Length; i++)
        {
            skinButtons[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < buildScript.curObjectConstruct.currentStyle.skins.Length; i++)
        {
            activeButtons.Add(skinButtons[i].gameObject);
            skinButtons[i].gameObject.SetActive(true);
            skinButtons[i].thisSkin = buildScript.curObjectConstruct.currentStyle.skins[i];
            for (int j = 0; j < skinButtons[i].hoverGroup.Length; j++)
            {
                skinButtons[i].hoverGroup[j].SetActive(false);
            }
            skinButtons[i].SetupSkinDetails();
            skinButtons[i].SetupSkinCost();
        }
    }
}
