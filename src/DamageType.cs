/// <summary>
/// Kind of damage a hit deals.
/// </summary>
public enum DamageType
{
    None,
    Peirce,
    Slash,
    Bludgeon,
    Chop,
    Strike,
    Harvest,
    Dig
}
