/// <summary>
/// Category of vendor items. Saves hold it as a dictionary key, so it stays global with this name.
/// </summary>
public enum VendorItemType
{
    Weapon
}
