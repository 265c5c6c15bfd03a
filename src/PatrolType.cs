/// <summary>
/// How PatrolSettings.StepAlongPath walks its waypoints; Loop wraps back to the first point.
/// </summary>
public enum PatrolType
{
    Loop,
    Random,
    OneShot,
    PingPong
}
