/// <summary>
/// Attack slot: Special0..Special2 are 0..2 and index the special attacks and ability icons; Basic and None lie outside.
/// </summary>
public enum AttackType
{
    Special0 = 0,
    Special1 = 1,
    Special2 = 2,
    Basic = 3,
    None = 4
}
