/*
 * Pairs an item profile with its equipped world object; stack reads the live count from that
 * object.
 */
using UnityEngine;

[System.Serializable]
public struct EquippedItem
{
    public ItemProfile profile;
    public Equipable   worldItem;

    public int stack
    {
        get
        {
            // Unity's bool test also treats a destroyed Equipable as missing, so stack gives 0
            // then.
            if (!worldItem)
            {
                return 0;
            }

            return worldItem.curStack;
        }
    }

    public EquippedItem(ItemProfile p, Equipable e)
    {
        profile = p;
        worldItem = e;
    }

    public EquippedItem(EquippedItem e)
    {
        profile   = e.profile;
        worldItem = e.worldItem;
    }
}
