/*
 * A world pickup that reveals a weapon profile. On Start it removes itself and its destroyOnLoad
 * objects if the database already marks the item unlocked. Otherwise it tints its outline by the
 * item's set, optionally hides itself and fires onEnable. Selecting it stores the item for the
 * popup menu and unlocks it while still locked. The AfterEquip handler is subscribed only while
 * enabled, and once this same item is equipped it ends the interaction and optionally destroys the
 * pickup.
 */
using AmazingAssets.TerrainToMesh;
using UnityEngine;
using UnityEngine.Events;

public class DiscoverItem : MonoBehaviour
{
 
    public bool disableOnStart;
    public Stem.ID unlockSound;

    public UnityEngine.GameObject[] destroyOnLoad;

    private void OnEnable()
    {
        EventHandler.AfterEquip += CloseMenu;
    }

    private void OnDisable()
    {
        EventHandler.AfterEquip -= CloseMenu;
    }

    public RadialMenuType requestedMenu = RadialMenuType.ItemPopup;
    public RadialMenu_Base targetMenu
    {
        get { return RadialMenu_Base.radialMenus[requestedMenu]; }
    }

    public ItemProfile thisItem;

    public bool destroyOnPickup;

    public UnityEngine.Events.UnityEvent onEnable;

    public void Start()
    {
        if(DataBase_Manager.WeaponDataBase.ContainsKey(thisItem))
        {
            if (DataBase_Manager.WeaponDataBase[thisItem].unlocked)
            {
                GameObject.Destroy(gameObject);
                for (int i = 0; i < destroyOnLoad.Length; i++)
                {
                    GameObject.Destroy(destroyOnLoad[i]);
                }
                return;
            }
        }
      
        
        // Items that are absent from the database also reach this line; it assumes a
        // HighlightEffect on the same object.
        GetComponent<HighlightPlus.HighlightEffect>().outlineColor = UIColorLibrary.weaponSetColors[thisItem.itemSet];


        if (disableOnStart)
        {
            gameObject.SetActive(false);
        }

        onEnable.Invoke();
    }

    public void Selectitem()
    {
        ItemPopupMenu.selectedItem = thisItem;
        // Items missing from WeaponDataBase have nothing to unlock here.
        if(DataBase_Manager.WeaponDataBase.ContainsKey(thisItem) && !DataBase_Manager.WeaponDataBase[thisItem].unlocked)
        {
            (targetMenu as ItemPopupMenu).UnlockWeapon();
        }
    }


    void CloseMenu(ItemProfile i)
    {

        if (i == thisItem)
        {
            GetComponent<InteractableObject>().EndInteraction();


            if (destroyOnPickup)
            {
                Destroy(gameObject);
            }
        }
       



    }
}
