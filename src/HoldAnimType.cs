/// <summary>
/// Pose an item is held in; the number goes to the Animator's WeaponType and SecondaryHoldType.
/// </summary>
public enum HoldAnimType
{
    None,
    Unarmed,
    Short,
    Torch
}
