/*
 * Runs edit mode for placed objects: the F key, TurnOnEdit or TurnOffEdit toggle it, and while it
 * is on, each frame raycasts from the mouse, highlights the placeable under it and opens the
 * radial edit menu on click. curBuildObject, curObjectConstruct and objectSelected carry the hover
 * and selection between frames; once objectSelected is set, hovering stops changing the object
 * until CloseEditMenus clears it. The style and skin buttons change the current object and deduct
 * their resource costs. One instance survives scene loads through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingEdit : MonoBehaviour
{
    public LayerMask editMask;
    public bool buildEditActive;
    public bool objectSelected;
    public bool updatedObj;
    public GameObject curBuildObject;
    private GameObject mouseOverObject;
    public StyleLibrary curObjectLibrary;
    public PlaceableObject curObjectConstruct;
    #region mouseVars
    public LayerMask raycastLayer;
    public GameObject editUIGroup;
    public GameObject buildUIGroup;
    private RaycastHit mouseHit;
    private Ray camRay;
    #endregion

    public Toggle_Elements toggleScript;

    public GameObject canvasHolder;
    public GameObject editUI;
    public GameObject paintUI;

    public AudioSource audioSource;
    public AudioClip toggleSound;
    public static BuildingEdit Instance { get; private set; }
    /// <summary>
    /// The first instance is kept across scene loads and later duplicates are destroyed; Destroy
    /// takes effect at the end of the frame, so even a duplicate still hides its editUIGroup.
    /// </summary>
    void Awake()
    {
        Debug.LogFormat("My Name is: {0}", this.name);
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        editUIGroup.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {
        // The build UI follows the BeginBuilding and EndBuilding events and starts hidden; the
        // Edit and Paint radial menus must already be registered in RadialMenu_Base.radialMenus
        // when Start runs.
        EventHandler.BeginBuilding += EnableBuildUI;
        EventHandler.EndBuilding += DisableBuildUI;
        DisableBuildUI();
        editUI = RadialMenu_Base.radialMenus[RadialMenuType.Edit].gameObject;
        paintUI = RadialMenu_Base.radialMenus[RadialMenuType.Paint].gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("f"))
        {
            Debug.Log("F-Down");
            // The toggle is ignored while building or taking a screenshot, in screenshot mode or
            // while paused, and the sound plays only when the toggle goes through.
            if (Player.Instance.currentState.state == States.Building || Player.Instance.currentState.state == States.Screenshot) return;
            if (ScreenshotMode.Instance.screenshotModeActive) return;
            if (PauseMenu.Instance.pauseMenuActive) return;

            audioSource.PlayOneShot(toggleSound);
            buildEditActive = !buildEditActive;
            
            if (!buildEditActive)
            {
                editUIGroup.SetActive(false);
                CloseEditMenus();
            }
            else
            {
                editUIGroup.SetActive(true);
            }
        }
        if (buildEditActive)
        {
            // Escape leaves edit mode and closes the menus, and also disables toggleScript when
            // one is assigned.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                buildEditActive = false;
                CloseEditMenus();
                if (toggleScript)
                    toggleScript.Disable();
            }
            // Hover updates only when nothing is selected and updatedObj is false, so an open menu
            // keeps its object even when the mouse moves elsewhere.
            if (MouseOverBuildObject() && !objectSelected && !updatedObj)
            {
                HoverBuildObject();
                if (Input.GetMouseButtonDown(0))
                {
                    if (curObjectLibrary.type != ConstructType.Decoration && curObjectLibrary.type != ConstructType.Farm && curObjectLibrary.type != ConstructType.Plant)
                    {
                        OpenEditMenu();
                    }
                    else
                    {
                        OpenEditMenu();
                    }

                }
            }
            // Any left-button release schedules CloseEditMenus 0.1 seconds later through
            // DelayDeselect, which is started by name.
            if (Input.GetMouseButtonUp(0))
            {
                StartCoroutine("DelayDeselect");
            }
        }
    }

    /// <summary>
    /// Casts up to 200 units on raycastLayer, and ground-plane hits never count. A collider with
    /// PlaceableMesh counts, and curBuildObject becomes that collider's parent, which
    /// HoverBuildObject then expects to carry the PlaceableObject.
    /// </summary>
    bool MouseOverBuildObject()
    {
        camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(camRay, out mouseHit, 200, raycastLayer))
        {
            if (mouseHit.collider.gameObject.layer == LayerMask.NameToLayer("PlayerGroundPlane")) return false;
            if (mouseHit.collider.gameObject.GetComponent<PlaceableMesh> () != null)
            {
                // Moving onto a different object while nothing is selected ends edit mode on the
                // previous one and clears its highlight.
                if (curBuildObject != null && mouseHit.collider.gameObject != curBuildObject && objectSelected == false)
                {
                    updatedObj = false;
                    curObjectConstruct.EndEditMode();
                    if (curObjectConstruct.iObj)
                    {
                        curObjectConstruct.iObj.Highlight(false);
                    }
                }
                curBuildObject = mouseHit.collider.transform.parent.gameObject;
                return true;
            }
            if (curObjectConstruct && curObjectConstruct.iObj)
            {
                curObjectConstruct.iObj.Highlight(false);
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Runs every frame the mouse stays over an object, fetching its PlaceableObject and style
    /// library again and putting it into edit style.
    /// </summary>
    public void HoverBuildObject()
    {
        Cursor.SetCursor(Cursor_Manager.Instance.cursor[2], Vector2.zero, CursorMode.Auto);
        curObjectConstruct = curBuildObject.GetComponent<PlaceableObject>();
        if (curObjectConstruct.iObj)
        {
            curObjectConstruct.iObj.Highlight(true);
        }
        curObjectLibrary = curObjectConstruct.styleLibrary;
        curObjectConstruct.SetEditStyle();
    }

    /// <summary>
    /// Setting objectSelected freezes hovering until CloseEditMenus runs; the static
    /// Radial_EditMenu.placeable is assigned before the style buttons are set up, and the menu
    /// moves to the object's position.
    /// </summary>
    public void OpenEditMenu()
    {
        Cursor.SetCursor(Cursor_Manager.Instance.cursor[8], Vector2.zero, CursorMode.Auto);
        objectSelected = true;
        var rm = editUI.GetComponent<Radial_EditMenu>();
        Radial_EditMenu.placeable = curObjectConstruct;
        rm.SetupStyleButtons();
        RadialMenu_Base.radialMenus[RadialMenuType.Edit].MoveTo(curBuildObject.transform.position);
        editUI.SetActive(true);
    }

    public void OpenDestroyMenu()
    {
        // The Building state also makes Update ignore the F key until the state changes, e.g.
        // through CloseMenus.
        Player.Instance.ChangeState(States.Building);
        objectSelected = true;
        var rm = editUI.GetComponent<Radial_EditMenu>();
        rm.SetupDestroyButton();
        RadialMenu_Base.radialMenus[RadialMenuType.Edit].MoveTo(curBuildObject.transform.position);
        editUI.SetActive(true);
       
    }

    public void OpenPaintMenu()
    {
    }

    public void CloseMenus()
    {
        Player.Instance.ChangeState(States.Grounded);
        editUI.SetActive(false);
    }

    IEnumerator DelayDeselect()
    {
        yield return new WaitForSeconds(0.1f);
        // We moved off of the object - we need to deselect and reset several settings.
        CloseEditMenus();
    }
    public void CloseEditMenus()
    {
        if (curObjectConstruct != null)
        {
            if (curObjectConstruct.iObj)
            {
                curObjectConstruct.iObj.Highlight(false);
            }
            curObjectConstruct.EndEditMode();
        }
    
        RadialMenu_Base.CloseAll();
        // Clearing objectSelected lets hovering pick objects again on the next frame.
        objectSelected = false;
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
    }

    #region Button Funcs
    /// <summary>
    /// Each cost entry of the style is removed from the player's resources in turn; with payCost
    /// false the style is applied without cost.
    /// </summary>
    public void UpdateStyle(Style style, bool payCost = true)
    {
        curObjectConstruct.SetStyle(style);

        if (payCost)
        {
            for (int i = 0; i < style.cost.Length; i++)
            {
                var c = style.cost[i];
                Player_ResourceManager.Instance.RemoveResource(c.resource, c.amount, false, true);
            }
        }
    }
    public void UpdateSkin(Skin skin, bool payCost = true)
    {
        curObjectConstruct.SetSkin(skin);

        if (payCost)
        {
            Player_ResourceManager.Instance.RemoveResource(skin.cost.resource, skin.cost.amount, false, true);
        }
    }
    #endregion
    /// <summary>
    /// Does the same as switching on with F, but skips the state, screenshot and pause checks and
    /// sets the edit cursor.
    /// </summary>
    public void TurnOnEdit()
    {
        editUIGroup.SetActive(true);
        audioSource.PlayOneShot(toggleSound);
        buildEditActive = true;
        Cursor_Manager.Instance.SetCursor(CursorTypes.Edit);
    }
    public void TurnOffEdit()
    {
        editUIGroup.SetActive(false);
        audioSource.PlayOneShot(toggleSound);
        buildEditActive = false;
        CloseEditMenus();
        Cursor.SetCursor(Cursor_Manager.Instance.cursor[0], Vector2.zero, CursorMode.Auto);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        if (curObjectConstruct && curObjectConstruct.iObj)
        {
            curObjectConstruct.iObj.Highlight(false);
        }
    }
    public void ForceTurnOffEdit()
    {
        TurnOffEdit();
    }

    void EnableBuildUI()
    {
        buildUIGroup.SetActive(true);
    }
    void DisableBuildUI()
    {
        buildUIGroup.SetActive(false);
    }
}
