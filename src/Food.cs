/*
 * A consumable hotbar item that heals the player when used. Equipping moves its stack out of the
 * player's resource pool, and unequipping puts back whatever is left. While it is equipped,
 * MatchStackWithPlayerTotal runs on every EventHandler.UpdateUI. Each Select eats one unit: it
 * heals, fills hunger, applies any status effect, refreshes the UI and records a food stat.
 */
using UnityEngine;
using Stem;

[System.Serializable]
public class Food : Equipable
{
    public ItemProfile item;
    public int instantHeal;
    public int healPerTick;
    public float healTickRate;
    public float healLength;
    public float hungerFill;

    public override void Equip(int slot, int amount = 0) 
    { 
        EventHandler.UpdateUI += MatchStackWithPlayerTotal;
        base.Equip(slot);
        Player_ResourceManager.Instance.RemoveResource(resource, curStack, false, true);
    }

    /// <summary>
    /// Works like the override, but with removeResources false the player's resource total is left
    /// unchanged.
    /// </summary>
    public void Equip(int slot, int amount = 0, bool removeResources = true)
    {
        EventHandler.UpdateUI += MatchStackWithPlayerTotal;
        base.Equip(slot);
        if(removeResources)
        {
            Player_ResourceManager.Instance.RemoveResource(resource, curStack, false, true);
        }
        
    }

    public override void Unequip() 
    {
        Player_ResourceManager.Instance.AddResource(resource, curStack, false);
        EventHandler.UpdateUI -= MatchStackWithPlayerTotal;
    }

    public override void Shuffle() => EventHandler.OnItemStackUpdate(slot, curStack, SlotSource.Hotbar);

    public override void Select(int slot)
    {
        // Refuses to eat only items with an instant heal, and only when HP and hunger are both
        // within 2 of their maxima. For example, HP 98 of 100 with hunger 8 of 10 blocks it.
        if (instantHeal > 0 && Player.Instance.health.HP >= Player.Instance.health.maxHP - 2f && Player.Instance.hunger >= Player.Instance.maxHunger - 2f) return;
       
        this.slot = slot;
        // Passes 200 as the heal cap, so the heal is limited only by the player's maxHP.
        EventHandler.OnHeal(PlayerInfo.player.gameObject, instantHeal, 200);
        Player.Instance.hunger += hungerFill;
        if(resource.statusEffect != null && resource.statusEffect.effects != null && resource.statusEffect.effects.Length > 0) Player.Instance.ApplyStatusEffect(resource.statusEffect);
        
        curStack--;
        Player_ResourceManager.Instance.ResourceAmountNotification(resource, 1, false);
        SoundManager.Play(item.useSound);
        EventHandler.OnItemStackUpdate(slot, curStack, SlotSource.Hotbar);
        EventHandler.OnResourceUpdate();
        EventHandler.OnUpdateUI();

        EventHandler.OnAddStat(resource.itemName.ToString(), 1, StatsManager._instance.FoodPrefix);

        // At zero the item is unequipped, and Unequip then returns a stack of zero to the pool.
        if (curStack <= 0) Player.Instance.UnEquipItem(slot);
    }

}
