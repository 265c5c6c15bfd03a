/// <summary>
/// Colour family of a building style, a key of UIColorLibrary.styleColors.
/// </summary>
public enum StyleColor
{
    Wooden,
    Stone,
    Ornate
}
