/*
 * Construct piece reporting the Ladder type; everything else is inherited.
 */
using UnityEngine;

public class Ladder : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Ladder;
    }
}
