/// <summary>
/// Paint colour of a construct skin, listed in the order of UIColorLibrary.paintColors.
/// </summary>
public enum PaintColor
{
    Blue,
    Red,
    Teal,
    Purple,
    Yellow,
    BrownDark,
    BrownLight,
    StoneLight,
    StoneDark,
    White
}
