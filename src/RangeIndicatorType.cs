/// <summary>
/// Kind of range beam shown while placing linked irrigation objects.
/// </summary>
public enum RangeIndicatorType
{
    Water,
    Power
}
