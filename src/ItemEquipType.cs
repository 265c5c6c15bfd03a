/// <summary>
/// What the item popup offers for an item.
/// </summary>
public enum ItemEquipType
{
    None,
    Equip,
    Place,
    Combat,
    Scroll,
    Craft,
    Buy,
    Disover
}
