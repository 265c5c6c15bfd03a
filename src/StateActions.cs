using System;

/// <summary>
/// Inputs a player state lets through (LenState_Base.ActionAllowed).
/// </summary>
[Flags]
public enum StateActions
{
    Move = 1 << 0,
    Look = 1 << 1,
    Jump = 1 << 2,
    Roll = 1 << 3,
    Primary = 1 << 4,
    Secondary = 1 << 5,
    Abilities = 1 << 6,
    UseItems = 1 << 7,
    SwapWeapons = 1 << 8,
    Interact = 1 << 9,
    Inventory = 1 << 10,
    Pause = 1 << 11,
    Edit = 1 << 12,
    Climb = 1 << 13,
    /// <summary>The default of every state: all actions.</summary>
    STANDARD_ACTIONS = Move | Look | Jump | Roll | Primary | Secondary | Abilities | UseItems
        | SwapWeapons | Interact | Inventory | Pause | Edit | Climb
}
