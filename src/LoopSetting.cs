/// <summary>
/// Track loop override: Default keeps the player's loop setting.
/// </summary>
public enum LoopSetting
{
    Default,
    LoopOn,
    LoopOff
}
