namespace Flow.StatusEffects
{
    /// <summary>
    /// Serialized settings of one effect; its InstanceType attribute names the effect class built from it.
    /// </summary>
    public interface IEffectDescriptor
    {
    }
}
