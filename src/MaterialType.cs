/// <summary>
/// Surface a footstep lands on.
/// </summary>
public enum MaterialType
{
    stone,
    wood,
    puddle,
    grass,
    sand,
    dirt,
    squelch
}
