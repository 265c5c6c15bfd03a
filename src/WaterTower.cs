/*
 * A water tower that, on each hour event, waters every farm plot in range once its cooldown has
 * passed, spending one unit of water per watering. Its level can be topped up from the player's
 * watering can, and it counts as always full when both a well and a windmill are in range. It
 * registers with IrrigationManager, announces placement and removal through EventHandler, and
 * saves its level keyed by world position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class WaterTower : MonoBehaviour
{
    public int maxWater = 10;

    [SerializeField] public int _waterLevel = 10;
    /// <summary>
    /// While autoRefill holds, reads return maxWater and writes store maxWater; otherwise writes
    /// clamp to 0 through maxWater.
    /// </summary>
    public int waterLevel { get { return autoRefill ? maxWater : _waterLevel; } set { _waterLevel = autoRefill ? maxWater : Mathf.Clamp(value, 0, maxWater); } }
    public TimeData waterCycle;
    public delegate WateringCan WateringCanRequestHandler();
    /// <summary>
    /// Whichever component subscribes supplies the watering can that RefillTank uses.
    /// </summary>
    public static event WateringCanRequestHandler RequestWateringCan;
    public static int range = 30;
    
    private TimeData nextWater = TimeData.zero;

    public bool autoRefill
    {
        get {
            // Recomputed on every access, so placing or removing a well or windmill changes the
            // result at once.
            WaterSource well = IrrigationManager.GetFirstWellInRange(transform);
            Windmill mill = IrrigationManager.GetFirstMillInRange(transform);
            return well != null && mill != null;
        }
    }

    private void Awake()
    {
        Subscribe();
        IrrigationManager.activeTowers.Add(this);
        EventHandler.OnTowerPlaced(this);

        // This tower is already in activeTowers, so mills in range can include it when they fill
        // their towers.
        List<Windmill> inRange = IrrigationManager.GetMillsInRange(transform, false);

        foreach (Windmill mill in inRange)
        {
            mill.FillNearbyTowers();
        }
    }

    private void Subscribe()
    {
        TOD_Time.OnHour += WaterCrops;
        EventHandler.SaveWater += Save;
        EventHandler.LoadWater += Load;
    }
    private void Unsubscribe()
    {
        TOD_Time.OnHour -= WaterCrops;
        EventHandler.SaveWater -= Save;
        EventHandler.LoadWater -= Load;
    }

    private void OnDestroy()
    {
        Unsubscribe();
        IrrigationManager.activeTowers.Remove(this);
        // tower removed
        EventHandler.OnTowerRemoved(this);
    }

    //subscribed to TOD.OnHour
    public void WaterCrops()
    {
        // Empty towers and towers still cooling down skip this hour.
        if (waterLevel == 0 || TimeData.currentTime < nextWater)
        {
            return;
        }

        List<FarmPlot> plots = IrrigationManager.GetFarmPlotsInRange(transform);

        foreach (FarmPlot plot in plots)
        {
            plot.OnWaterSoil(plot.gameObject);
        }

        waterLevel--;
        nextWater = TimeData.currentTime + waterCycle;
    }

    public void ForceWaterCrops()
    {
        // Clearing the cooldown lets WaterCrops run now unless the tower is empty.
        nextWater = TimeData.zero;
        WaterCrops();
    }

    public void RefillTank()
    {
        WateringCan can = OnRequestWateringCan();

        if (can == null || can.currentWater == 0)
        {
            InventoryUI.Instance.CreateNotification(can == null ? "Equip Watering Can" : "Refill Watering Can");
            return;
        }

        // The increment pays for the unit the immediate WaterCrops spends. With level 0 and 4 in
        // the can, the level goes to 1, back to 0 after watering, then to 4. The can is emptied
        // even when the clamp to maxWater drops part of its water.
        waterLevel++;
        nextWater = TimeData.currentTime;
        WaterCrops();
        waterLevel += can.currentWater;
        can.currentWater = 0;
    }
    
    public static WateringCan OnRequestWateringCan()
    {
        if (RequestWateringCan == null)
        {
            return null;
        }

        // With several subscribers, only the last one's result is returned.
        return RequestWateringCan();
    }

    public void ShowConnections(bool show)
    {
        List<FarmPlot> plots = IrrigationManager.GetFarmPlotsInRange(transform);

        foreach(FarmPlot plot in plots)
        {
            if (show)
            {
                // The indicator key comes from the parent object's name, and each indicator is
                // drawn as if the preview stood at this tower.
                plot.rangeHandler.SpawnRangeIndicator(transform.parent.gameObject);
                plot.rangeHandler.OnMoveRange(transform.position);
            }
            else
            {
                plot.rangeHandler.OnEndRange();
            }
        }

        // The same show-or-end step is repeated for windmills and then for wells in range.
        List<Windmill> mills = IrrigationManager.GetMillsInRange(transform, true);

        foreach (Windmill mill in mills)
        { 
            if (show)
            {
                mill.rangeHandler.SpawnRangeIndicator(transform.parent.gameObject); 
                mill.rangeHandler.OnMoveRange(transform.position); 
            }
            else
            {
                mill.rangeHandler.OnEndRange(); 
            }
        }

        List<WaterSource> wells = IrrigationManager.GetWellsInRange(transform, true);

        foreach (WaterSource well in wells)
        {
            if (show)
            {
                well.rangeHandler.SpawnRangeIndicator(transform.parent.gameObject);
                well.rangeHandler.OnMoveRange(transform.position);
            }
            else
            {
                well.rangeHandler.OnEndRange();
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = UnityEngine.Color.cyan;
        Gizmos.DrawWireSphere(transform.position, range);
    }

    private void Save()
    {

        //Create Save data for Water Towers
        SerializableVector3 towerPos = new SerializableVector3(transform.position);

        // The dictionary is created on the first save, and an existing entry for the same position
        // is overwritten.
        if(SaveManager.activeLevelData.waterTowers == null)
        {
            SaveManager.activeLevelData.waterTowers = new Dictionary<SerializableVector3, int>();
        }

        if (SaveManager.activeLevelData.waterTowers.ContainsKey(towerPos))
        {
            SaveManager.activeLevelData.waterTowers[towerPos] = waterLevel;
        }
        else
        {
            SaveManager.activeLevelData.waterTowers.Add(towerPos, waterLevel);
        }
    }

    private void Load()
    {
        if(SaveManager.activeLevelData.waterTowers == null)
        {
            return;
        }

        SerializableVector3 towerPos = new SerializableVector3(transform.position);

        if (!SaveManager.activeLevelData.waterTowers.ContainsKey(towerPos))
        {
            return;
        }

        // Only a tower whose position key is in the saved data is restored; the setter still
        // applies autoRefill and clamping.
        waterLevel = SaveManager.activeLevelData.waterTowers[towerPos];

        if (EventHandler.UnsubAfterLoad)
        {
            // Unsubscribes only after a successful load; towers with no entry stay subscribed.
            EventHandler.LoadWater -= Load;
        }
    }
}
