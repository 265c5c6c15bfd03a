/*
 * Stores the latest awakened instance in a private static and exposes two public Transform slots.
 */
using UnityEngine;

public class BuildingInspectorOrganizer : MonoBehaviour
{
    private static BuildingInspectorOrganizer instance;

    public Transform pcBuildings;
    public Transform npcBuildings;

    void Awake()
    {
        instance = this;
    }
    
}
