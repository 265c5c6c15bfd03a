/// <summary>
/// Whether the player may move while interacting.
/// </summary>
public enum InteractionType
{
    PlayerCanMove,
    PlayerMustBeStill
}
