/// <summary>
/// Strength a hurtbox promotes hits to.
/// </summary>
public enum HitStrength
{
}
