/*
 * Base component for an item held in a hotbar slot, with virtual hooks that subclasses override to
 * equip, use and recharge. Its stack is capped by the resource's slotStackAmount and kept in step
 * with the player's resource total through Player_ResourceManager: SetStack and AddToStack move
 * units between the two and report changes with EventHandler.OnItemStackUpdate, and
 * MatchStackWithPlayerTotal trims the stack and unequips the slot once it empties.
 */
using UnityEngine;
using Stem;

public class Equipable : MonoBehaviour
{
    public HoldType holder = HoldType.SingleWield_OneHanded;
    public HoldAnimType animType = HoldAnimType.Short;
    public Handedness handedness = Handedness.OneHanded;
    public ActivationType activationSource = ActivationType.Primary;

    [SerializeField]
    public int slot = -1;

    public Scriptable_Resource resource;

    public virtual float CoolDown
    {
        get { return 1; }
    }

    public virtual float SecondaryCoolDown
    {
        get { return 1; }
    }

    public int _curStack;

    public int curStack
    {
        get
        {
            return _curStack;
        }
        set
        {
            // Clamped to 0..maxStack, so with no resource every stack becomes 0.
            _curStack = Mathf.Clamp(value, 0, maxStack);
        }
    }

    public int maxStack
    {
        get
        {
            if (resource != null)
            {
                return resource.slotStackAmount;
            }
            return 0;
        }
    }

    [SoundID]
    public Stem.ID stepAddOn, rollAddOn, landAddOn, jumpAddOn;

    #region ABSTRACT

    public virtual Sprite[] GetAbilityIcons()
    {
        return null;
    }
    public virtual Vector2[] GetAbilityTimes()
    {
        return null;
    }

    #endregion

    #region VIRUTAL

    public virtual void Equip(int slot, int amount = 0) 
    {
        this.slot = slot;
    }

    public virtual void Unequip() { }

    public virtual void Select(int slot)
    {
    }

    public virtual void Deselect()
    {
    }

    public virtual void Use() { }

    public virtual void Recharge() { }

    public virtual void Shuffle() { }

    #endregion

    #region UTILITY

    //set the stack amount for the weapon
    public void SetStack(int slot, int stack, bool matchStack = true, bool hardSet = false, bool removeResources = true)
    {
        if (slot != this.slot) return;

        // Without hardSet the request is capped by the player's total and maxStack, and the
        // difference is traded with the resources. Example: curStack 3, request 5, total 10,
        // maxStack 4 give stack 4 and remove 1 unit; hardSet writes the value straight to
        // curStack, still clamped by its setter.
        if(!hardSet)
        {
            int playerTotal = Player_ResourceManager.Instance.GetResourceAmount(resource, false);
            stack = playerTotal < stack ? playerTotal : stack;
            stack = stack > maxStack ? maxStack : stack;

            // The difference is taken as an absolute value: growing removes it from the
            // resources and shrinking gives it back.
            int totalToEnd = Mathf.Abs(curStack - stack);

            //remove          
            if(removeResources)
            {
                if (stack > curStack)
                    Player_ResourceManager.Instance.RemoveResource(resource, totalToEnd, false, false);
                else
                    Player_ResourceManager.Instance.AddResource(resource, totalToEnd, false);
            }                                                                
        
            // This event carries the size of the change; the one below carries the final stack.
            EventHandler.OnItemStackUpdate(slot, totalToEnd, SlotSource.Hotbar);
        }

        curStack = stack;
        EventHandler.OnItemStackUpdate(slot, curStack, SlotSource.Hotbar);
    }

    //add to the stack amount of the weapon
    public void AddToStack(int slot, int add, bool matchStack = true)
    {
        // Fills only the free room in the stack and takes just that much from the resources.
        // Example: total 2, add 5, curStack 3, maxStack 4: add drops to 2, room is 1, so curStack
        // becomes 4 and 1 unit is removed.
        if (slot != this.slot) return;

        int playerTotal = Player_ResourceManager.Instance.GetResourceAmount(resource, false);
        add = playerTotal < add ? playerTotal : add;

        //removed amount
        int removedAmount = playerTotal >= add ? add : playerTotal;

        int maxFill = System.Math.Abs(maxStack - curStack);
        maxFill = maxFill < removedAmount ? maxFill : removedAmount;

        curStack += maxFill;

        Player_ResourceManager.Instance.RemoveResource(resource, maxFill, false, false);
        EventHandler.OnItemStackUpdate(slot, curStack, SlotSource.Hotbar);
    }

    /// <summary>
    /// Removes MatchStackWithPlayerTotal from EventHandler.UpdateUI so a destroyed item is no
    /// longer called.
    /// </summary>
    protected virtual void OnDestroy()
    {
        EventHandler.UpdateUI -= MatchStackWithPlayerTotal;
    }

    /// <summary>
    /// Only lowers the stack, never raises it, then reports it; at zero or below the player
    /// unequips this slot.
    /// </summary>
    protected void MatchStackWithPlayerTotal()
    {
        int playerTotal = Player_ResourceManager.Instance.GetResourceAmount(resource, false);

        if(playerTotal < curStack)
        {
            curStack = playerTotal;
        }

        EventHandler.OnItemStackUpdate(slot, curStack, SlotSource.Hotbar);

        if (curStack <= 0)
        {
            Singleton<Player>.Instance.UnEquipItem(slot);
        }
    }

    #endregion

    /// <summary>
    /// Passes the attack to the player's current state, always as a Primary activation.
    /// </summary>
    public virtual void UseItem(AttackType attackType)
    {
        Singleton<Player>.Instance.currentState.Attack(attackType, ActivationType.Primary);
    }
}
