/// <summary>
/// Enemy temper: Beserk changes how the enemy chases and attacks.
/// </summary>
public enum Anger
{
    Normal,
    Beserk
}
