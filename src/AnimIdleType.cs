/// <summary>
/// NPC idle pose, sent to the Animator float "idleType" as its number.
/// </summary>
public enum AnimIdleType
{
}
