/*
 * Drives a radial edit menu button that deletes the placeable chosen in Radial_EditMenu. Pointer
 * enter and exit toggle the hover animation, the outline and the cursor. DestroyBuildObject clears
 * that visual state, deletes the object, drops the current interaction and closes the radial
 * menus.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildEditButton_Destroy : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject hoverOutline;

    public AudioSource audioSource;
    public AudioClip buttonSelectSound;

    public Animator anim;

    public bool mouseOver;

	// Update is called once per frame
	void Update ()
	{
	}

    public void OnPointerEnter(PointerEventData eventData)
    {

        audioSource.PlayOneShot(buttonSelectSound);
        mouseOver = true;
        anim.SetBool("hover", true);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Click);
        hoverOutline.gameObject.SetActive(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {

        mouseOver = false;
        anim.SetBool("hover", false);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        hoverOutline.gameObject.SetActive(false);
    }

    public void DestroyBuildObject()
    {
        anim.SetBool("hover", false);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        hoverOutline.gameObject.SetActive(false);
        Radial_EditMenu.placeable.Delete();

        if(Radial_EditMenu.placeable == null)
        {
            RefundResources(Radial_EditMenu.placeable);

        }
        InteractionManager.currentInteraction = null;
        RadialMenu_Base.CloseAll();
    }

    /// <summary>
    /// Clears the hover state when the button is hidden, so it starts un-highlighted the next time
    /// it shows; unlike OnPointerExit, it leaves the cursor as it is.
    /// </summary>
    private void OnDisable()
    {
        mouseOver = false;
        anim.SetBool("hover", false);
       
        hoverOutline.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds each cost entry of the item's current style back to the player's resources, with one
    /// AddResource call per entry.
    /// </summary>
    void RefundResources(PlaceableObject item)
    {
        for (int s = 0; s < item.currentStyle.cost.Length; s++)
        {
            Player_ResourceManager.Instance.AddResource(item.currentStyle.cost[s].resource, item.currentStyle.cost[s].amount, true);
        }
    }
}
