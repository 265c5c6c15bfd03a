/*
 * Wall subclass that reports the Lattice type instead of Wall.
 */
using UnityEngine;

public class LatticeFarm : Wall
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Lattice;
    }
}
