using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;
using Stem;

/// <summary>
/// Persistent singleton holding backpack resource counts. Each entry is capped by the backpack
/// capacity, except gold coins.
/// </summary>
public class Player_ResourceManager : MonoBehaviour
{
    // Use this for initialization
    [Header("Public Components")]
    public NotificationController[] notifications;
    public static Player_ResourceManager Instance { get; private set; }
    public InventoryUI InventoryUI;
    public Cost[] resources;
    public int maxAmount { get { return PlayerInfo.backPack.resourceCapcity; } }
    int q;
    public float tempAmount;
    public float tempMaxAmount;
    public Sprite redNotification;
    public AudioClip removeResourceSound;
    [HideInInspector]
    public AudioClip curPickupSound;

    /// <summary>
    /// Keeps the first instance across scene loads and destroys any duplicate that loads later.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Start()
    {
        // Reuses the inventory UI's notifications and binds text and fill images by matching
        // index. Both arrays must list the resources in the same order, and InventoryUI.resources
        // must not be longer than resources.
        notifications = InventoryUI.notifications;

        for (int i = 0; i < InventoryUI.resources.Length; i++)
        {
            // A name mismatch at an index leaves that entry without UI references, so its count is
            // not shown.
            if (InventoryUI.resources[i].resource.itemName == resources[i].resource.itemName)
            {
                resources[i].text = InventoryUI.resources[i].text;
                resources[i].container = InventoryUI.resources[i].container;
            }
        }

        SetResourceUI();
    }

    /// <summary>
    /// Applies a trade as a single change. Sale 3 and cost 8 gives net -5, which removes 5 from the
    /// backpack only. A net of 0 still calls AddResource, which adds nothing.
    /// </summary>
    public void CalculateNetResult(Scriptable_Resource r, (int Sale, int Cost) costs)
    {
        int net = (costs.Sale - costs.Cost);

        if (net < 0)
        {
            //Remove from the resource manager
            RemoveResource(r,Mathf.Abs(net), false, true);
        }
        else
        {
            AddResource(r, net, showNotification: true);
        }
    }

    /// <summary>
    /// Updates the player's resource.
    /// </summary>
    private void GiveResources()
    {
        DebugConsole.DEVMODE.Invoke();
    }

    /// <summary>
    /// Adds a resource to your backpack. Returns the leftover value of your payload that gets a return value on how much to Add/Remove from your inventory.
    /// </summary>
    /// <param name="item">The type of the resource</param>
    /// <param name="itemQuantity">The payload to the resource count.</param>
    /// <param name="showNotification">Should a time out message appear above the quickbar to show you what/how much of the resource you obtained.</param>
    /// <returns></returns>
    public int AddResource(Scriptable_Resource item, int itemQuantity, bool showNotification = true)
    {
        // Stays 0 when the item is not in resources, so an unknown item reports nothing left over.
        int leftoverValue = 0;
        //Search for the resource in your pouch
        for (int i = 0; i < resources.Length; i++)
        {
            if (resources[i].resource == item)
            {
                int amountCanStore;
                
                //if its gold, then ignore the capacity value from the inventory
                if (item.itemName != ResourceTypes.GoldCoins)
                {
                    //Calculate how much we can carry without going over our maxAmount
                    amountCanStore = Mathf.Min(maxAmount - resources[i].amount, itemQuantity);
                }
                else
                {
                    amountCanStore = itemQuantity;
                }

                //Return the leftover value so we can apply it to our quickbar
                leftoverValue = (itemQuantity - amountCanStore);

                //Add the amount possible
                resources[i].amount += amountCanStore;

                if (showNotification)
                {
                    //If we had extra value, show a notification
                    if (amountCanStore > 0)
                    {
                        // Stats are recorded only when a notification is shown, so silent adds
                        // never reach OnAddStat.
                        ResourceAmountNotification(item, amountCanStore, isAdd: true);

                        //Adds the gold to statsManager
                        EventHandler.OnAddStat(item.itemName.ToString(), amountCanStore, StatsManager._instance.ResourcePrefix);
                    }
                    //Full Notification
                    else if (leftoverValue > 0)
                    {
                        FullResource(item);
                    }
                }
                break;
            }
        }

        // The UI refresh and both events fire even when nothing was stored.
        SetResourceUI();
        EventHandler.OnUpdateUI();
        EventHandler.OnResourceUpdate();

        // The caller decides what to do with the overflow. RefundWithOverflow spawns it as a
        // pickup.
        return leftoverValue;
    }

