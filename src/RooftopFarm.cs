/*
 * Farm placed on a roof. Its Awake replaces the inherited one without calling base.Awake: it
 * records its layer, sets up its own occluder and child PlaceableMesh, points the occluders back
 * at itself, copies the mesh's interaction colliders and picks up a FarmPlot if there is one.
 */
using UnityEngine;

public class RooftopFarm : FarmTerrain
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.RooftopFarm;
    }

    protected override void Awake() 
    {
        RecordLayer();

        if (GetComponent<Occluder>()) 
        {
            parentOccluder = GetComponent<Occluder>();
            parentOccluder.pO = this;
            // Passing no argument sets up this occluder with no parent occluder.
            parentOccluder.SetUp();
        }

        if (GetComponentInChildren<PlaceableMesh>()) 
        {
            meshObject = GetComponentInChildren<PlaceableMesh>();
            meshObject.SetUp();
        }

        if (occluder) 
        {
            occluder.pO = this;
        }

        if(iObj && meshObject){
            iObj.interactionColliders = meshObject.interactionColliders;

        }

        if(GetComponent<FarmPlot>()){
            farmPlot = GetComponent<FarmPlot>();
        }
    }
}
