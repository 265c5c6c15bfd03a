/*
 * A well that registers itself with IrrigationManager for its lifetime. When the player interacts
 * with it, it plays a sound, raises the in-water event and shows a hint to equip a watering can if
 * none is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Stem;

public class WaterSource : MonoBehaviour
{
    private int _waterLevel = 1;
    private int maxWater;
    /// <summary>
    /// When maxWater is zero or less, reads return 1 and writes store 1; otherwise writes clamp, so
    /// with maxWater 5, setting 8 stores 5.
    /// </summary>
    public int waterLevel { get { return maxWater <= 0 ? 1 : _waterLevel; } set { _waterLevel = maxWater > 0 ? Mathf.Clamp(value, 0, maxWater) : 1; } }
    public RangeIndicatorHandler rangeHandler;
    [SoundID] public ID useSound;

    private void Awake()
    {
        IrrigationManager.activeWells.Add(this);
        // A newly placed well can meet a windmill's need for a nearby well, so mills in range are
        // asked to fill their towers.
        RunWindmillCheck();
    }

    private void OnDestroy()
    {
        IrrigationManager.activeWells.Remove(this);
    }

    private void RunWindmillCheck()
    {
        List<Windmill> inRange = IrrigationManager.GetMillsInRange(transform, false);

        foreach (Windmill mill in inRange)
        {
            mill.FillNearbyTowers();
        }
    }

    //called by Interactable script
    public void RefillContainer()
    {
        ShowWateringCanNotification();
        SoundManager.Play(useSound);
        EventHandler.OnPlayerInWater();
    }

    public void ShowWateringCanNotification()
    {
        bool equippingWateringCan = (PlayerInfo.primaryWeapon != null && PlayerInfo.primaryWeapon is WateringCan);

        if (equippingWateringCan == false)
        {
            InventoryUI.Instance.CreateNotification("Equip Watering Can to Fill");
        }
    }
}
