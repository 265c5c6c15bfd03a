/// <summary>
/// Snap point an item is held at.
/// </summary>
public enum HoldType
{
    SingleWield_OneHanded,
    Arrow
}
