/*
 * Construct piece reporting Railing, one of the railingLayers flags.
 */
using UnityEngine;

public class Railing : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Railing;
    }
}
