/// <summary>
/// Part of the day used in NPC sentences (see TimeData.timeOfDay).
/// </summary>
public enum TimeOfDay
{
    Morning,
    Midday,
    Afternoon,
    Night
}
