/*
 * Construct piece reporting HalfRail, which railingLayers includes.
 */
using UnityEngine;

public class RalingHalf : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.HalfRail;
    }
}
