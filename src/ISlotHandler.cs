/// <summary>
/// Owner of a set of ItemSlots: says where they belong, how they show and handles their clicks.
/// </summary>
public interface ISlotHandler
{
    SlotSource Source { get; }

    AcceptedItemTypes AcceptedItems { get; }

    bool UseSlotNumbers { get; }

    bool UseStackAmount { get; }

    void SetupItemSlots();

    void ElementClicked(ItemSlot slot);
}
