/*
 * Drives a clickable UI element that switches between an active and an inactive look, by swapping
 * sprites or tinting its Image, and shows or hides linked objects to match. A left click activates
 * it and, when canToggleOff is set, a second click deactivates it; activating also resets every
 * member of toggleGroup to inactive, giving radio-button behaviour. Awake applies the inactive
 * look unless startActive or ignoreStartActiveState is set, Start applies the active look when
 * startActive is set, and OnEnable can force either state. Hovering shows the hover look only
 * while inactive, but shows hoverObjects in either state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Stem;

public class Toggle_Elements : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler {

    public bool forceOffOnEnable;
    public bool forceONOnEnable;
    public bool canToggleOff;
    public bool startActive;

    public bool usesColours;

    public Sprite activeSprite;
    public Sprite hoverSprite;
    public Sprite inactiveSprite;

    public Color activeColour;
    public Color hoverColour;
    public Color inactiveColour = Color.white;

    public Toggle_Elements[] toggleGroup;

    public GameObject[] toggleObjects;
    public GameObject[] hoverObjects;

    public bool useSound;
    public bool usesAlphaThreshold;

    [SoundID]
    public ID clickSound;

    public UnityEvent onActivate;
    public UnityEvent onDisable;

    public bool isActive;
    public Image thisImage;
    public bool usesSprites = true;
    public bool ignoreStartActiveState;

    void Awake()
    {
        // A reference assigned in the inspector wins; the Image on this object is looked up only
        // when none was set.
        if (!thisImage) {
            thisImage = gameObject.GetComponent<Image>();
        }

        if (usesAlphaThreshold)
        {
            // Pointer hits then count only where the sprite's alpha is at least 0.5, so
            // transparent areas don't react.
            thisImage.alphaHitTestMinimumThreshold = 0.5f;
        }

        if (hoverObjects != null)
        {
            for (int i = 0; i < hoverObjects.Length; i++)
            {
                hoverObjects[i].SetActive(false);
            }
        }

        // With ignoreStartActiveState the saved scene state is kept; otherwise the toggle starts
        // hidden, with the inactive look and isActive false.
        if (!startActive && !ignoreStartActiveState)
        {
            if (toggleObjects != null)
            {
                for (int i = 0; i < toggleObjects.Length; i++)
                {
                    toggleObjects[i].SetActive(false);
                }
            }
            if (usesSprites)
            {
                thisImage.sprite = inactiveSprite;
            }
            else
            {
                thisImage.color = inactiveColour;
            }
            isActive = false;
        }
    }
    /// <summary>
    /// Resolves thisImage only while it is still unset; OnEnable calls it on every enable.
    /// </summary>
    public void SetUp() {
        if (!thisImage)
        {
            thisImage = gameObject.GetComponent<Image>();
        }
    }
    private void OnEnable()
    {
        // forceOffOnEnable wins when both flags are set. Because this goes through Disable or
        // Activate, onDisable or onActivate (and the click sound) fire again on every enable.
        if (forceOffOnEnable) {
            Disable();
        }
        else if (forceONOnEnable) {
            Activate();
        }
        SetUp();
    }
    /// <summary>
    /// Hides hover objects so none stay shown while the element is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (hoverObjects != null)
        {
            for (int i = 0; i < hoverObjects.Length; i++)
            {
                hoverObjects[i].SetActive(false);
            }
        }
    }
    // Use this for initialization
    void Start () {
        // Runs after Awake and OnEnable, so it overrides the inactive look Awake set; it changes
        // state directly, without firing onActivate, playing a sound or resetting toggleGroup.
        if (startActive)
        {
            isActive = true;
            if (toggleObjects != null)
            {
                for (int i = 0; i < toggleObjects.Length; i++)
                {
                    toggleObjects[i].SetActive(true);
                }
            }
            if (usesSprites)
            {
                thisImage.sprite = activeSprite;
            }
            else {
                thisImage.color = activeColour;
            }
        }
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks count. An active toggle ignores clicks unless canToggleOff is set, so a
        // group normally keeps one member active.
        if (eventData.button == PointerEventData.InputButton.Left) {
            if (!isActive)
            {

                Activate();

            }
            else
            {
                if (isActive && canToggleOff)
                {
                    Disable();
                }

            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        // Only an inactive toggle takes the hover look; an active one keeps its active sprite or
        // colour.
        if (!isActive)
        {
            if (usesSprites)
            {
                thisImage.sprite = hoverSprite;
            }
            else
            {
                thisImage.color = hoverColour;
            }
        }
        if (hoverObjects != null)
        {
            for (int i = 0; i < hoverObjects.Length; i++)
            {
                hoverObjects[i].SetActive(true);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isActive)
        {
            if (usesSprites)
            {
                thisImage.sprite = inactiveSprite;
            }
            else
            {
                thisImage.color = inactiveColour;
            }
        }

        if (hoverObjects != null)
        {
            for (int i = 0; i < hoverObjects.Length; i++)
            {
                hoverObjects[i].SetActive(false);
            }
        }
    }

    public void Activate() {

        // The sound plays before the state change and before onActivate listeners run.
        if (useSound) {
            SoundManager.Play(clickSound);
        }

        // isActive is set first, so onActivate listeners already see the toggle as active.
        isActive = true;
        onActivate.Invoke();
        ActivateElements();
    }

    public void Disable()
    {
        // Unlike Activate, no sound plays; listeners already see isActive as false.
        isActive = false;
        onDisable.Invoke();
        DisableElements();
    }

    public void ActivateElements() {
        if (thisImage)
        {
            if (usesSprites)
            {
                thisImage.sprite = activeSprite;
            }
            else
            {
                thisImage.color = activeColour;
            }
        }

        // Group members are reset directly, not through Disable, so their onDisable events don't
        // fire and their hoverObjects stay as they are. toggleGroup is read without a null check,
        // so it needs to be assigned; an empty array is fine.
        for (int i = 0; i < toggleGroup.Length; i++)
        {

            toggleGroup[i].GetComponent<Toggle_Elements>().isActive = false;
            if (toggleGroup[i].thisImage)
            {
                if (toggleGroup[i].usesSprites)
                {
                    toggleGroup[i].thisImage.sprite = toggleGroup[i].GetComponent<Toggle_Elements>().inactiveSprite;
                }
                else
                {
                    toggleGroup[i].thisImage.color = toggleGroup[i].GetComponent<Toggle_Elements>().inactiveColour;
                }
            }

            if (toggleGroup[i].toggleObjects != null)
            {
                for (int q = 0; q < toggleGroup[i].toggleObjects.Length; q++)
                {
                    toggleGroup[i].toggleObjects[q].SetActive(false);
                }
            }
        }
        // Own objects are shown after the group's are hidden, so an object shared with a group
        // member ends up visible.
        if (toggleObjects != null)
        {
            for (int i = 0; i < toggleObjects.Length; i++)
            {
                toggleObjects[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resets only visuals and linked objects; isActive and the events are handled by Disable.
    /// </summary>
    public void DisableElements()
    {
        if (thisImage)
        {
            if (usesSprites)
            {
                thisImage.sprite = inactiveSprite;
            }
            else
            {
                thisImage.color = inactiveColour;
            }
        }
        if (toggleObjects != null)
        {
            for (int i = 0; i < toggleObjects.Length; i++)
            {
                toggleObjects[i].SetActive(false);
            }
        }
        if (hoverObjects != null)
        {
            for (int i = 0; i < hoverObjects.Length; i++)
            {
                hoverObjects[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Changes only the sprite or colour; isActive, linked objects, events and the group are
    /// untouched, so a later pointer exit can replace this look based on isActive.
    /// </summary>
    public void ToggleUIOnly(bool active) {
        if (thisImage)
        {
            if (usesSprites)
            {
                if (active)
                {
                    thisImage.sprite = activeSprite;
                }
                else {
                    thisImage.sprite = inactiveSprite;
                }
            }
            else
            {
                if (active)
                {
                    thisImage.color = activeColour;
                }
                else
                {
                    thisImage.color = inactiveColour;
                }
            }
        }
    }
}
