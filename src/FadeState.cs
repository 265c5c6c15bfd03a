/// <summary>
/// Global building fade view, stepped by one: None and Up are the overflow ends below and above.
/// </summary>
public enum FadeState
{
    None,
    ShowFloor,
    ShowWalls,
    Up
}
