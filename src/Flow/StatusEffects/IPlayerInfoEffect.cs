namespace Flow.StatusEffects
{
    /// <summary>
    /// Effect that changes player values through IPlayerInfo, given to it when the effect is created.
    /// </summary>
    public interface IPlayerInfoEffect
    {
        IPlayerInfo playerInfo { get; set; }
    }
}
