/// <summary>
/// Kind of item; keys animation overrides and storage pages.
/// </summary>
public enum ItemGroup
{
    Axe,
    Pickaxe,
    Shield,
    Food,
    Misc
}
