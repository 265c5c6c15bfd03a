namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that acts on the target's Health, given to it when the effect is created.
    /// </summary>
    public interface IHealthEffect
    {
        Health health { get; set; }
    }
}
