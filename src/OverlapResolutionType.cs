/// <summary>
/// How a ContextualMesh settles an overlap with another part.
/// </summary>
public enum OverlapResolutionType
{
    /// <summary>Always hidden when it overlaps.</summary>
    FirstToSpawn,
    /// <summary>The part placed first is hidden.</summary>
    RemoveFirst,
    /// <summary>The part placed last is hidden.</summary>
    RemoveLast
}
