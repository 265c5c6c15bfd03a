/// <summary>
/// The coarsest time event to listen to, from Year down to Minute; NONE means not listening.
/// </summary>
public enum TimeUnit
{
    NONE,
    Year,
    Month,
    Day,
    Hour,
    Minute
}
