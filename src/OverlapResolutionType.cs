/// <summary>
/// How a ContextualMesh settles an overlap with another part.
/// </summary>
public enum OverlapResolutionType
{
    /// <summary>The part placed first is kept; the newcomer is hidden.</summary>
    FirstToSpawn,
    /// <summary>The part placed first is hidden.</summary>
    RemoveFirst,
    /// <summary>The part placed last is hidden.</summary>
    RemoveLast
}
