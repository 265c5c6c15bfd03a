using System;

/// <summary>
/// Player state, one bit each so it can be tested with a mask. The first sixteen follow
/// Player.states; Idle, Normal, InMenu and Watering are older states no LenState returns.
/// </summary>
[Flags]
public enum States
{
    Grounded = 1 << 0,
    Airborne = 1 << 1,
    Swimming = 1 << 2,
    Rolling = 1 << 3,
    Climbing = 1 << 4,
    Landing = 1 << 5,
    Building = 1 << 6,
    Screenshot = 1 << 7,
    Attack = 1 << 8,
    Edit = 1 << 9,
    Blocking = 1 << 10,
    Hit = 1 << 11,
    Dead = 1 << 12,
    Parry = 1 << 13,
    Animating = 1 << 14,
    Fishing = 1 << 15,
    Idle = 1 << 16,
    Normal = 1 << 17,
    InMenu = 1 << 18,
    Watering = 1 << 19
}
