/*
 * Construct piece reporting Gate, one of the railingLayers flags.
 */
using UnityEngine;

public class Gate : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Gate;
    }
}
