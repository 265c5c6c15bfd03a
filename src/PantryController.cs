/*
 * Lists the player's stored food as item slots in a pantry UI. LoadFoodList rebuilds every slot,
 * on Start and on each OpenUI. While the component is enabled, each ResourceUpdate event refreshes
 * the counts and drops slots that reach zero. The empty text and the animator's "Open" flag are
 * kept in step with the list and the UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class PantryController : MonoBehaviour, ISlotHandler
{

    public List<Scriptable_Resource> foodItems;
    public List<ItemSlot> foodList;
    public GameObject uiParent;
    public GameObject emptyText;
    public ItemSlot slotPrefab;
    public Transform foodListParent;
    [Stem.SoundID]
    public Stem.ID openSound;
    [Stem.SoundID]
    public Stem.ID closeSound;
    public Animator anim;

    public bool UseSlotNumbers => useSlotNumbers;
    public bool UseStackAmount => useStackAmount;
    public SlotSource Source => SlotSource.Storage;
    public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;
    public bool useSlotNumbers = false;
    public bool useStackAmount = false;
    public AcceptedItemTypes types;

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled pantry receives no updates and
        // leaves no handler behind.
        EventHandler.ResourceUpdate += UpdateFoodList;
    }

    private void OnDisable()
    {
        EventHandler.ResourceUpdate -= UpdateFoodList;
    }

    // Start is called before the first frame update
    void Start()
    {
        uiParent.SetActive(false);
        anim.SetBool("Open", false);
        LoadFoodList();

        uiParent.transform.rotation = Quaternion.identity;
    }

    void LoadFoodList()
    {
        foodList.Clear();

        // Destroy is deferred to the end of the frame, so the children stay in place and
        // childCount does not change during this loop.
        for (int i = 0; i < foodListParent.childCount; i++)
        {
            Destroy(foodListParent.GetChild(i).gameObject);
        }

        for (int i = 0; i < foodItems.Count; i++)
        {
            // Only foods with a positive amount get a slot.
            if (Player_ResourceManager.Instance.GetResourceAmount(foodItems[i], true) > 0)
            {
                var slot = Instantiate(slotPrefab, foodListParent);
                slot.handler = this;
                slot.DisplaySlotNumber(UseSlotNumbers);
                slot.DisplayStackCount(UseStackAmount);
                slot.SetItem(foodItems[i].itemProfile);
                slot.ActivateIcon(true);
                slot.SetStackCount(Player_ResourceManager.Instance.GetResourceAmount(foodItems[i], true));
                foodList.Add(slot);
            }
        }

        CheckIfEmpty();
    }

    void UpdateFoodList()
    {
        // Walks backward so that removing entry i does not shift entries that have not been
        // visited yet.
        for (int i = foodList.Count - 1; i >= 0; i--)
        {
            var n = Player_ResourceManager.Instance.GetResourceAmount((foodList[i].item.item as Food).resource, true);

            foodList[i].SetStackCount(n);

            // Slots are only removed here; food that becomes available gets a slot on the next
            // LoadFoodList, for example when the UI opens.
            if (n == 0)
            {
                Destroy(foodList[i].gameObject);
                foodList.Remove(foodList[i]);
            }
        }
        CheckIfEmpty();
    }

    public void OpenUI()
    {
        LoadFoodList();
        uiParent.SetActive(true);
        Stem.SoundManager.Play3D(openSound, this.transform.position);
        anim.SetBool("Open", true);
    }

    public void CloseUI()
    {
        uiParent.SetActive(false);
        Stem.SoundManager.Play3D(closeSound, this.transform.position);
        anim.SetBool("Open", false);
    }

    void CheckIfEmpty()
    {
        if (foodList.Count == 0)
        {
            emptyText.SetActive(true);
        }
        else
        {
            emptyText.SetActive(false);
        }
    }

    public void SetupItemSlots()
    {

    }

    public void ElementClicked(ItemSlot slot)
    {

    }
}
