/*
 * Makes a quest item clickable in the world, lighting an outline on hover and toggling an info
 * panel on click. QuestObj_Trigger sets canInteract while the player is near. PickUp records
 * collection on the Scriptable_QuestItem asset, so later loads of the item destroy it in Start.
 */
using UnityEngine;

public class QuestObj_Item : MonoBehaviour
{
    [Header("Variables")]
    public bool canInteract;
    public bool mouseOver;
    public bool canvasActive;
    public bool startOff;
    public bool switchBool;

    public bool destroyOnPickup;
    public bool autoTurnOn;

    [Header("Item Components")]
    public Scriptable_QuestItem thisItem;
    public GameObject canvasGroup;
    public GameObject outlineObject;

    [Header("Audio Components")]
    public AudioClip selectSound;
    public AudioSource audioSource;



    private void Start()
    {
        // Removes the whole parent object, not just this one, for items already collected.
        if (thisItem.collected == true)
        {
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

   
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && mouseOver && canInteract == true && startOff == false)
        {
            // An open panel always closes; otherwise the select sound plays and flipping
            // switchBool decides whether the panel opens.
            if (canvasGroup.activeSelf == true)
            {
                switchBool = false;
                canvasGroup.SetActive(false);
                canvasActive = false;
            }
            else
            {
                if (selectSound != null)
                {
                    audioSource.PlayOneShot(selectSound);
                }
                switchBool = !switchBool;
                canvasGroup.SetActive(switchBool);
                canvasActive = switchBool;
            }
        }

        // Out of range, the outline and panel are forced off every frame.
        if (canInteract == false)
        {
            outlineObject.SetActive(false);
            canvasGroup.SetActive(false);
        }
    }

    public void PickUp()
    {
        thisItem.collected = true;
        Destroy(gameObject.transform.parent.gameObject);
    }



    private void OnMouseEnter()
    {
        mouseOver = true;

        if (canInteract == true)
        {
            outlineObject.SetActive(true);
        }
    }

    private void OnMouseExit()
    {
        mouseOver = false;

        // The outline stays lit while the panel is open, even after the cursor leaves.
        if (canvasGroup.activeSelf == false)
        {
            outlineObject.SetActive(false);
        }
    }
}
