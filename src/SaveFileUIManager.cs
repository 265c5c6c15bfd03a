using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveFileUIManager : MonoBehaviour
{
    public List<SaveSlot> slots = new List<SaveSlot>();

    public TimeData tData;

    public MainMenu menu;

    //Custom sprites for this build
    public SaveSlot slotPrefab;
    public Transform slotParent;
    public Sprite[] levelSpriteBanners;

    /// <summary>
    /// Called when this scripts instance is being loaded.
    /// </summary>
    void Awake()
    {
        CreateSlots();
        SetUpSlots();
    }
    
    /// <summary>
    /// EventHandler for save file deletion.
    /// This will refresh the Save File UI
    /// </summary>
    void OnEnable()
    {
        EventHandler.SaveFileDeleted += SetUpSlots;
    }
    
    /// <summary>
    /// Unsubscribe from event
    /// </summary>
    void OnDisable()
    {
        EventHandler.SaveFileDeleted -= SetUpSlots;
    }

    /// <summary>
    /// Create AND/OR deactivate save slots. DOES NOT assign save files to a slot, just initilizes this class if necessary.
    /// </summary>
    private void CreateSlots()
    {
        // Slots already present in the list are reused, and new ones are only instantiated for the
        // missing indices.
        for (int i = 0; i < SaveManager.maxSaves; i++)
        {
            // Adds at most one slot per pass, which is enough because the list grows in step with
            // i.
            if (slots.Count == i)
            {
                SaveSlot newSlot = Instantiate(slotPrefab, slotParent);
                slots.Add(newSlot);
            }
            slots[i].menu = menu;
            slots[i].number = i;
            slots[i].uiManager = this;
        }
    }

    /// <summary>
    /// Deletes all save slots then assigns the current existing save files to a slot
    /// </summary>
    public void SetUpSlots()
    {
        // Every slot is cleared and hidden first so a deleted save leaves no stale entry behind.
        foreach(SaveSlot slot in slots)
        {
            slot.ResetSlot();
            slot.gameObject.SetActive(false);
        }
        
        //update slot info based on save files. Also deactivate unused slots
        for(int i = 0; i < SaveManager.saveFiles.Count; i++)
        {
            // Assumes there are no more save files than slots, which holds while saveFiles.Count
            // is at most maxSaves.
            slots[i].Setup(SaveManager.saveFiles[i]);
            slots[i].gameObject.SetActive(true);
        }
        
        //show a new 'slot' if maxSaves hasn't been reached
        if(SaveManager.saveFiles.Count < slots.Count)
        {
            // The first unused slot is left active, showing as an empty slot for a new game; when
            // every slot is full, none is added.
            slots[SaveManager.saveFiles.Count].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the local app folder for the local build
    /// </summary>
    public void OpenFilesLocation()
    {
        // Opens the folder through a file URL, using the platform's default handler.
        Application.OpenURL("file:///" + SaveManager.GetBaseSaveFolder());
    }
}
