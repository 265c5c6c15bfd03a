/*
 * Identifies this Construct subclass as a balcony by returning ConstructType.Balcony.
 */
using UnityEngine;
using Stem;
using Sirenix.OdinInspector;

public class Balcony : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Balcony;
    }
}