    /// <summary>
    /// Purchases a given placeable object, by removing its resources from the player's inventory.
    /// </summary>
    /// <param name="po"></param>
    public void PurchasePlaceableObject(PlaceableObject po)
    {
        // Deducts without checking stock. Callers are expected to check CanPurchaseStyle first.
        foreach (Cost resourcesCost in po.currentStyle.cost)
        {
            RemoveResource(resourcesCost.resource, resourcesCost.amount, takeFromHotbar: false);
        }
    }

    /// <summary>
    /// Anything that does not fit is discarded here. Use RefundWithOverflow to keep the overflow.
    /// </summary>
    public void Refund(Cost[] costs)
    {
        foreach(Cost cost in costs)
        {
            AddResource(cost.resource, cost.amount, showNotification: true);
        }
    }

    /// <summary>
    /// Refunds a bunch of resources to the player. If their inventory is full, then it generates a physical world object.
    /// </summary>
    /// <param name="costs"></param>
    /// <param name="spawnTransform"></param>
    public void RefundWithOverflow(Cost[] costs, Transform spawnTransform)
    {
        foreach (Cost cost in costs)
        {
            RefundWithOverflow(cost.resource,cost.amount, spawnTransform);
        }
    }

    /// <summary>
    /// Refunds a bunch of resources to the player. If their inventory is full, then it generates a physical world object.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="itemQuantity"></param>
    /// <param name="spawnTransform"></param>
    public void RefundWithOverflow(Scriptable_Resource item, int itemQuantity, Transform spawnTransform)
    {
        //Try to add resources back to your inventory
        int leftoverValue = AddResource(item, itemQuantity, true);

        //Spawn physical items in the world to pickup from the leftover amount
        if (leftoverValue > 0 && item.spawnPrefab)
        {
            GameObject pickup = GarbageManager.InstantiateDestructible(item.spawnPrefab,
                                                                        spawnTransform.position + (Vector3.up * 0.5f),
                                                                        new Quaternion()
                                                                        );

            if(pickup.TryGetComponent(out Item_Pickup resourcePickup))
            {
                //Distributes leftover value to spawn pickups
                resourcePickup.ItemQuantity = leftoverValue;
            }
            
        }
    }
    
    /// <summary>
    /// Attempts to purchase a given list of items.
    /// </summary>
    public void Purchase(Cost[] costs)
    {
        // Removes each cost separately with no all-or-nothing check. Call CanPurchase beforehand
        // to avoid partial charges.
        foreach (Cost cost in costs)
        {
            RemoveResource(cost.resource, cost.amount, false, showNotification: true);
        }
    }

