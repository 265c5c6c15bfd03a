using System;

/// <summary>
/// Groups of settings that Settings applies, saves and loads.
/// </summary>
[Flags]
public enum SettingsMask
{
    Accessibility = 1 << 0,
    Audio = 1 << 1,
    Graphics = 1 << 2,
    Controls = 1 << 3,
    All = Accessibility | Audio | Graphics | Controls
}
