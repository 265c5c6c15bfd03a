/// <summary>
/// How a repairable object shows its repair: an Animator "Build" trigger or swapping objects.
/// </summary>
public enum UpgradeType
{
    animationObject,
    switchObject
}
