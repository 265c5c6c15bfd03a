/*
 * Connects the building menu to Player_BuildingController. Picking a style in the dropdown stores
 * its index as the selected style, rebuilds every build list and plays that style's sound.
 * ClickSound plays a generic click for menu buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;
using UnityEngine.SceneManagement;

public class Building_UI : MonoBehaviour
{

    [Header("Building Lists")]
    public Transform buildListHolder;
    public Transform craftListHolder;
    public Transform farmingListHolder;
    public Transform decoListHolder;

    [Header("Info Holders")]
    public Transform notificationHolder;
    public Transform informationHolder;

    [Header("Popup Components")]
    public GameObject buildingPartPopup;
    public GameObject costGroupParent;
    public TextMeshProUGUI nameHolder;
    public TextMeshProUGUI descriptionHolder;
    public Image colorBar;
    public Image icon;


    private Player_BuildingController buildingController;
    public TMP_Dropdown styleDropdown;
    [SoundID] public ID woodSound;
    [SoundID] public ID stoneSound;
    [SoundID] public ID ornateSound = ID.None;
    [SoundID] public ID clickSound = ID.None;

    private void Awake()
    {
        // Read once in Awake, so the controller singleton must already exist when this component
        // wakes.
        buildingController = Player_BuildingController.Instance;

    }

    public void UpdateBuildList()
    {
        // The style index is stored before SetupAllLists so that the rebuilt lists use the new
        // style. Indices 0, 1 and 2 play the wood, stone and ornate sounds; any other index
        // rebuilds the lists with no sound.
        buildingController.selectedStyle = styleDropdown.value;
        buildingController.SetupAllLists();
        if(styleDropdown.value == 0)
        {
            SoundManager.Play(woodSound);
        }
        else if (styleDropdown.value == 1)
        {
            SoundManager.Play(stoneSound);
        }
        else if(styleDropdown.value == 2)
        {
            SoundManager.Play(ornateSound);
        }
    }

    public void ClickSound()
    {
        SoundManager.Play(clickSound);
    }
}
