/*
 * A windmill registers with IrrigationManager and, when placed or when a nearby well appears,
 * makes each tower in range try a watering, as long as at least one well is in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class Windmill : MonoBehaviour
{
    public RangeIndicatorHandler rangeHandler;

    void Awake()
    {
        IrrigationManager.activeWindmills.Add(this);
        FillNearbyTowers();
    }

    private void OnDestroy()
    {
        IrrigationManager.activeWindmills.Remove(this);
    }

    //Called when well is placed and on awake
    public void FillNearbyTowers()
    {
        List<WaterSource> nearbyWells = IrrigationManager.GetWellsInRange(transform, true);

        if(nearbyWells.Count <= 0)
        {
            return;
        }
        List<WaterTower> towersInRange = IrrigationManager.GetTowersInRange(transform, false);

        foreach (WaterTower tower in towersInRange)
        {
            // WaterCrops still applies each tower's empty and cooldown checks.
            tower.WaterCrops();
        }
    }
}
