/// <summary>
/// Colour of a floating damage number; None shows no number colour.
/// </summary>
public enum DamageColor
{
    None,
    Normal,
    Player,
    Crit,
    Heal
}
