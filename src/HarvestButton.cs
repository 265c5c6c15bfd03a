/*
 * Plays the harvest sound, then raises the harvest event for the radial menu's current interaction
 * target.
 */
using System;
using Stem;
using UnityEngine;
using UnityEngine.UI;

public class HarvestButton : MonoBehaviour
{
    public RadialPlantingMenu radialMenu;

    [SoundID] public ID harvestSound = ID.None;

    public void Harvest()
    {
        SoundManager.Play(harvestSound);
        EventHandler.OnHarvest(radialMenu.interactionTarget.transform);
    }
}
