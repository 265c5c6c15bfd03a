/// <summary>
/// Occlusion strategy shown on Occluder; the Occluder itself chooses by its aggregateCheck flag.
/// </summary>
public enum OcclusionMethod
{
    BoundsCheck,
    Aggregates
}
