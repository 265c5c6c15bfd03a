/// <summary>
/// Damage ratio label of a weapon stat; None hides the ratio.
/// </summary>
public enum DamageRatioType
{
    None
}
