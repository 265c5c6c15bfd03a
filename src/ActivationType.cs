/// <summary>
/// How an equipped item is used: primary or secondary hand, on selection, or as the backpack.
/// </summary>
public enum ActivationType
{
    None,
    Primary,
    Secondary,
    UseOnSelect,
    Backpack
}
