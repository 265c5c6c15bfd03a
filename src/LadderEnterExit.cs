/// <summary>
/// Side a ladder is entered or left by; indexes the climbing anchoring times.
/// </summary>
public enum LadderEnterExit
{
    Bottom,
    Mid,
    Top
}
