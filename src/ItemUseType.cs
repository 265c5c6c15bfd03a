/// <summary>
/// How an item is used up.
/// </summary>
public enum ItemUseType
{
    None,
    Consumable
}
