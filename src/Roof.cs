/*
 * Roof piece that takes its type from its GameObject name, checking CornerIn, then CornerOut, then
 * Cap, and falling back to Roof; the first match wins if a name contains several.
 */
using UnityEngine;

public class Roof : Ceiling
{
    public override ConstructType GetConstructType()
    {
        if (name.Contains("CornerIn"))
        {
            return ConstructType.Roof_In;
        }
        else if (name.Contains("CornerOut"))
        {
            return ConstructType.Roof_Out;
        }
        else if (name.Contains("Cap"))
        {
            return ConstructType.Roof_Cap;
        }
        else
        {
            return ConstructType.Roof;
        }
    }
}
