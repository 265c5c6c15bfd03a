/*
 * Lets a displayed world item be selected into the item popup, and removes the item from its
 * weapon rack when disabled.
 */
using UnityEngine;
using Cinemachine;

using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Stem;


public class WorldItem : MonoBehaviour
{
    public ItemProfile thisItem;
    public WeaponRackController weaponRack;
    public Vendor vendor;

    void OnEnable()
    {
        EventHandler.AfterEquip += CloseMenu;
    }

    void OnDisable()
    {
        EventHandler.AfterEquip -= CloseMenu;
        
        if (weaponRack)
        {
            weaponRack.RemoveDisplayedItem(this.gameObject);
        }

    }

    public void Awake()
    {
    }

    public void Selectitem()
    {
        if (thisItem == null)
        {
            print("world item null");
        }
        // Sets the popup's static selected item, plays the item's equip sound and raises the
        // garbage-collection event.
        ItemPopupMenu.selectedItem = thisItem;
        SoundManager.Play(thisItem.equipSound);
        EventHandler.OnTryCollectGarbage();
    }

    private void CloseMenu(ItemProfile i)
    {
    }
}
