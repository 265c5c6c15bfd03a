/// <summary>
/// What an enemy does when it has no target.
/// </summary>
public enum IdleBehaviour
{
    Roam,
    Hunt
}
