/// <summary>
/// What drives a refinery: burnt fuel items, or the water or wind supply.
/// </summary>
public enum PowerSource
{
    Gasoline,
    Water,
    Wind
}
