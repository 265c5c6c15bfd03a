/// <summary>
/// Whether a resource spawner fills its spots once or replenishes them over game time.
/// </summary>
public enum SpawnBehaviour
{
    Once,
    Replenish
}
