using System;

/// <summary>
/// Reasons an occluder is faded, one bit each; the highest set bit decides the fade, so later
/// values take priority.
/// </summary>
[Flags]
public enum FadeSource
{
    None = 0,
    Default = 1 << 0,
    Below = 1 << 1,
    ShowRoof = 1 << 2,
    Preview = 1 << 3,
    Occlude = 1 << 4,
    AboveOff = 1 << 5,
    Global = 1 << 6,
    Collider = 1 << 7,
    Temp = 1 << 8,
    Placement = 1 << 9,
    OperatorOverride = 1 << 10,
    Interactable = 1 << 11,
    All = (1 << 12) - 1
}
