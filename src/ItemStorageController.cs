/*
 * Builds the storage screen: on opening it destroys the old slots and creates one slot per
 * unlocked item for each page's item groups, taken from the weapon database. Clicking a slot opens
 * the shared item popup in single-button mode. Awake hides the canvas and popup, and OpenUI and
 * CloseUI toggle the canvas, sounds and animator together.
 */
using UnityEngine;
using System.Collections.Generic;
using Stem;

public class ItemStorageController : MonoBehaviour, ISlotHandler
{
	public ItemPopupMenu popupMenu;
	public ItemSlot selectedItemScript;
	public bool itemClickedOn;
	public ItemPage[] storagePages;
	public List<ItemSlot> itemSlots = new List<ItemSlot>();
	public Transform[] pageParents;
	public Animator anim;

	public ItemSlot slotPrefab;

	public WeaponDataBase dataBase;

	public GameObject canvasParentGroup;

	[SoundID] public ID openSound;
	[SoundID] public ID closeSound;

	public bool useSlotNumbers;
	public bool UseSlotNumbers => useSlotNumbers;
	public bool useStackAmount;
	public bool UseStackAmount => useStackAmount;
	public SlotSource Source => SlotSource.Storage;

	public AcceptedItemTypes types;
	public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;

	void Awake()
	{
		canvasParentGroup.SetActive(false);
		if (anim != null)
			anim.SetBool("Open", false);
		SetPopup(false);
		canvasParentGroup.transform.rotation = Quaternion.identity;
	}

	public void SetupItemLists()
	{
		// Old slots are destroyed before new ones are added, so reopening does not duplicate
		// items.
		for (int p = 0; p < pageParents.Length; p++)
		{
			for (int c = 0; c < pageParents[p].childCount; c++)
			{
				Destroy(pageParents[p].GetChild(c).gameObject);
			}
		}

		// Each storage page fills the page parent with the same index, so pageParents needs at
		// least as many entries as storagePages.
		for (int p = 0; p < storagePages.Length; p++)
		{

			for (int i = 0; i < storagePages[p].includedItems.Length; i++)
			{
				ItemProfile[] items = dataBase.GetItemsOfType(storagePages[p].includedItems[i]);

				for (int j = 0; j < items.Length; j++)
				{
					SetupWeaponSlot(items[j], pageParents[p]);
				}
			}

		}
	}

	public void OpenUI()
	{
		SetupItemLists();

		canvasParentGroup.SetActive(true);
		SoundManager.Play3D(openSound, transform.position);

		SetPopup(false);

		if (anim != null)
			anim.SetBool("Open", true);
	}

	public void CloseUI()
	{
		// Ends any drag in progress before the canvas is hidden.
		EventHandler.OnEndDrag();

		SoundManager.Play3D(closeSound, transform.position);

		canvasParentGroup.SetActive(false);
		if (anim != null)
			anim.SetBool("Open", false);
	}

	public void SetPopup(bool b)
	{
		popupMenu.gameObject.SetActive(b);
	}

	public void SetupItemSlots()
	{
		
	}

	/// <summary>
	/// The clicked slot is not read; the popup shows the static ItemPopupMenu.selectedItem, which
	/// must already be set.
	/// </summary>
	public void ElementClicked(ItemSlot slot)
	{
		popupMenu.ClearItemSlot();
		popupMenu.OpenMenu();
		popupMenu.DisplaySingleButton();
		SoundManager.Play(ItemPopupMenu.selectedItem.equipSound);
		SetPopup(true);
	}

	public void SetupWeaponSlot(ItemProfile s, Transform t)
	{
		// Locked items get no slot in storage.
		if (!DataBase_Manager.WeaponDataBase[s].unlocked)
			return;

		ItemSlot newSlot = Instantiate(slotPrefab, t);

		newSlot.handler = this;
		newSlot.DisplaySlotNumber(UseSlotNumbers);
		newSlot.DisplayStackCount(UseStackAmount);
		newSlot.SetItem(s);

		newSlot.SetHoverCursor(CursorTypes.Click);

		itemSlots.Add(newSlot);
	}
}

[System.Serializable]
public class ItemPage
{
	public ItemGroup[] includedItems;
}
