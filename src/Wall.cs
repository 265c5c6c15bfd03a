/*
 * Basic wall piece; CheckSimilarity maps doors and windows to this type.
 */
using UnityEngine;

public class Wall : Construct
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Wall;
    }
}
