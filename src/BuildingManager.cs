/*
 * Keeps the shared building prefab, a list of created buildings and name-keyed libraries of
 * Construct and Decoration assets loaded from Resources. The static constructor fills all of them
 * on first use, and MakeNewBuilding wraps a single piece in a fresh building on floor 0.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BuildingManager
{
    public static Building buildPrefab;
    public static List<Building> buildings;
    public static Dictionary<string, Construct> constructLibrary;
    public static Dictionary<string, Decoration> decorationLibrary;
    /// <summary>
    /// Runs once, before the first access to any member, and needs a Building prefab that carries a
    /// Building component.
    /// </summary>
    static BuildingManager()
    {
        buildings = new List<Building>();
        constructLibrary = new Dictionary<string, Construct>();
        decorationLibrary = new Dictionary<string, Decoration>();
        buildPrefab = (Resources.Load("Building") as GameObject).GetComponent<Building>();

        foreach (Construct c in Resources.LoadAll("Constructs", typeof(Construct)))
        {
            // Keys are asset names, so two assets with the same name make Dictionary.Add throw.
            constructLibrary.Add(c.name, c);
        }
        foreach (Decoration c in Resources.LoadAll("Decorations", typeof(Decoration)))
        {
            decorationLibrary.Add(c.name, c);
        }
    }

    /// <summary>
    /// Calling this forces the static constructor to run, so the resource loading happens at a
    /// chosen time.
    /// </summary>
    public static void Init()
    {
        Debug.Log("Build Manager initialized");
    }
    /// <summary>
    /// Unlike MakeNewBuilding, this doesn't add the result to buildings.
    /// </summary>
    public static Building MakeEmptyBuilding(Vector3 pos)
    {
        return GameObject.Instantiate(buildPrefab, pos, Quaternion.identity);
    }
    public static string ToString()
    {
        string s = "---- Build Manager ----";
        s += "\n";
        s += "-- CONSTRUCTS --";
        s += "\n";
        foreach (var c in constructLibrary.Keys)
        {
            s += string.Format("   -{0} \n", c);
        }
        s += "-- DECORATIONS --";
        s += "\n";
        foreach (var d in decorationLibrary.Keys)
        {
            s += string.Format("   -{0} \n", d);
        }
        return s;
    }
    public static void MakeNewBuilding(Construct c)
    {
        Building b = GameObject.Instantiate(buildPrefab, c.transform.position, Quaternion.identity);
        b.AddToFloor(0, c);
        BuildingManager.buildings.Add(b);
    }
    public static void MakeNewBuilding(Decoration d)
    {
        Building b = GameObject.Instantiate(buildPrefab, d.transform.position, Quaternion.identity);
        b.AddDecorationToFloor(0, d);
        BuildingManager.buildings.Add(b);
    }
}
