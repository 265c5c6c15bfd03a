/// <summary>
/// Which hand's item is drawn or holstered.
/// </summary>
public enum DrawHolsterType
{
    Primary,
    Secondary,
    Both
}
