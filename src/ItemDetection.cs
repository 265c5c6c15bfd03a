/*
 * Trigger zone under a storage container or crafting table that forwards pickup items entering it.
 * Start reads the parent's tag once and caches the matching component from the parents. Trigger
 * events then route objects tagged PickupItem to Storage.AddItem or CraftingObject.AddObject. Only
 * storage is told when items leave.
 */
using UnityEngine;

public class ItemDetection : MonoBehaviour
{
    public GameObject parentObject;
    public string currentParent;
    CraftingObject craftingObjectScript;
    Storage storageObjectScript;

    void Start()
    {
        parentObject = transform.parent.gameObject;
        // The tag is cached here, so retagging the parent later does not change the routing.
        currentParent = parentObject.tag.ToString();

        if(parentObject.gameObject.tag == "Storage")
        {
            storageObjectScript = GetComponentInParent<Storage>();
        }

        if (parentObject.gameObject.tag == "CraftingTable")
        {
            craftingObjectScript = GetComponentInParent<CraftingObject>();

        }
    }

    private void OnTriggerEnter(Collider otherCol)
    {
        if (otherCol.gameObject.tag == "PickupItem" && currentParent == "Storage")
        {
            storageObjectScript.AddItem(otherCol.gameObject);
        }

        if (otherCol.gameObject.tag == "PickupItem" && currentParent == "CraftingTable")
        {
            craftingObjectScript.AddObject(otherCol.gameObject);
        }
    }

    private void OnTriggerExit(Collider otherCol)
    {
        if(otherCol.gameObject.tag == "PickupItem" && currentParent == "Storage")
        {
            storageObjectScript.RemoveItem(otherCol.gameObject);
        }
    }

}
