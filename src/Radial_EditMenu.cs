/*
 * Edit menu for a placed object. Opening it takes the PlaceableObject from interactionTarget and
 * makes it BuildingEdit's current object and library. It then closes the other menus through the
 * base class and shows one style button per style in the object's library. activeButtons collects
 * the destroy button and the shown style buttons. placeable is static and is cleared on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Radial_EditMenu : RadialMenu_Base
{
    public GameObject destroyButton;
    public BuildEditButton_Style[] styleButtons;
    public List<GameObject> activeButtons;
    public UnityEvent layoutCircle;

    public static PlaceableObject placeable;

    public override void OpenMenu()
    {
        // interactionTarget must be set before opening, and its GameObject needs a
        // PlaceableObject.
        placeable = interactionTarget.GetComponent<PlaceableObject>();
        BuildingEdit.Instance.curObjectConstruct = placeable;
        BuildingEdit.Instance.curObjectLibrary = placeable.styleLibrary;
        // The base call runs first, so the menu is active by the time its buttons are configured.
        base.OpenMenu();
        SetupStyleButtons();
    }

    public void SetupStyleButtons()
    {
        activeButtons.Clear();
        activeButtons.Add(destroyButton);

        for (int i = 0; i < styleButtons.Length; i++)
        {
            styleButtons[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < placeable.styleLibrary.styles.Length; i++)
        {
            activeButtons.Add(styleButtons[i].gameObject);
            styleButtons[i].buildObject = placeable;
            styleButtons[i].gameObject.SetActive(true);
            styleButtons[i].thisStyle = placeable.styleLibrary.styles[i];
            for (int j = 0; j < styleButtons[i].hoverGroup.Length; j++)
            {
                styleButtons[i].hoverGroup[j].SetActive(false);
            }
            styleButtons[i].SetupStyleDetails();
            // Costs are set up against the object's current style.
            styleButtons[i].SetupStyleCost(placeable.currentStyle);
        }
    }
    public void SetupDestroyButton()
    {
        activeButtons.Clear();
        activeButtons.Add(destroyButton);
    }

    private void DestroyBuildObject()
    {
        Stem.SoundManager.Play3D(placeable.currentStyle.placementSound, transform.position);
        // Kept in a local because CloseMenu clears the static field before Delete runs.
        PlaceableObject target = placeable;
        CloseMenu();
        target.Delete();
    }

    public override void CloseMenu()
    {
        placeable = null;
        base.CloseMenu();
    }
}
