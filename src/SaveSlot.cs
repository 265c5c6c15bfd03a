/*
 * Drives one save slot in the main menu. A slot shows either an empty panel with a name field, or
 * an existing save's world name, in-game time, level banner and coin count. Setup binds a
 * SaveFile, and a null file leaves the panels as they are; ResetSlot clears the slot. The create,
 * delete and play handlers pass the slot's number to SaveManager and then switch the panels.
 * ValidateName checks the typed name on every edit. It enables the create button only for a
 * non-empty name made of allowed characters that no loaded save already uses.
 */
using SaveManagement;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveSlot : MonoBehaviour
{
    public TextMeshProUGUI saveName;
    public TextMeshProUGUI saveInfo;
    public TextMeshProUGUI coins;
    public TMP_InputField input;
    public GameObject acceptGroup;
    public Button deleteButton;
    public Button playButton;
    public Button createButton;
    public Image levelBanner;
    public TextMeshProUGUI nameWarning;

    public GameObject activeSlot;
    public GameObject emptySlot;

    [HideInInspector] public MainMenu menu;
    /// <summary>
    /// Slot index passed to SaveManager when creating, deleting and activating a save; it is
    /// assigned from outside.
    /// </summary>
    [HideInInspector] public int number;

    [HideInInspector]public SaveFile file;
    [HideInInspector]public SaveFileUIManager uiManager;

    private void Awake()
    {
        nameWarning.gameObject.SetActive(false);
        createButton.interactable = false;
    }

    public void Setup(SaveFile f)
    {
        file = f;
        acceptGroup.SetActive(false);
        if (file != null)
        {
            emptySlot.SetActive(false);
            activeSlot.SetActive(true);
            PopulateUI();
        }
    }

    public void ResetSlot()
    {
        file = null;
        emptySlot.SetActive(true);
        acceptGroup.SetActive(false);
        activeSlot.SetActive(false);
    }

    public void CreateNewSave()
    {
        SaveManager.CreateNewSave(number, input.text);
        menu.NewSave();
        emptySlot.SetActive(false);
        activeSlot.SetActive(true);

        // Takes the last entry of SaveManager.saveFiles as the new save, so it expects
        // CreateNewSave to have appended it to that list.
        file = SaveManager.saveFiles[SaveManager.saveFiles.Count - 1];

        Setup(file);
        PopulateUI();
    }

    public void DeleteSave()
    {
        
        // Must come before file is nulled below, because it reads file.fileName.
        Debug.Log("Delete Save Slot UI Clicked: " + file.fileName);
        file = null;
        activeSlot.SetActive(false);
        emptySlot.SetActive(true);
       
        SaveManager.DeleteSave(number);
    }

    public void PlaySave()
    {
        SaveManager.SetActiveSaveFile(number);
        menu.StartGame(false);
        
    }
	
	private void PopulateUI()
    {
        saveName.text = file.worldName;
        SetTimeUI();
        SetLevelBanner();
        SetCoins();
	}
	
	private void SetTimeUI()
    {
        string s1 = file.time.GetFormatHourString(false);
        // Displays the stored values one-based: a stored day 0, month 2, year 0 appears as "Day 1,
        // Month 3, Year 1".
        string s2 = string.Format("Day {0}, Month {1}, Year {2}", file.time.day + 1, file.time.month + 1, file.time.year + 1);
        saveInfo.text = string.Format("<b>{0} \n</b><size=15>{1}", s1, s2);
    }

    private void SetLevelBanner()
    {
        // Banners are indexed from scene 3, so scene 3 uses banner 0 and scene 5 uses banner 2.
        // Scenes below 3 or past the array's end keep the current sprite.
        int i = file.scene - 3;

        if (i < 0 || i >= uiManager.levelSpriteBanners.Length) return;

        levelBanner.sprite = uiManager.levelSpriteBanners[i];
    }

    private void SetCoins()
    {
        // Shows the first resource, in the dictionary's enumeration order, whose key contains
        // "Coins"; if none matches, it falls back to "0".
        foreach(string s in file.playerData.resources.Keys)
        {
            if (s.Contains("Coins"))
            {
                coins.text = file.playerData.resources[s].ToString();
                return;
            }
        }

        coins.text = "0";

    }

    /// <summary>
    /// The int argument is ignored; a non-empty input enables the button, and this method never
    /// disables it.
    /// </summary>
    public void EnableCreateSaveButton(int i)
    {
        if (!string.IsNullOrEmpty(input.text))
        {
            createButton.interactable = true;
        }
    }

    public void ValidateName()
    {
        nameWarning.gameObject.SetActive(false);
        createButton.interactable = false;

        // Only letters, digits, space, underscore and hyphen are allowed. An empty name passes
        // this check and is handled by the final test.
        if (input.text.Any(ch => !char.IsLetterOrDigit(ch) && ch != ' ' && ch != '_' && ch !='-'))
        {
            ShowNameWarning("Invalid Character(s)");
            return;
        }

        // The name comparison is exact and case-sensitive, and null entries in the save list are
        // skipped.
        foreach (SaveFile file in SaveManager.saveFiles)
        {
            if (file == null) continue;
            if (file.worldName == input.text)
            {
                ShowNameWarning("Name Taken");
                return;
            }
        }

        if (!string.IsNullOrEmpty(input.text))
        {
            createButton.interactable = true;
        }
    }

    private void ShowNameWarning(string warning)
    {
        nameWarning.text = warning;
        nameWarning.gameObject.SetActive(true);
    }
}
