/*
 * Forwards show and hide requests for one resource's popup to the shared InventoryUI instance.
 */
using UnityEngine;

public class UI_ResourceContainer : MonoBehaviour
{
    public Scriptable_Resource thisResource;

    public void EnableResourcePopUp()
    {
        //reference inventory UI script
        InventoryUI.Instance.UpdateResourcePopUp(thisResource);
    }

    public void DisableResourcePopUp()
    {
        InventoryUI.Instance.DisableResourcePopUp();
    }
}
