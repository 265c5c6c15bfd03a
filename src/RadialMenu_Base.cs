using System.Collections.Generic;
using UnityEngine;

public enum RadialMenuType { None, Edit, Paint, ItemPopup, UseOther, OneShot, ChangeCursor, Harvest, Plant}

public abstract class RadialMenu_Base : MonoBehaviour
{
    /// <summary>
    /// Static registry shared by every menu, holding one entry per menu type. It is not cleared
    /// when menus are destroyed.
    /// </summary>
    public static Dictionary<RadialMenuType, RadialMenu_Base> radialMenus = new Dictionary<RadialMenuType, RadialMenu_Base>();

    [SerializeField]
    private RadialMenuType menuType;
    public InteractableObject interactionTarget;

    /// <summary>
    /// Closes all Menus present in the radialMenus Dictionary
    /// </summary>
    public static void CloseAll()
    {
        foreach (KeyValuePair<RadialMenuType, RadialMenu_Base> RMB in radialMenus)
        {
            RMB.Value.gameObject.SetActive(false);
        }
    }

    protected virtual void Awake()
    {
        //Add itself to the Dict if it's not there
        if (!radialMenus.ContainsKey(menuType) || radialMenus[menuType] == null)
        {
            // A second menu of the same type is registered only once the first is destroyed (a level's
            // menu after the main menu), so CloseAll and lookups miss it while the first lives.
            radialMenus[menuType] = this;
        }
        //Disable use or visibility until called
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Closes other menus and reenables itself
    /// </summary>
    public virtual void OpenMenu()
    {
        // Only one radial menu is open at a time.
        CloseAll();
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Marks the click as handled by the UI and disables itself
    /// </summary>
    public virtual void CloseMenu()
    {
        // Flags the click as used by the UI so the mouse scheme does not also treat it as a world
        // click.
        MouseBasedScheme.clickedOnUI = true;
        gameObject.SetActive(false);
    }

    public void MoveTo(Vector3 targetPosition)
    {
        // Moves the root of the whole hierarchy, not just this menu.
        transform.root.position = targetPosition;
    }
    public void MoveTo(Transform target)
    {
        MoveTo(target.position);
    }
}
