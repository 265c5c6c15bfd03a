/// <summary>
/// Kind of generic NPC line. The names are also the NPC Animator's trigger names.
/// </summary>
public enum SentenceType
{
    none,
    greeting,
    goodbye,
    help,
    restock
}
