/// <summary>
/// Kind of a contextual mesh part; parts of the same kind resolve their overlap.
/// </summary>
public enum ContextualPartType
{
}
