/*
 * Identifies this Construct subclass as a bay window by returning ConstructType.Baywindow.
 */
using UnityEngine;
using Stem;
using Sirenix.OdinInspector;

public class Baywindow : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Baywindow;
    }
}