    /// <summary>
    /// Removes a resource from the inventory
    /// </summary>
    /// <param name="item">Scriptable_Resource of the item</param>
    /// <param name="itemQuantity">amount of the item to remove</param>
    /// <param name="takeFromHotbar">Should we search the hotbar when removing the resource.</param>
    public void RemoveResource(Scriptable_Resource item, int itemQuantity, bool takeFromHotbar = false, bool showNotification = true)
    {
        for (int i = 0; i < resources.Length; i++)
        {
            // The backpack is drained first. The hotbar is used only when the backpack count is 0
            // and takeFromHotbar is set.
            if (resources[i].resource == item)
            {
                //Calculate if resource is ON our hotbar
                bool isOnHotbar = takeFromHotbar ? IsOnHotbar(item) : false;

                //If our backpack resource is empty, and if its not on the hotbar, then return.
                if (resources[i].amount <= 0 && !isOnHotbar) { return; }

                //Resources in backpack
                if (resources[i].amount > 0)
                {
                    // Clamped at 0. Removing 10 from 4 leaves 0, and the other 6 are never taken
                    // from the hotbar.
                    resources[i].amount -= itemQuantity;
                    if (resources[i].amount < 0)
                    {
                        resources[i].amount = 0;
                    }
                    tempAmount = resources[i].amount;
                    tempMaxAmount = maxAmount;

                    if (resources[i].container != null)
                    {
                        resources[i].container.fillAmount = tempAmount / tempMaxAmount; //This needs to be on each resource
                    }
                }
                else if(isOnHotbar)
                {
                    //Do hotbar subtraction
                    Equipable hotbarResource = GetHotbarInstance(item);

                    // A hotbar stack smaller than the request is left untouched. Reaching exactly
                    // 0 unequips the slot instead of updating its stack.
                    if(hotbarResource.curStack >= itemQuantity)
                    {
                        hotbarResource.curStack -= itemQuantity;
                        if(hotbarResource.curStack > 0)
                        {
                            EventHandler.OnItemStackUpdate(hotbarResource.slot, hotbarResource.curStack, SlotSource.Hotbar);
                        }
                        else
                        {
                            Player.Instance.UnEquipItem(hotbarResource.slot);
                        }
                        
                    }
                }

               


            }
        }

        //Show a time out notification in the quick inventory above the quickbar
        if (showNotification)
        {
            // The notification shows the requested quantity, even when less was removed or the
            // item was not found.
            ResourceAmountNotification(item, itemQuantity, false);
        }

        SetResourceUI();
        EventHandler.OnUpdateUI();
        EventHandler.OnResourceUpdate();
    }

