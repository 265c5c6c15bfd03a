/*
 * Manages an object the player lights once by paying a resource cost, with its lit state kept in a
 * saved bool. Opening the panel is refused once the object is lit. AddResource checks the player's
 * stock, takes the cost a single time and unlocks the light button. Closing the panel after paying
 * lights the object. Lighting fires the onLight event, plays a sound, marks the save state and
 * then shows the lit objects while shutting down the interactable. Start only hides the unlit
 * visuals; it does not call LightWithoutSound for an object that is already lit.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Stem;
using UnityEngine.AI;

public class LightableObject : MonoBehaviour
{
    /// <summary>
    /// Set the first time the cost is paid and never cleared, so the cost is taken at most once per
    /// instance, and CloseUI uses it to decide whether to light.
    /// </summary>
    private bool resroucesAdded;

    public BoolSaveStateObject saveState;

    [SoundID] 
    public ID increase, 
              decrease, 
              stop, 
              open, 
              lightSound;

    public Cost lightCost;

    public Button lightButton;

    public Button addButton;

    public TextMeshProUGUI amountText;

    public Image amountIcon;

    public GameObject litObjects;

    public GameObject uiGroup;

    public InteractableObject interactObj;

    public UnityEvent onLight;

    private void Start()
    {
        if (!saveState)
        {
            // Falls back to a save-state component on the same GameObject when none is assigned.
            saveState = GetComponent<BoolSaveStateObject>(); 
        }

        if (!saveState.state)
        {
            SetupUI();
        }
    }

    private void SetupUI()
    {
        lightButton.interactable = false;
        litObjects.SetActive(false);
        uiGroup.SetActive(false);
        // Shows the required amount, formatted with group separators (1500 becomes "1,500").
        amountText.text = lightCost.amount.ToString("n0");
    }

    public void Light()
    {
        onLight.Invoke();
        SoundManager.Play(lightSound);
        // The state is set before the visuals change so that it is already true even if the later
        // steps are reached through another path.
        saveState.state = true;
        LightWithoutSound();
    }

    public void LightWithoutSound()
    {
        litObjects.SetActive(true);
        // Interaction is ended first; then every interaction collider, the forceOff flag and the
        // component are turned off so that the object cannot be interacted with again.
        interactObj.EndInteraction();
        for (int i = 0; i < interactObj.interactionColliders.Count; i++)
        {
            interactObj.interactionColliders[i].enabled = false;
        }
        interactObj.forceOff = true;
        interactObj.enabled = false;
    }

    public void OpenUI()
    {
        if (saveState && saveState.state)
        {
            return;
        }

        SoundManager.Play(open);
        uiGroup.SetActive(true);
    }


    public void CloseUI()
    {
        uiGroup.SetActive(false);
        if (resroucesAdded && !saveState.state)
        {
            Light();
        }
    }

    public void AddResource()
    {
        // With a cost of 10, holding 7 plays the stop sound, holding 10 or more on the first
        // payment takes 10 and unlocks lighting, and holding 12 after a payment has already been
        // made falls to the final branch and also plays the stop sound.
        if (Player_ResourceManager.Instance.GetResourceAmount(lightCost.resource) == 0 || Player_ResourceManager.Instance.GetResourceAmount(lightCost.resource) < lightCost.amount)
        {
            SoundManager.Play(stop);
            return;
        }
        else if (Player_ResourceManager.Instance.GetResourceAmount(lightCost.resource) >= lightCost.amount && !resroucesAdded)
        {
            SoundManager.Play(increase);
            resroucesAdded = true;
            lightButton.interactable = true;
            amountText.text = lightCost.amount.ToString("n0");
            // Both the text and the icon turn fully opaque white to show that the cost has been
            // met.
            amountText.color = new Color32(255, 255, 255, 255);
            amountIcon.color = new Color32(255, 255, 255, 255);
            Player_ResourceManager.Instance.RemoveResource(lightCost.resource, lightCost.amount);
            addButton.interactable = false;
        }
        else
        {
            SoundManager.Play(stop);
        }
    }
}
