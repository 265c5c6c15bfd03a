/*
 * Applies a toggle's state to its UI: Activate shows or hides the listed objects to match the
 * toggle, swaps the button sprite, and can switch off every toggle under toggleGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_BuildActivate : MonoBehaviour
{

    public bool turnsOffBuilding;
    public bool turnsOffToggleGroup;
    public bool turnsOnBuildingScript;

    public GameObject toggleGroup;
    public GameObject[] activateObjects;

    public Sprite activeSprite;
    public Sprite normalSprite;

    Toggle thisToggle;
    // Use this for initialization
    public void Start()
    {
        
        // Activate reads this cached Toggle, so it must run after Start.
        if (thisToggle == null)
        {
            thisToggle = gameObject.GetComponent<Toggle>();
        }
    }

    public void Activate()
    {
        for (int i = 0; i < activateObjects.Length; i++)
        {
            activateObjects[i].SetActive(thisToggle.isOn);
        }
        if (thisToggle.isOn)
        {
            gameObject.GetComponent<Image>().sprite = activeSprite;
        }
        else if (!thisToggle.isOn)
        {
            gameObject.GetComponent<Image>().sprite = normalSprite;
        }

        if (turnsOffToggleGroup)
        {
            // Every child of toggleGroup must carry a Toggle; setting isOn through the property
            // also raises each toggle's value-changed event.
            for (int i = 0; i < toggleGroup.transform.childCount; i++)
            {
                toggleGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
        }
    }

}