    /// <summary>
    /// Sets up an add/remove resource notification to appear above the hotbar in the world.
    /// </summary>
    /// <param name="resource"></param>
    /// <param name="amount"></param>
    /// <param name="isAdd"></param>
    public void ResourceAmountNotification(Scriptable_Resource resource, int amount, bool isAdd)
    {
        for (int i = 0; i < notifications.Length; i++)
        {
            if (notifications[i].thisResource == resource.itemName)
            {
                if (isAdd)
                {
                    notifications[i].AddNotification(amount, resource);
                }
                else
                {
                    notifications[i].RemoveNotification(amount, resource);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Creates a full resource for a notification to show above the hotbar in the world.
    /// </summary>
    /// <param name="item"></param>
    public void FullResource(Scriptable_Resource item)
    {
        for (int i = 0; i < notifications.Length; i++)
        {
            if (notifications[i].thisResource == item.itemName)
            {
                notifications[i].FullNotification("Full of " + item.itemName.ToString());
            }
        }
        SetResourceUI();
    }

    /// <summary>
    /// Index 0 is treated as money, so it gets no fill bar. Gold must stay first in resources.
    /// </summary>
    public void SetResourceUI()
    {
        for (int i = 0; i < resources.Length; i++)
        {
            tempAmount = resources[i].amount;
            tempMaxAmount = maxAmount;

            if (resources[i].text != null)
            {
                //money dont have the same UI text behavior
                if (i != 0)
                {
                    // Float division gives the fill fraction. 25 out of 50 shows 0.5.
                    resources[i].container.fillAmount = tempAmount / tempMaxAmount; //This needs to be on each resource
                    resources[i].text.text = resources[i].amount.ToString("n0");
                }
                else
                {
                    resources[i].text.text = resources[i].amount.ToString("n0");
                }
            }
        }
    }

    /// <summary>
    /// Calculates if the list of Scriptable_Resources can be purchased/has enough inside the inventory.
    /// </summary>
    /// <param name="costs"></param>
    /// <returns></returns>
    public bool CanPurchase(Cost[] costs)
    {
        foreach(var cost in costs)
        {
            if (!CanPurchase(cost))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if the player can purchase a cost, by calculating if their inventory as well as their hotbar has enough.
    /// </summary>
    /// <param name="cost"></param>
    /// <returns></returns>
    public bool CanPurchase(Cost cost)
    {
        // A resource missing from the backpack list can never be bought, even if it sits on the
        // hotbar.
        Cost resource = FindMatchingResource(cost.resource);

        bool notFound = resource == null;
        // When the resource is on the hotbar, only the first hotbar stack is compared and the
        // backpack amount is ignored. Otherwise only the backpack is compared.
        bool notEnough = !notFound && (IsOnHotbar(resource.resource) ? GetHotbarInstance(resource.resource).curStack < cost.amount : resource.amount < cost.amount);

        if (notFound || notEnough)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Checks if a specific Scriptable_Resource exists inside of the Player's hotbar.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public bool IsOnHotbar(Scriptable_Resource c)
    {
        foreach (var equipped in Player.Instance.items)
        {
            if (equipped.worldItem == null) { continue; }

            if (equipped.worldItem.resource == null) { continue; }

            if(equipped.worldItem.resource == c) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Retrieves the class instance of a resource if it exists on the hotbar.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private Equipable GetHotbarInstance(Scriptable_Resource c)
    {
        // Returns only the first matching hotbar entry.
        if (!IsOnHotbar(c)) { return null;}

        foreach (var equipped in Player.Instance.items)
        {
            if (equipped.worldItem == null) { continue; }
            if (equipped.worldItem.resource == c) 
            { return equipped.worldItem; }
        }

        //Shouldn't happen, cause of check above.
        return null;
    }

    /// <summary>
    /// Gets all instances of a given resource if it's on the player's hotbar.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public List<EquippedItem> GetHotbarAllInstances(Scriptable_Resource c)
    {
        // Returns null rather than an empty list when the resource is not on the hotbar.
        if (!IsOnHotbar(c)) { return null; }

        List<EquippedItem> hotbar = new();

        foreach (var equipped in Player.Instance.items)
        {
            if (equipped.worldItem == null) { continue; }
            if (equipped.worldItem.resource == c)
            { hotbar.Add(equipped); }
        }


        return hotbar;
    }

    /// <summary>
    /// Gets the total amount of a resource accumulated on the player's hotbar.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private int GetAmountFromHotbar(Scriptable_Resource c)
    {
        int amount = 0;

        foreach(var item in Player.Instance.items)
        {
            if (item.worldItem == null) { continue; }
            if (item.worldItem.resource == c) { amount += item.worldItem.curStack; }
        }

        return amount;
    }

    /// <summary>
    /// Calculates if the player can purchase a given style.
    /// </summary>
    /// <param name="style"></param>
    /// <returns></returns>
    public bool CanPurchaseStyle(Style style)
    {
        foreach (Cost cost in style.cost)
        {
            Cost resource = FindMatchingResource(cost.resource);

            bool notFound = resource == null;
            bool notEnough = !notFound && resource.amount < cost.amount;

            if (notFound || notEnough)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Finds a specific resource and its corresponding Cost struct with properties, given the ScriptableResource.
    /// </summary>
    /// <param name="wantedResource"></param>
    /// <returns></returns>
    public Cost FindMatchingResource(Scriptable_Resource wantedResource)
    {
        foreach (Cost cost in resources)
        {
            if (cost.resource == wantedResource)
            {
                return cost;
            }
        }
        // Cost is a class, so the returned entry is the live one. Changing it changes the stored
        // amount.
        return null;
    }

    /// <summary>
    /// Retrieves the amount of a given resource inside the player's backpack.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int GetResourceAmount(Scriptable_Resource item, bool searchHotbar = true)
    {
       // Null, and items not in the backpack list, count as 0 even if they sit on the hotbar.
       if(item == null) { return 0; }

        for (int i = 0; i < resources.Length; i++)
        {
            if(resources[i].resource == item) 
            {
                //Default to 0 in case we don't find the item on the hotbar
                int hotbarAmount = IsOnHotbar(resources[i].resource) && searchHotbar ? GetAmountFromHotbar(resources[i].resource) : 0;

                return resources[i].amount + hotbarAmount; 
            }
        }

        //Didn't find it in your inventory.
        return 0; 
    }
}
