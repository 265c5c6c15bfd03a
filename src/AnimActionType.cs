/// <summary>
/// NPC gesture; its name is the Animator trigger fired for it (the names live in the NPC profiles' Animator).
/// </summary>
public enum AnimActionType
{
}
