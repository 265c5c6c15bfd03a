/*
 * Stairs piece that takes its type from its name ("Straight", then "Right", otherwise Left) and
 * narrows the height check. With 4 floor managers, it may snap only to floors 0 and 1.
 */
using UnityEngine;

public class Stairs : Construct
{
    public enum StairType { Straight, Right, Left }
    public LayerMask hitMask;

    public override ConstructType GetConstructType()
    {
        if (name.Contains("Straight")){
            return ConstructType.Stairs;
        }
        else if (name.Contains("Right"))
        {
            return ConstructType.Stairs_Right;
        }
        else
        {
            return ConstructType.Stairs_Left;
        }
    }

    public override bool CheckHeight()
    {
        if(!base.CheckHeight()) return false;

        // The base check returns false when there is no snap target, so closestConstruct is set
        // whenever this line runs.
        return Construct.closestConstruct.floorNum < Construct.closestConstruct.building.floorManagers.Length-2;
    }
}
