using System;

/// <summary>
/// Item kinds a slot handler accepts, as a mask.
/// </summary>
[Flags]
public enum AcceptedItemTypes
{
    All = ~0
}
