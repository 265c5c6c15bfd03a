/// <summary>
/// Axes a focus aggregate scores distance or angle on (inspector setting).
/// </summary>
public enum AxisCheckType
{
}
