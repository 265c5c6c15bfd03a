/*
 * Shows and hides groups of UI objects on hover or through explicit calls, optionally within a
 * myToggleGroup that tracks one current element. Hover shows toggleObjects and hides
 * turnOffObjects, and leaving reverses both. Activate and Disable also fire their UnityEvents and
 * play toggleSound, while ForceActivate and ForceDisable only change visibility.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToggleElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public bool startActive;

    public bool usesToggleKey;

    public bool usesToggleGroup;
    public bool clickToggle;
    
    public GameObject[] toggleObjects;

    public GameObject[] turnOffObjects;

    public AudioClip toggleSound;
    public AudioSource audioSource;
    
    public KeyCode toggleKey;

    public myToggleGroup toggleGroupScript;

    public UnityEngine.Events.UnityEvent onActivate;
    public UnityEngine.Events.UnityEvent onDisable;

    // Use this for initialization
    void Start () {

        // Only toggleObjects take startActive; turnOffObjects are left as they are.
        for (int i = 0; i < toggleObjects.Length; ++i)
            toggleObjects[i].SetActive(startActive);	
	}
	
	// Update is called once per frame
	void Update () {
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover does nothing when clickToggle or usesToggleKey is set, or when a group is used
        // without toggleGroupScript.
        if (!clickToggle)
        {
            if (!usesToggleKey && !usesToggleGroup)
            {
                for (int i = 0; i < toggleObjects.Length; ++i)
                    toggleObjects[i].SetActive(true);

                for (int i = 0; i < turnOffObjects.Length; ++i)
                    turnOffObjects[i].SetActive(false);

            }
        
            else if (!usesToggleKey && usesToggleGroup)
            {

                if (toggleGroupScript != null)
                {
                    // The previously current element's objects are hidden first, so hovering a new
                    // element closes the last one.
                    if (toggleGroupScript.curToggleGroup != null)
                    {
                        for (int i = 0; i < toggleGroupScript.curToggleGroup.toggleObjects.Length; ++i)
                            toggleGroupScript.curToggleGroup.toggleObjects[i].SetActive(false);
                    }

                    for (int i = 0; i < toggleObjects.Length; ++i)
                        toggleObjects[i].SetActive(true);

                    for (int i = 0; i < turnOffObjects.Length; ++i)
                        turnOffObjects[i].SetActive(false);

                    toggleGroupScript.curToggleGroup = this;
                    for (int i = 0; i < toggleGroupScript.curToggleGroup.toggleObjects.Length; ++i)
                        toggleGroupScript.curToggleGroup.toggleObjects[i].SetActive(true);
                }
            }

        }
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		// This runs regardless of clickToggle and usesToggleGroup, so objects shown by Activate
		// are hidden too when the pointer leaves, unless usesToggleKey is set.
		if (!usesToggleKey)
		{
			for (int i = 0; i < toggleObjects.Length; ++i)
				toggleObjects[i].SetActive(false);
			
			for (int i = 0; i < turnOffObjects.Length; ++i)
				turnOffObjects[i].SetActive(true);
		}
	}

    public void Activate()
    {
        onActivate.Invoke();
        // Activate makes this element current but, unlike hover, leaves the previous element's
        // objects showing.
        if(usesToggleGroup)
            toggleGroupScript.curToggleGroup = this;
        for (int i = 0; i < toggleObjects.Length; ++i)
            toggleObjects[i].SetActive(true);
        // The sound plays only when a clip is set, and audioSource must then be assigned.
        if (toggleSound != null)
            audioSource.PlayOneShot(toggleSound);
    }

    public void Disable()
    {
        onDisable.Invoke();
        if (toggleSound != null)
            audioSource.PlayOneShot(toggleSound);
        for (int i = 0; i < toggleObjects.Length; ++i)
            toggleObjects[i].SetActive(false);

    }
        
    public void ForceActivate()
    {
        for (int i = 0; i < toggleObjects.Length; ++i)
            toggleObjects[i].SetActive(true);
    }

    public void ForceDisable()
    {
        for (int i = 0; i < toggleObjects.Length; ++i)
            toggleObjects[i].SetActive(false);
    }

}
