/*
 * Owns the build menu. A persistent singleton copies its UI references from buildUI, collects the
 * cost slot objects, and fills four category lists with buttons for the placeables. SetupAllLists
 * first clears each holder, then instantiates a UISlotPrefab per item and fills in the button's
 * item, style, style library and icon. Base and farming buttons use selectedStyle, so calling
 * SetupAllLists again after changing it rebuilds those lists in the new style.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class Player_BuildingController : MonoBehaviour
{
    public static Player_BuildingController Instance { get; private set; }

    [Header("Build Items")]
    public Building_UI buildUI;

    [HideInInspector] public Transform buildListHolder;
    [HideInInspector] public Transform craftListHolder;
    [HideInInspector] public Transform farmingListHolder;
    [HideInInspector] public Transform decoListHolder;

    public GameObject UISlotPrefab;

    public bool checkCanBuild, buildActive;

    public PlaceableObject curbuildItem;
    public PlaceableObject[] baseBuildingItems;
    public PlaceableObject[] craftingItems;
    public PlaceableObject[] farmingItems;
    public PlaceableObject[] decorationItems;
    
    [Header("Sounds")]
    public AudioClip buildSound;
    public AudioClip noBuildSound;

    AudioSource audioSource;


    [Header("Notification Components")]
    [HideInInspector] public Transform notificationHolder, informationHolder;
    public GameObject notificationPrefab;
    public Color redColor;
    GameObject newNotification;



    [Header("Popup Components")]
    [HideInInspector] public GameObject buildingPartPopup;
    public GameObject costGroupParent;
    /// <summary>
    /// Filled in Start from costGroupParent's children, which are appended after any entries set in
    /// the inspector.
    /// </summary>
    public List<GameObject> costGroupSlots;

    [HideInInspector] public TextMeshProUGUI nameHolder;
    [HideInInspector] public TextMeshProUGUI descriptionHolder;
    [HideInInspector] public Image colorBar;
    [HideInInspector] public Image icon;

    /// <summary>
    /// Index into each base and farming item's style list; items with fewer styles are left out of
    /// their list.
    /// </summary>
    public int selectedStyle;
    void Awake()
    {
        // The first controller becomes Instance and survives scene loads; any later copy destroys
        // its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // Has to run first, because the holders and costGroupParent used below are copied from
        // buildUI.
        SetupUIComponents();

        foreach(Transform child in costGroupParent.transform)
        {
            costGroupSlots.Add(child.gameObject);
        }

        // Drops the list's first entry, which is costGroupParent's first child when the serialized
        // list starts empty; throws if the list is empty.
        costGroupSlots.RemoveAt(0);
        SetupAllLists();
    }

    /// <summary>
    /// Can be called again to rebuild the lists; the old buttons are destroyed at the end of the
    /// frame, so old and new buttons exist together briefly.
    /// </summary>
    public void SetupAllLists()
    {
        //foreach child destroy it
        for (int i = 0; i < buildListHolder.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // stay fixed while this loop walks them.
            Destroy(buildListHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < farmingListHolder.childCount; i++)
        {
            Destroy(farmingListHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < craftListHolder.childCount; i++)
        {
            Destroy(craftListHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < decoListHolder.childCount; i++)
        {
            Destroy(decoListHolder.GetChild(i).gameObject);
        }


        //foreach base item, create a list 
        for (int i = 0; i < baseBuildingItems.Length; i++)
        {
            // Base items lacking the selected style are skipped. Farming items get the same
            // check, while crafting and decoration always use style 0.
            if(baseBuildingItems[i] != null && selectedStyle < baseBuildingItems[i].styleLibrary.styles.Length)
            {
                GameObject newSlot = Instantiate(UISlotPrefab, buildListHolder);
                newSlot.GetComponent<UI_BuildingButton>().item = baseBuildingItems[i];
                newSlot.GetComponent<UI_BuildingButton>().curStyle = baseBuildingItems[i].styleLibrary.styles[selectedStyle];
                newSlot.GetComponent<UI_BuildingButton>().styleLibrary = baseBuildingItems[i].styleLibrary;
                // Only base and farming buttons are flagged as building items; crafting and
                // decoration buttons leave isBuildingItem unset.
                newSlot.GetComponent<UI_BuildingButton>().isBuildingItem = true;
                newSlot.GetComponent<UI_BuildingButton>().buildIcon.sprite = baseBuildingItems[i].styleLibrary.styles[selectedStyle].icon;
                newSlot.GetComponent<UI_BuildingButton>().buildIcon.color = Color.white;
            }
        }

        for (int i = 0; i < farmingItems.Length; i++)
        {
            // Example: with selectedStyle 2, a farming item whose library has 2 styles (indices 0
            // and 1) gets no button.
            if(farmingItems[i] != null && selectedStyle < farmingItems[i].styleLibrary.styles.Length)
            {
                GameObject newSlot = Instantiate(UISlotPrefab, farmingListHolder);
                newSlot.GetComponent<UI_BuildingButton>().item = farmingItems[i];
                newSlot.GetComponent<UI_BuildingButton>().curStyle = farmingItems[i].styleLibrary.styles[selectedStyle];
                newSlot.GetComponent<UI_BuildingButton>().isBuildingItem = true;
                newSlot.GetComponent<UI_BuildingButton>().styleLibrary = farmingItems[i].styleLibrary;
                newSlot.GetComponent<UI_BuildingButton>().buildIcon.sprite = farmingItems[i].styleLibrary.styles[selectedStyle].icon;
                newSlot.GetComponent<UI_BuildingButton>().buildIcon.color = Color.white;
            }
        }

        // Crafting entries get no null or style-count check, so each needs a style library with at
        // least one style.
        for (int i = 0; i < craftingItems.Length; i++)
        {
            GameObject newSlot = Instantiate(UISlotPrefab, craftListHolder);
            newSlot.GetComponent<UI_BuildingButton>().item = craftingItems[i];
            newSlot.GetComponent<UI_BuildingButton>().curStyle = craftingItems[i].styleLibrary.styles[0];
            newSlot.GetComponent<UI_BuildingButton>().styleLibrary = craftingItems[i].styleLibrary;
            newSlot.GetComponent<UI_BuildingButton>().buildIcon.sprite = craftingItems[i].styleLibrary.styles[0].icon;
            newSlot.GetComponent<UI_BuildingButton>().buildIcon.color = Color.white;
        }



        // As with crafting, every decoration entry must be non-null and have at least one style.
        for (int i = 0; i < decorationItems.Length; i++)
        {
            GameObject newSlot = Instantiate(UISlotPrefab, decoListHolder);
            newSlot.GetComponent<UI_BuildingButton>().item = decorationItems[i];
            newSlot.GetComponent<UI_BuildingButton>().curStyle = decorationItems[i].styleLibrary.styles[0];
            newSlot.GetComponent<UI_BuildingButton>().styleLibrary = decorationItems[i].styleLibrary;
            newSlot.GetComponent<UI_BuildingButton>().buildIcon.sprite = decorationItems[i].styleLibrary.styles[0].icon;
            newSlot.GetComponent<UI_BuildingButton>().buildIcon.color = Color.white;
        }



    }


    /// <summary>
    /// buildUI must be assigned before Start, because every reference here is read from it.
    /// </summary>
    void SetupUIComponents()
    {
        costGroupParent = buildUI.costGroupParent;
        buildListHolder = buildUI.buildListHolder;
        craftListHolder = buildUI.craftListHolder;
        farmingListHolder = buildUI.farmingListHolder;
        decoListHolder = buildUI.decoListHolder;

        notificationHolder = buildUI.notificationHolder;
        informationHolder = buildUI.informationHolder;

        buildingPartPopup = buildUI.buildingPartPopup;

        costGroupParent = buildUI.costGroupParent;
        nameHolder = buildUI.nameHolder;
        descriptionHolder = buildUI.descriptionHolder;
        colorBar = buildUI.colorBar;
        icon = buildUI.icon;
    }
}
