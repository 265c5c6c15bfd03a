/*
 * Ceiling subclass that reports the Skylight type.
 */
using UnityEngine;

public class Skylight : Ceiling
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Skylight;
    }
}
