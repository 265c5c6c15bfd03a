/*
 * Wall subclass reporting Window, which CheckSimilarity folds back into Wall.
 */
using UnityEngine;

public class Window : Wall
{
    public override ConstructType GetConstructType()
    {
        return ConstructType.Window;
    }
}
