/// <summary>
/// How a drop reaches the player: straight into the inventory, or as pickups in the world.
/// </summary>
public enum ItemAwardType
{
    GiveDirectlyToPlayer,
    SpawnPickups
}
