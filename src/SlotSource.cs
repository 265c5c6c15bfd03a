/// <summary>
/// The kind of owner of an ItemSlot, as returned by ISlotHandler.Source.
/// </summary>
public enum SlotSource
{
    Hotbar,
    Storage,
    Workbench
}
