/// <summary>
/// Where a weapon's projectile appears: the player's arrow snap point or the weapon's hit spawn.
/// </summary>
public enum ProjectileSpawnLocation
{
    DefaultArrowLocation,
    Weapon
}
