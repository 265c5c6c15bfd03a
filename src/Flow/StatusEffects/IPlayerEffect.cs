namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that acts on the Player, given to it when the effect is created.
    /// </summary>
    public interface IPlayerEffect
    {
        Player player { get; set; }
    }
}
