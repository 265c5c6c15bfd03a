/// <summary>
/// When a fixed connection point's build collider is shown.
/// </summary>
public enum ConnectionShowType
{
    None,
    Contextual,
    ShowWhenPlayerIsAbove,
    ALWAYS_ON
}
