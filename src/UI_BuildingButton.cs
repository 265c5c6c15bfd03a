/*
 * Represents one placeable construct in the build menu and starts placement when the player clicks
 * it. Hovering fills the shared popup in Player_BuildingController with the current style's name,
 * description and icon, and arms the button if the construct is unlocked and affordable. Update
 * watches the left mouse button: a press on an armed button cancels any running preview, switches
 * the player to the Building state and previews the item. Cost slots belong to the build
 * controller and are rewritten on UI updates, unlocks and hover. ResetUI and OnStateChange clear
 * the pressed state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Stem;

public class UI_BuildingButton : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler

{


    public PlaceableObject item;

    public bool isBuildingItem;
    public Style curStyle;

    public StyleLibrary styleLibrary;
    public Player_BuildingController buildController;
    [HideInInspector]
    public Player_ResourceManager resourceManager;

    public GameObject[] costSlots;
    public Image buildIcon;
    public Image highlightHover;
    

    public Sprite activeSprite;
    public Sprite normalSprite;

    public Toggle thisToggle;

    public objectType thisObjectType;
    public GameObject resourceHolderPrefab;
    public GameObject craftingRequirementHolder;

    public bool mouseOver;
    public bool mouseClicked;
    public bool canBuild;

    public Color32 lockedColor;
    public Color32 whiteColor;

    public GameObject lockedIcon;

    [SoundID]
    public ID grabSound = ID.None;
    [SoundID]
    public ID grabReleaseSound = ID.None;

    public void Start()
    {
        resourceManager = Player_ResourceManager.Instance;

        buildController = Player_BuildingController.Instance;
        // These cost slots come from the build controller, so every button writes into the same
        // set of slot objects.
        costSlots = buildController.costGroupSlots.ToArray();

        highlightHover.enabled = false;

        UpdateCraftingCost();
    }

    public void OnEnable()
    {
        // UpdateCraftingCost indexes ConstructDataBase by styleLibrary, so the refresh waits until
        // one is assigned.
        if (styleLibrary)
        {
            UpdateCraftingCost();
        }

        EventHandler.UpdateUI += UpdateCraftingCost;
        EventHandler.UnlockConstruct += UnlockConstruct;
        EventHandler.StateChange += OnStateChange;
    }

    public void OnDisable()
    {
        // Clearing hover and press state means a re-enabled button ignores clicks until a new
        // hover arms it.
        mouseOver = false;
        EventHandler.UpdateUI -= UpdateCraftingCost;
        EventHandler.UnlockConstruct -= UnlockConstruct;
        EventHandler.StateChange -= OnStateChange;

        highlightHover.enabled = false;
        mouseClicked = false;
    }

    void Update()
    {
        // mouseOver is set only when OnPointerEnter found the construct unlocked and affordable,
        // so this branch runs only on an armed button. Affordability is checked again because
        // resources can change between hover and press.
        if (mouseOver && Cursor_Manager.Instance.currentMouse.leftButton.wasPressedThisFrame)
        {
            //Make sure there is enough materials for requested build slot
            canBuild = CheckIfCanBuild(canBuild);

            if (canBuild == false)
            {
                // A failed check drops the press and returns the player to Grounded.
                mouseClicked = false;
                //Switch to Grounded
                Player.Instance.ChangeState(States.Grounded);
            }
            else
            {
                //If pressed and not currently building, set currently building
                ConstructionPreviewer.conPreviewer.CancelBuild(false);

                // Removing before adding keeps ResetUI subscribed at most once across repeated
                // presses; ResetUI unsubscribes itself when EndBuilding fires.
                EventHandler.EndBuilding -= ResetUI;
                EventHandler.EndBuilding += ResetUI;
                mouseClicked = true;
                SoundManager.Play(grabSound);
                Cursor_Manager.Instance.SetCursor(CursorTypes.GrabClick);
                Player.Instance.ChangeState(States.Building);

                if (ConstructionPreviewer.conPreviewer != null)
                {
                    ConstructionPreviewer.conPreviewer.ActivatePreview(item, curStyle, null);
                }
            }
            
        }
        // On release over the button, the cost display is refreshed and the press is cleared.
        if (Cursor_Manager.Instance.currentMouse.leftButton.wasReleasedThisFrame && mouseOver)
        {
            UpdateCraftingCost();
            SoundManager.Play(grabReleaseSound);
            mouseClicked = false;
        }
    }

    /// <summary>
    /// Ignores its parameter and computes a fresh answer. Outside the editor, building is refused
    /// in caves. Building items use the controller's selected style and other items use style 0,
    /// both taken from the item's own style library.
    /// </summary>
    bool CheckIfCanBuild(bool canBuild)
    {
        if (!Application.isEditor)
        {
            if (SceneUtils.IsCave())
                return false;
        }

        int idx;
        if (isBuildingItem)
        {
            idx = buildController.selectedStyle;
        }
        else
        {
            idx = 0;
        }
        //check to see if resource has enough of the materials needed to build the style
        for (int i = 0; i < item.styleLibrary.styles[idx].cost.Length; i++)
        {
            for (int j = 0; j < resourceManager.resources.Length; j++)
            {
                if(resourceManager.resources[j].resource == item.styleLibrary.styles[idx].cost[i].resource)
                {
                    //If material currency does not have enough of the needed resource, cannot build
                    if(resourceManager.resources[j].amount < item.styleLibrary.styles[idx].cost[i].amount)
                    {
                        return false;
                    }
                }
            }
        }
        //If does have the materials, set it to buildable slot and set UI to match it with materials
        return true;
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Locked constructs show nothing on hover.
        if (DataBase_Manager.ConstructDataBase[styleLibrary])
        {
            canBuild = CheckIfCanBuild(canBuild);

            UpdateCraftingCost();

            buildController.buildingPartPopup.SetActive(true);

            buildController.nameHolder.text = curStyle.name;
            buildController.descriptionHolder.text = curStyle.description;

            buildController.icon.sprite = curStyle.icon;

            //If hover can build and hover exists in current costs, change UI, else do nothing
            if (canBuild)
            {
                mouseOver = true;
                highlightHover.enabled = true;
                
                Cursor_Manager.Instance.SetCursor(CursorTypes.Grab);

            }
        }

    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        highlightHover.enabled = false;
        mouseOver = false;
        // The grab cursor stays while a press is in progress, so moving off the button into
        // placement does not reset it.
        if (!mouseClicked)
        {
            Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        }

        buildController.buildingPartPopup.SetActive(false);
    }

    void UnlockConstruct(string s)
    {
        // The unlocked name is ignored; any unlock triggers a full refresh.
        UpdateCraftingCost();
    }

    void UpdateCraftingCost()
    {
        // Hides all shared cost slots, then shows one slot per cost line of curStyle, with the
        // icon in child 1 and the amount in child 2. Each amount is red when the player is short
        // and yellow when it is affordable, and any short line turns the build icon lockedColor.
        // curStyle may not have more cost lines than there are slots. Locked constructs show only
        // the lock icon.
        buildIcon.color = whiteColor;

        if (DataBase_Manager.ConstructDataBase[styleLibrary])
        {
            lockedIcon.SetActive(false);
            if (costSlots.Length > 0)
            {
                for (int i = 0; i < costSlots.Length; i++)
                {
                    costSlots[i].SetActive(false);
                }

                for (int i = 0; i < curStyle.cost.Length; i++)
                {
                    costSlots[i].gameObject.SetActive(true);
                    costSlots[i].transform.GetChild(1).GetComponent<Image>().sprite = curStyle.cost[i].resource.icon;
                    costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = curStyle.cost[i].amount.ToString();

                    for (int j = 0; j < Player_ResourceManager.Instance.resources.Length; j++)
                    {
                        if (Player_ResourceManager.Instance.resources[j].resource == curStyle.cost[i].resource)
                        {
                            if (Player_ResourceManager.Instance.resources[j].amount < curStyle.cost[i].amount)
                            {
                                //If building is locked, make sysmbol and button have reddish hue
                                buildIcon.color = lockedColor;
                                costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.RedNoCraft];
                            }
                            else
                            {
                                costSlots[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = UIColorLibrary.craftingColors[CraftingColor.YellowCanCraft];
                            }
                        }

                    }

                }
            }
        }
        else
        {
            lockedIcon.SetActive(true);
        }

    }

    void ResetUI()
    {
        // Runs when building ends and removes itself from EndBuilding, so it fires once per press.
        highlightHover.enabled = false;
        mouseClicked = false;
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        EventHandler.EndBuilding -= ResetUI;
    }

    void OnStateChange(States from, States to)
    {
        // Leaving Building by any route clears the highlight and the press.
        if(to != States.Building)
        {
            highlightHover.enabled = false;
            mouseClicked = false;
        }
    }

    public enum objectType 
    {        
        Build,
        Crafting,
        Farming,
        Deco
    }

}
