/*
 * Static registries of farm plots, wells, water towers and windmills, with lookups that return the
 * registered members whose distance from a transform is at most connectionRange. FarmPlot adds
 * itself to activeFarms in Awake when it has a rangeHandler and removes itself on destroy. It also
 * queries towers here to find a water supply.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IrrigationManager
{

    /// <summary>
    /// Inclusive radius in world units shared by every lookup; a member exactly 15 units away
    /// counts as in range.
    /// </summary>
    public static float connectionRange = 15f;
    /// <summary>
    /// HashSets ignore duplicate adds, and their iteration order decides which member a "first"
    /// lookup returns.
    /// </summary>
    public static HashSet<FarmPlot> activeFarms = new HashSet<FarmPlot>();
    public static HashSet<WaterSource> activeWells = new HashSet<WaterSource>();
    public static HashSet<WaterTower> activeTowers = new HashSet<WaterTower>();

    public static HashSet<Windmill> activeWindmills = new HashSet<Windmill>();

    public static List<FarmPlot> GetFarmPlotsInRange(Transform t)
    {
        var plots = new List<FarmPlot>();
        foreach (var p in activeFarms)
            if (Vector3.Distance(t.position, p.transform.position) <= connectionRange)
                plots.Add(p);
        return plots;
    }

    public static WaterSource GetFirstWellInRange(Transform t)
    {
        foreach (var w in activeWells)
            if (Vector3.Distance(t.position, w.transform.position) <= connectionRange)
                return w;
        return null;
    }

    public static List<WaterSource> GetWellsInRange(Transform t, bool returnFirst = false)
    {
        var wells = new List<WaterSource>();
        foreach (var w in activeWells)
        {
            if (Vector3.Distance(t.position, w.transform.position) <= connectionRange)
            {
                wells.Add(w);
                if (returnFirst) break;
            }
        }
        return wells;
    }

    /// <summary>
    /// Returns null when no tower is in range, so callers must check the result before reading from
    /// it.
    /// </summary>
    public static WaterTower GetFirstTowerInRange(Transform t)
    {
        foreach (var w in activeTowers)
            if (Vector3.Distance(t.position, w.transform.position) <= connectionRange)
                return w;
        return null;
    }

    /// <summary>
    /// With returnFirst the loop stops after the first match, so the list holds at most one
    /// element; with no match it is empty rather than null.
    /// </summary>
    public static List<WaterTower> GetTowersInRange(Transform t, bool returnFirst = false)
    {
        var towers = new List<WaterTower>();
        foreach (var w in activeTowers)
        {
            if (Vector3.Distance(t.position, w.transform.position) <= connectionRange)
            {
                towers.Add(w);
                if (returnFirst) break;
            }
        }
        return towers;
    }

    public static Windmill GetFirstMillInRange(Transform t)
    {
        foreach (var m in activeWindmills)
            if (Vector3.Distance(t.position, m.transform.position) <= connectionRange)
                return m;
        return null;
    }

    public static List<Windmill> GetMillsInRange(Transform t, bool returnFirst = false)
    {
        var mills = new List<Windmill>();
        foreach (var m in activeWindmills)
        {
            if (Vector3.Distance(t.position, m.transform.position) <= connectionRange)
            {
                mills.Add(m);
                if (returnFirst) break;
            }
        }
        return mills;
    }
}
