/*
 * Free-placed decoration that does not snap: it lifts the hit point by heightAdjust, turns in
 * 45-degree steps and, on placement, links to the objects its build settings report as
 * dependencies. On deletion it leaves its floor's decoration list and its connections before
 * destroying itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Decoration : PlaceableObject
{
    public float heightAdjust;

    public override ConstructType GetConstructType()
    {
        return ConstructType.Decoration;
    }


    protected override void Start()
    {
        base.Start();
        // The layer is looked up by name; an unknown name returns -1.
        SetLayer(LayerMask.NameToLayer("DecorationIgnore"));
    }

    public override Vector3 DeterminePositionAtPoint(Vector3 pos)
    {
        return pos + Vector3.up * heightAdjust;
    }

    public override Vector3 DetermineRotation(ref int rotIndex)
    {
        // The index is not wrapped: rotIndex 3 gives 135 degrees and 8 gives 360.
        return Vector3.up * (45 * rotIndex);
    }

    public override void Delete()
    { 
        if(npcOwned){ return; }
        base.Delete();

        floor.decorations.Remove(this);
        RemoveAllConnections();

        Destroy(this.gameObject);
    }

    public override void PlaceDown(Style s, bool playEffects = true)
    { 
        base.PlaceDown(s, playEffects); 
        GetDependencies();
        SetTag("Obstruction_ONLY");
    }

    protected override void GetDependencies()
    {
        List<PlaceableObject> dependants = buildSettings.GetDependancies(transform);

        foreach(PlaceableObject p in dependants)
        {
            MakeDependantConnection(p);
        }
    }
}
