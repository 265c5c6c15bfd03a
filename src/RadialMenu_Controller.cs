/*
 * Each frame picks the slice whose anchor is nearest the mouse in screen space and makes it the
 * selected RadialMenu_Button, playing a sound whenever the selection moves. Start builds
 * buttonAnchors from the slices' anchors and selects slice 0 first.
 */
using UnityEngine;

public class RadialMenu_Controller : MonoBehaviour
{
    public RadialMenu_Button[] buttonSlices;
    public RadialMenu_Button selectedButton;
    public Transform[] buttonAnchors;
    public bool subMenuActive;
    public BuildingEdit buildScript;
    float previousDist;
    Vector2 centerPoint;
    Vector2 prevAnchorPosition;
    Vector2 mousePosition;
    Vector2 anchorPosition;
    public AudioSource audioSource;
    public AudioClip sliceSelectSound;
    public Color redColor;

    void Start()
    {
        buildScript = BuildingEdit.Instance;
        previousDist = 10000;
        selectedButton = buttonSlices[0];

        buttonAnchors = new Transform[buttonSlices.Length];
        for (int i = 0; i < buttonSlices.Length; i++)
        {
            buttonAnchors[i] = buttonSlices[i].anchor;
        }
    }

    private void OnEnable()
    {
    }

    // Update is called once per frame
    void Update()
    {
        FindClosestButton();
    }


    /// <summary>
    /// The baseline is the current selection's distance, so only a strictly closer anchor takes
    /// over, and ties keep the current slice. Each closer anchor found in order switches at once;
    /// for example, with the current slice at 50 px and anchors at 40 then 30 px, the selection
    /// switches twice and the sound plays twice in one frame.
    /// </summary>
    void FindClosestButton()
    {
        mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        prevAnchorPosition = Camera.main.WorldToScreenPoint(selectedButton.anchor.position);
        previousDist = (mousePosition - prevAnchorPosition).magnitude;
        for (int i = 0; i < buttonAnchors.Length; i++)
        {
            anchorPosition = Camera.main.WorldToScreenPoint(buttonAnchors[i].transform.position);
            float MousetoSliceDistance = (mousePosition - anchorPosition).magnitude;
            if (MousetoSliceDistance < previousDist)
            {
                DeselectButton();
                previousDist = MousetoSliceDistance;
                selectedButton = buttonSlices[i];
                SelectButton();
            }
        }
    }
    /// <summary>
    /// Pixel distance from the mouse to this menu's centre projected on screen.
    /// </summary>
    public float FindDistanceFromCenter()
    {
        mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        centerPoint = Camera.main.WorldToScreenPoint(transform.position);
        return (mousePosition - centerPoint).magnitude;
    }

    void DeselectButton()
    {
        selectedButton.ButtonDeselect();
    }
    void SelectButton()
    {
        selectedButton.ButtonSelect();
        audioSource.PlayOneShot(sliceSelectSound);
    }
    //Makes the menu close
    public void DeselectMenu()
    {
        // Closing goes through BuildingEdit rather than deactivating this object directly.
        buildScript.CloseEditMenus();
    }
}
