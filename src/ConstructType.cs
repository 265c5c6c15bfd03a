/*
 * Each single kind owns one of bits 0 to 28, so kinds combine with | and a group test like (type &
 * WALLS) != 0 checks membership.
 */
using System;

/// <summary>
/// Building piece kind, one bit each, with masks for the groups that connect or fade alike.
/// </summary>
[Flags]
public enum ConstructType
{
    None = 0,
    Foundation = 1 << 0,
    FoundationSteps = 1 << 1,
    Wall = 1 << 2,
    Door = 1 << 3,
    Window = 1 << 4,
    Archway = 1 << 5,
    Baywindow = 1 << 6,
    Ceiling = 1 << 7,
    Hatch = 1 << 8,
    Skylight = 1 << 9,
    Roof = 1 << 10,
    Roof_In = 1 << 11,
    Roof_Out = 1 << 12,
    Roof_Cap = 1 << 13,
    Balcony = 1 << 14,
    Stairs = 1 << 15,
    Stairs_Left = 1 << 16,
    Stairs_Right = 1 << 17,
    Ladder = 1 << 18,
    Railing = 1 << 19,
    HalfRail = 1 << 20,
    Gate = 1 << 21,
    Fence = 1 << 22,
    Decoration = 1 << 23,
    DecoFloor = 1 << 24,
    Farm = 1 << 25,
    Lattice = 1 << 26,
    RooftopFarm = 1 << 27,
    Plant = 1 << 28,

    WALLS = Wall | Door | Window | Archway | Baywindow,
    STAIRS = Stairs | Stairs_Left | Stairs_Right,
    ALL_CEILINGS_ROOFS = Ceiling | Hatch | Skylight | Roof | Roof_In | Roof_Out | Roof_Cap | Balcony,
    /// <summary>
    /// (1 &lt;&lt; 29) - 1 sets bits 0 through 28, exactly Foundation to Plant, so a kind added at
    /// bit 29 falls outside All unless this shift grows.
    /// </summary>
    All = (1 << 29) - 1
}
