using System;

/// <summary>
/// Character customizer colour lists, as bits so All rebuilds every list.
/// </summary>
[Flags]
public enum AppearanceCategory
{
    Hair = 1 << 0,
    Jacket = 1 << 1,
    Shirt = 1 << 2,
    Pants = 1 << 3,
    All = Hair | Jacket | Shirt | Pants
}
