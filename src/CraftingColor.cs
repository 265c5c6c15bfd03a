/// <summary>
/// Colour of a cost or craft button: affordable, unaffordable or neutral.
/// </summary>
public enum CraftingColor
{
    YellowCanCraft,
    RedNoCraft,
    Grey
}
