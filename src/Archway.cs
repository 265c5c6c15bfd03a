/*
 * Identifies this Construct subclass as an archway by returning ConstructType.Archway.
 */
using UnityEngine;
using Stem;
using Sirenix.OdinInspector;

public class Archway : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Archway;
    }
}
