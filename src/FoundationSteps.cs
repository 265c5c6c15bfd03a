/*
 * Construct piece that reports itself as the FoundationSteps type.
 */
using UnityEngine;

public class FoundationSteps : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.FoundationSteps;
    }
}
