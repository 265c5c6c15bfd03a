/// <summary>
/// Colour of a floating damage number; None has no entry in UIColorLibrary.damageColor, so a number shown with it throws.
/// </summary>
public enum DamageColor
{
    None,
    Normal,
    Player,
    Crit,
    Heal
}
