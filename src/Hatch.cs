/*
 * Construct piece reporting Hatch, which the roof and ceiling masks include.
 */
using UnityEngine;

public class Hatch : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Hatch;
    }
}
