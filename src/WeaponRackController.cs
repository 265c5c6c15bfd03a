/*
 * Runs a weapon display rack. Its canvas lists unlocked weapons in pages, and a selected weapon
 * can be placed as a world model on one of the rack's display points. OpenUI rebuilds the pages
 * from the weapon database, slot clicks come back through ElementClicked to open the popup menu,
 * and DisplayItem places ItemPopupMenu's static selectedItem at a point. Placed models are
 * registered with the occluder as non-fadeable and get a reference back to this rack. Save and
 * Load, raised by global events, keep the displayed items per scene, keyed by the rack's world
 * position.
 */
using UnityEngine;
using Stem;
using System.Collections.Generic;

public class WeaponRackController : MonoBehaviour, ISlotHandler
{

    public ItemPopupMenu popupMenu;
    public ItemSlot selectedItemScript;

    public bool itemClickedOn;

    public ItemGroup[] storagePages;
    public Transform[] pageParents;
    public Animator anim;
    public Occluder occluder;
    public ItemSlot slotPrefab;

    public WeaponDataBase dataBase;

    public GameObject canvasParentGroup;

    public WorldItem[] displayItems;
    public Transform[] displayPoints;

    [SoundID]
    public ID openSound;
    [SoundID]
    public ID closeSound;

    public List<ItemSlot> itemSlots = new List<ItemSlot>();

    public bool useSlotNumbers;
    public bool useStackAmount;

    public bool UseSlotNumbers => useSlotNumbers;
    public bool UseStackAmount => useStackAmount;

    public AcceptedItemTypes types;

    public SlotSource Source => SlotSource.Storage;
    public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;

