/// <summary>
/// Dialogue button shown by an NPC.
/// </summary>
public enum ButtonType
{
    next,
    end,
    quest,
    reward
}