    void Awake()
    {
        // Starts closed, with the canvas, animator and popup all closed; the canvas is set to
        // world-aligned rotation whatever the rack's own rotation.
        canvasParentGroup.SetActive(false);
        if (anim)
        {
            anim.SetBool("Open", false);
        }

        SetPopup(false);

        canvasParentGroup.transform.rotation = Quaternion.identity;
    }


    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled rack is neither saved nor loaded.
        EventHandler.SaveDisplayRacks += Save;
        EventHandler.LoadDisplayRacks += Load;
    }

    void OnDisable()
    {
        EventHandler.SaveDisplayRacks -= Save;
        EventHandler.LoadDisplayRacks -= Load;
    }

    public void DisplayItem(int i)
    {
        // An existing model at this point is unregistered from the occluder and destroyed before
        // the new one takes its place. The new model comes from ItemPopupMenu.selectedItem, so a
        // weapon must be selected first, and i must index both displayItems and displayPoints.
        if (displayItems[i])
        {
            occluder.RemoveNoneFadeable(displayItems[i].gameObject);
            Destroy(displayItems[i].gameObject);
        }
        displayItems[i] = Instantiate(ItemPopupMenu.selectedItem.worldItem, displayPoints[i]);
        SoundManager.Play(ItemPopupMenu.selectedItem.equipSound);
        popupMenu.DisplaySingleButton();
        occluder.AddNonFadeable(displayItems[i].gameObject);
        displayItems[i].weaponRack = this;
    }

    public void RemoveDisplayedItem(GameObject item)
    {
        // Unregisters from the occluder only the first display entry whose object is item.
        for(int i = 0; i < displayItems.Length; i++)
        {
            if(displayItems[i] && displayItems[i].gameObject == item)
            {
                occluder.RemoveNoneFadeable(displayItems[i].gameObject);
                return;
            }
        }
    }

    //SetupItemLists gets items from the Database into visible UI lists
    public void SetupItemLists()
    {
        for(int i = 0; i < pageParents.Length; i++)
        {
            for (int j = 0; j < pageParents[i].childCount; j++)
            {
                // Destroy takes effect at the end of the frame, so old slots are still children
                // while the new ones are added.
                Destroy(pageParents[i].GetChild(j).gameObject);
            }
        }


        //Go through all pages
        for (int i = 0; i < storagePages.Length; i++)
        {
            ItemProfile[] items = dataBase.GetItemsOfType(storagePages[i]);
            for (int j = 0; j < items.Length; j++)
            {
                SetupWeaponSlot(items[j], pageParents[i]);
            }
        }
    }

    public void SetupWeaponSlot(ItemProfile s, Transform t)
    {
        // Locked weapons get no slot.
        if (!DataBase_Manager.WeaponDataBase[s].unlocked)
        {            
            return;
        }
        
        ItemSlot i = Instantiate(slotPrefab, t);
        // The slot's handler is this rack, so its clicks arrive at ElementClicked.
        i.handler = this;
        i.DisplaySlotNumber(UseSlotNumbers);
        i.DisplayStackCount(UseStackAmount);
        i.SetItem(s);
        i.SetHoverCursor(CursorTypes.Click);
        itemSlots.Add(i);
        
    }

    public void OpenUI()
    {
        SetupItemLists();
        canvasParentGroup.SetActive(true);
        SoundManager.Play3D(openSound, transform.position);
        SetPopup(false);
        if (anim)
        {
            anim.SetBool("Open", true);
        }
    }

    public void CloseUI()
    {
        // Any drag in progress ends before the canvas is hidden.
        EventHandler.OnEndDrag();
        SoundManager.Play3D(closeSound, transform.position);
        canvasParentGroup.SetActive(false);
        if (anim)
        {
            anim.SetBool("Open", false);
        }
    }

    public void SetPopup(bool b)
    {
        popupMenu.gameObject.SetActive(b);
    }

    public void SetupItemSlots()
    {
    }

    public void ElementClicked(ItemSlot slot)
    {
        // The clicked slot is not read here; the sound comes from ItemPopupMenu.selectedItem, so
        // the selection must already be stored there.
        popupMenu.ClearItemSlot();
        popupMenu.OpenMenu();
        popupMenu.DisplaySingleButton();
        SoundManager.Play(ItemPopupMenu.selectedItem.equipSound);
        SetPopup(true);
    }

    private void Save()
    {
        DisplayRackData rackData = new DisplayRackData();
        SerializableVector3 serializableVector3 = new SerializableVector3(transform.position);
        rackData.posID = serializableVector3;

        // Each occupied point is stored as its index mapped to the item's ToString text, which
        // Load looks up by name in the weapon database.
        for (int i = 0; i < displayItems.Length; i++)
        {
            if (displayItems[i])
            {
                rackData.displays.Add(i, displayItems[i].thisItem.ToString());
            }
        }

        // An empty rack is written too, so an earlier entry for this position does not reload.
        if (SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks == null)
        {
            SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks = new Dictionary<SerializableVector3, DisplayRackData>();
        }

        // An existing entry at the same position is overwritten, so two racks at one position
        // share a single entry.
        if (SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks.ContainsKey(serializableVector3))
        {
            SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks[serializableVector3] = rackData;
        }
        else
        {
            SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks.Add(serializableVector3, rackData);
        }
    }

    private void Load()
    {
        // The key is rebuilt from the current position, so a rack only finds data saved at exactly
        // this position.
        SerializableVector3 v = new SerializableVector3(transform.position);

        if (SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks == null
            || !SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks.ContainsKey(v))
            return;

        //Turn the key into the location, get the data type and amount of items

        DisplayRackData data = SaveManager.activeSave.levels[SaveManager.activeSceneName].displayRacks[v];

        // Replaces the array with ten empty entries and leaves existing models in place; saved
        // indices must be below ten and within displayPoints.
        displayItems = new WorldItem[10];

        foreach (KeyValuePair<int, string> kvp in data.displays)
        {
            ItemProfile i = DataBase_Manager.WeaponDB.GetItemByName(kvp.Value);
            // Saved weapons without a world model are skipped.
            if (i.worldItem == null)
                continue;
            WorldItem j = Instantiate(i.worldItem, displayPoints[kvp.Key]);
            displayItems[kvp.Key] = j;
            occluder.AddNonFadeable(displayItems[kvp.Key].gameObject);
            //Subscribe to destroy for when removed
            displayItems[kvp.Key].weaponRack = this;
        }
    }
}
