/*
 * Drives a single cursor for both keyboard-and-mouse and gamepad play. A lazily created,
 * scene-persistent manager tracks the native mouse and adds a virtual Mouse device paired to the
 * player, so right-stick input moves and clicks that device like a real mouse. Each frame Update
 * checks UI hits, probes for interactables and the timeout at most every checkRate seconds, and
 * turns the cursor's ground hit into a planar direction from screen centre. It also swaps cursor
 * visuals when the control scheme changes. UpdateVirtualCursor runs after every input update,
 * applies deltaPos to the virtual device, and sets hasUpdated, which Update waits on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Linq;


public class Cursor_Manager : MonoBehaviour
{
    #region Variables

    public Mouse realMouse;
    public Canvas realMouseCanvas;
    public RectTransform realMouseCanvasRectTransform;
    public Texture2D[] cursor;

    public Mouse virtualMouse;
    /// <summary>
    /// Left-button state seen last frame, shared by the gamepad path (right stick button) and the
    /// mouse path (real left button) to detect press and release edges.
    /// </summary>
    [SerializeField] private bool m0LastFrame = false;
    /// <summary>
    /// Time.time of the last stick movement or button use on the virtual cursor; 0 means never
    /// used, which counts as timed out.
    /// </summary>
    [SerializeField] private float virtualLastUsed = 0;
    [SerializeField] private float padding = 35f;
    /// <summary>
    /// Seconds of virtual cursor inactivity before HandleCursorTimeout may hide it.
    /// </summary>
    [SerializeField] private int virtualCursorTimeOut = 3;

    public Canvas virtualMouseCanvas;
    public Image virtualCursorImage;
    public Sprite[] virtualCursorSprites;

    public Vector2 deltaPos = Vector2.zero;
    public static bool standardKeyboardScheme = false;
    /// <summary>
    /// Static and starting empty, so the first Update under any scheme differs from it and triggers
    /// a cursor swap.
    /// </summary>
    private static string previousControlScheme = "";

    [HideInInspector]
    public RectTransform virtualMouseCanvasRectTransform;
    private static Cursor_Manager _instance = null;
    /// <summary>
    /// Reading this creates the manager from the "Cursor Manager" Resources prefab when none exists
    /// yet.
    /// </summary>
    public static Cursor_Manager Instance
    {
        get
        {
            CreateSingleton();
            return _instance;
        }
    }

    public static int gamePadCursorSpeed = 1000;
    /// <summary>
    /// Seconds between interaction and timeout checks in Update; SimulateMovement pushes nextCheck
    /// forward while the stick moves.
    /// </summary>
    private float checkRate = .1f;
    private float nextCheck = 0;

    /// <summary>
    /// Screen-space cursor position: the virtual device under the gamepad scheme, otherwise the
    /// native mouse.
    /// </summary>
    public static Vector2 position
    {
        get
        {
            if (GameInputManager.playerInput?.currentControlScheme == StringDefinitions.gamepadBinding)
                return Instance.virtualMouse.position.ReadValue();
            else
                return Instance.realMouse.position.ReadValue();
        }
    }

    public static event Action CursorMoved;

    public Camera mainCam;
    static RaycastHit hitTest;
    public LayerMask interactionBlockers;

    public LayerMask interactionLayers;

    public static bool inDeadZone => PlayerInfo.inputDir == Vector3.zero;
    /// <summary>
    /// Uses integer halves, e.g. a 1919x1080 screen gives (959, 540).
    /// </summary>
    private static Vector2 ScreenCenter => new Vector2(Screen.width / 2, Screen.height / 2);

    static PointerEventData pData;
    static int goLayer;

    private RaycastHit groundHit;
    private RaycastHit centreHit1;
    private RaycastHit centreHit2;
    public LayerMask groundMask;

    public Mouse currentMouse => currentScheme == StringDefinitions.keyboardMouseBinding ? realMouse : virtualMouse;
    public Canvas canvas => currentScheme == StringDefinitions.keyboardMouseBinding ? realMouseCanvas : virtualMouseCanvas;
    public RectTransform canvasRectTransform => currentScheme == StringDefinitions.keyboardMouseBinding ? realMouseCanvasRectTransform : virtualMouseCanvasRectTransform;

    public Vector3 pos;
    public Vector3 dir;
    public Vector3 absoluteDir;
    private bool uiBlocking = false;
    private static bool overUILastFrame = false;
    private bool hasUpdated = false;

    public static bool overUI { get; private set; }
    public static bool clickedOnUI { get; private set; }
    public static bool interactingWithUI => overUI || clickedOnUI;


    public string currentScheme => GameInputManager.playerInput?.currentControlScheme;

    /// <summary>
    /// True once more than virtualCursorTimeOut seconds have passed since virtualLastUsed (last
    /// used at 10.0 with timeout 3 gives true after 13.0), or when the virtual cursor was never
    /// used.
    /// </summary>
    private bool timedOut => (Time.time > virtualLastUsed + virtualCursorTimeOut) || virtualLastUsed ==0;

    private bool lmb => virtualMouse == null ? false : virtualMouse.leftButton.isPressed;
    private bool rmb => virtualMouse == null ? false : virtualMouse.rightButton.isPressed;
    private bool mmb => virtualMouse == null ? false : virtualMouse.middleButton.isPressed;

    public bool buttonsInUse => lmb || rmb || mmb;
    private bool playerStateRequiresCursor => Player.Instance != null ? (PlayerInfo.playerState & States.Building) != 0 : false;

    /// <summary>
    /// Any one of these keeps the virtual cursor visible when HandleCursorTimeout runs.
    /// </summary>
    private bool inUse => !timedOut || buttonsInUse || overUI || interactingWithUI || InteractionManager.manuallySetInteractable || playerStateRequiresCursor;


    /// <summary>
    /// Reused buffers for the EventSystem raycast in GetHitObjects, cleared on each call instead of
    /// reallocated.
    /// </summary>
    private static List<RaycastResult> resultList = new List<RaycastResult>();
    private static List<GameObject> hitList = new List<GameObject>();

    public float minDistance = 1f;
    public float maxDistance = 2f;
    public float distance;
    public float distLerp;
    public AnimationCurve speedDistanceCurve;

    #endregion


    #region Unity Methods
    private void Awake()
    {
        // Instantiate runs Awake before _instance is assigned, so only a copy that awakes after
        // the singleton exists is destroyed here.
        if (_instance != null && _instance != this)
        {
            Debug.LogError("Remove Cursor_Manager instance added to the scene");
            Destroy(gameObject);
        }

        Cursor.lockState = CursorLockMode.Confined;
        GameInputManager.onPlayerInputChanged += OnPlayerInputChanged;
    }

    /// <summary>
    /// A null PlayerInput removes the manager; otherwise references are refreshed and the virtual
    /// mouse is added or re-added and paired to the new player's user.
    /// </summary>
    private void OnPlayerInputChanged(PlayerInput playerInput)
    {
        if (playerInput == null)
        {
            Destroy(gameObject);
            return;
        }

        GetReferences();
        CreateVirtualMouse();
    }

    private void Start()
    {
        virtualCursorImage.gameObject.SetActive(false);
        GetReferences();
    }

    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        // Removes the virtual device while the manager is disabled; CreateVirtualMouse re-adds the
        // same device later.
        if (_instance == this && virtualMouse != null && virtualMouse.added)
        {
            InputSystem.RemoveDevice(virtualMouse);
        }
        Unsubscribe();
    }


    private void OnDestroy()
    {
        GameInputManager.onPlayerInputChanged -= OnPlayerInputChanged;
        Unsubscribe();
        if (_instance == this)
            _instance = null;
        hasUpdated = false;
    }

    private void Update()
    {
        // Nothing runs until a player exists and UpdateVirtualCursor has seeded the virtual mouse
        // position.
        if (GameInputManager.playerInput == null || !hasUpdated)
            return;

        // Recomputed every frame because interactingWithUI, inUse and CheckForInteractableObject
        // all read it.
        overUI = CursorIsBlocked(StringDefinitions.UI_LAYER);

        // Interaction probing and timeout run at most once per checkRate, e.g. every 0.1 s instead
        // of every frame.
        if (Time.time > nextCheck)
        {
            nextCheck = Time.time + checkRate;
            CheckForInteractableObject();
            HandleCursorTimeout();
        }

        GetWorldSpaceDirection();

        // Swaps happen only on the frame the scheme changes, compared against
        // previousControlScheme before it is overwritten below.
        if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.keyboardMouseBinding && previousControlScheme != StringDefinitions.keyboardMouseBinding)
            SwapToMouseCursor();
        else if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.gamepadBinding && previousControlScheme != StringDefinitions.gamepadBinding)
            SwapToVirtualCursor();

        if (currentScheme == StringDefinitions.gamepadBinding)
        {
            SimulateMovement();
            SimulateM0();
        }
        else if (currentScheme == StringDefinitions.keyboardMouseBinding)
        {
            deltaPos = realMouse.delta.ReadValue();
            if (m0LastFrame != currentMouse.leftButton.isPressed)
            {
                // True from a press that starts over UI until release, since the release edge
                // recomputes it as false.
                clickedOnUI = currentMouse.leftButton.isPressed && !m0LastFrame && overUI;
                m0LastFrame = currentMouse.leftButton.isPressed;

                CursorMoved?.Invoke();
            }
        }

        previousControlScheme = GameInputManager.playerInput.currentControlScheme;
        overUILastFrame = overUI;

        // Under the gamepad scheme this reads the delta written into the virtual device by
        // SetVirtualCursorPosition.
        if (currentMouse.delta.ReadValue() != Vector2.zero)
            CursorMoved?.Invoke();
    }

    private static void CreateSingleton()
    {
        if (_instance == null)
        {
            _instance = Instantiate(Resources.Load<Cursor_Manager>("Cursor Manager"));
            DontDestroyOnLoad(_instance.gameObject);
        }
    }
    #endregion

    #region Cursor icon methods
    public void LevelLoaded(Scene s, LoadSceneMode mode)
    {
        SetCursor(CursorTypes.Normal);
    }

    public void ToggleCursor(bool enabled)
    {
        if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.keyboardMouseBinding)
            Cursor.visible = enabled;
        else
            virtualCursorImage.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Ignored while build editing is active; without a PlayerInput the system cursor is used.
    /// </summary>
    public void SetCursor(CursorTypes c)
    {
        if (BuildingEdit.Instance && BuildingEdit.Instance.buildEditActive)
            return;

        if (GameInputManager.playerInput == null || GameInputManager.playerInput.currentControlScheme == StringDefinitions.keyboardMouseBinding)
            SetRealMouseCursor(c);
        else
            SetVirtualMouseCursor(c);
    }

    /// <summary>
    /// The enum's integer value indexes cursor, so the array order must match CursorTypes. None
    /// keeps the current image, a hidden cursor is left unchanged, and the hotspot is the texture's
    /// top-left.
    /// </summary>
    private void SetRealMouseCursor(CursorTypes c)
    {
        if (!Cursor.visible) 
            return;

        if (c == CursorTypes.GrabClick)
            Cursor.SetCursor(cursor[(int)c], Vector2.zero, CursorMode.Auto);
        else if (c != CursorTypes.None)
            Cursor.SetCursor(cursor[(int)c], Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Same indexing into virtualCursorSprites; None keeps the current sprite.
    /// </summary>
    private void SetVirtualMouseCursor(CursorTypes c)
    {
        if (c == CursorTypes.GrabClick)
            virtualCursorImage.sprite = virtualCursorSprites[(int)c];
        else if (c != CursorTypes.None)
            virtualCursorImage.sprite = virtualCursorSprites[(int)c];
    }

    /// <summary>
    /// Resets to the first texture whatever the scheme.
    /// </summary>
    public void EndDrag()
    {
        Cursor.SetCursor(cursor[0], Vector2.zero, CursorMode.Auto);
    }
    #endregion

    #region Cursor world position methods
    public static RaycastHit RaycastFromCursor(LayerMask mask, bool drawGizmos = false)
    {
        return RaycastFromScreen(mask, position, drawGizmos);
    }

    /// <summary>
    /// Casts up to 100 units from Camera.main through screenPos. On a miss the returned hit has a
    /// null collider, which callers test before using its point.
    /// </summary>
    public static RaycastHit RaycastFromScreen(LayerMask mask, Vector3 screenPos, bool drawGizmos = false)
    {
        Ray rayGround = Camera.main.ScreenPointToRay(screenPos);

        bool maskContact = Physics.Raycast(rayGround, out hitTest, 100f, mask);
        if (drawGizmos)
            DrawRaycastGizmos(maskContact, rayGround);

        return hitTest;
    }

    static void DrawRaycastGizmos(bool hit, Ray r)
    {
        Debug.LogFormat("Check for mask {0}", hit);
        if (hit)
        {
            Debug.DrawLine(r.origin, hitTest.point, Color.green, 3f);
            Debug.LogFormat("{0} is ground", hitTest.collider.name);
        }
        else
            Debug.DrawRay(r.origin, r.direction * 100f, Color.red, 3f);
    }

    #endregion

    #region Interactable methods
    /// <summary>
    /// Forwards the collider under the cursor to EventHandler.OnManualInteractionCheck only when
    /// its layer is in interactionLayers and the pointer is not over UI; every other outcome clears
    /// the manual interaction. A hidden gamepad cursor clears it at once.
    /// </summary>
    public void CheckForInteractableObject()
    {
        if (currentScheme == StringDefinitions.gamepadBinding)
            if (virtualCursorImage.gameObject.activeSelf == false)
            {
                InteractionManager.RemoveManualInteraction();
                return;
            }
        
        bool mask;
        Ray rayGround = Camera.main.ScreenPointToRay(position);
        RaycastHit rayTest = RaycastFromCursor(interactionBlockers);

        // The layer matches when OR-ing its bit changes nothing: mask 0b0100 with layer 2 gives
        // 0b0100 (match), with layer 3 gives 0b1100 (no match).
        mask = rayTest.collider ? interactionLayers == (interactionLayers | (1 << rayTest.collider.gameObject.layer)) : false; 

        if (rayTest.collider)
        {
            // Blocks only when no interaction is current; with one current, the overUI test below
            // still clears it.
            uiBlocking = InteractionManager.currentInteraction == null ? overUI ? true : false : false;

            if (uiBlocking || !mask)
            {
                InteractionManager.RemoveManualInteraction();
                return;
            }
            else
            {
                if (!overUI)
                    EventHandler.OnManualInteractionCheck(rayTest.collider);
                else
                    InteractionManager.RemoveManualInteraction();
            }
        }
        else
            InteractionManager.RemoveManualInteraction();
    }

    /// <summary>
    /// Returns every GameObject the EventSystem's raycasters hit at the cursor position, in the
    /// order RaycastAll reports them.
    /// </summary>
    static GameObject[] GetHitObjects()
    {
        resultList.Clear();
        hitList.Clear();

        pData = new PointerEventData(EventSystem.current);
        pData.position = position;

        EventSystem.current.RaycastAll(pData, resultList);

        foreach (var item in resultList)
        {
            hitList.Add(item.gameObject);
        }

        return hitList.ToArray();
    }

    /// <summary>
    /// Returns true on the first UI hit whose layer bit is set in obstructions, e.g. layer 5 tests
    /// bit 0b100000.
    /// </summary>
    public static bool CursorIsBlocked(LayerMask obstructions)
    {
        foreach (var hit in GetHitObjects())
        {
            goLayer = (1 << hit.layer);
            if ((goLayer & obstructions) != 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Both rays use groundMask, one under the cursor and one under the screen centre. Cursor
    /// ground point minus centre ground point, normalized and then flattened to y = 0, gives dir; a
    /// cursor miss uses the world origin as pos.
    /// </summary>
    public void GetWorldSpaceDirection()
    {
        groundHit = RaycastFromCursor(groundMask);
        centreHit1 = RaycastFromScreen(groundMask, ScreenCenter);

        pos = groundHit.collider ? groundHit.point : Vector3.zero;

        dir = (pos - centreHit1.point).normalized;
        dir.y = 0;

        // Keeps the unscaled direction before ApplyMagnitude scales or zeroes dir.
        absoluteDir = dir;
        ApplyMagnitude();
    }

    /// <summary>
    /// Zeroes dir inside minDistance; otherwise scales it by speedDistanceCurve at distance /
    /// maxDistance clamped to 0..1. With min 1 and max 2, a distance of 0.5 gives zero, 1.5
    /// evaluates the curve at 0.75, and 3 evaluates it at 1.
    /// </summary>
    private void ApplyMagnitude()
    {
        centreHit2 = RaycastFromScreen(groundMask, ScreenCenter);
        distance = Vector3.Distance(centreHit2.point, pos);

        if (distance < minDistance)
        {
            dir = Vector3.zero;
            return;
        }

        distLerp = Mathf.InverseLerp(0, maxDistance, distance);
        dir *= speedDistanceCurve.Evaluate(distLerp);
    }
    #endregion

    #region Event Subscription

    /// <summary>
    /// Called from OnEnable and undone in OnDisable; UpdateVirtualCursor runs after every input
    /// system update.
    /// </summary>
    protected void Subscribe()
    {
        EventHandler.CursorChange += SetCursor;
        SceneManager.sceneLoaded += LevelLoaded;
        InputSystem.onAfterUpdate += UpdateVirtualCursor;
    }

    protected void Unsubscribe()
    {
        EventHandler.CursorChange -= SetCursor;
        SceneManager.sceneLoaded -= LevelLoaded;
        InputSystem.onAfterUpdate -= UpdateVirtualCursor;

    }
    #endregion

    #region Virtual Mouse
    private void GetReferences()
    {
        realMouseCanvas = MainCanvas.canvas;
        mainCam = MainCanvas.UICamera;

        // Takes the first native Mouse, so the added virtual mouse is never chosen as realMouse.
        foreach (InputDevice d in InputSystem.devices)
        {
            if (d != null && d.native)
            {
                if (d is Mouse m)
                {
                    realMouse = m;
                    break;
                }
            }
        }
        virtualMouseCanvasRectTransform = virtualMouseCanvas ? virtualMouseCanvas.GetComponent<RectTransform>() : null;
        realMouseCanvasRectTransform = realMouseCanvas ? realMouseCanvas.GetComponent<RectTransform>() : null;
    }

    /// <summary>
    /// Only the singleton creates the device, and a removed device is re-added instead of
    /// recreated. It is then paired with the player's user so its input reaches that player's
    /// actions.
    /// </summary>
    private void CreateVirtualMouse()
    {
        if (Instance != this)
            return;

        if (virtualMouse == null)
            virtualMouse = (Mouse)InputSystem.AddDevice(StringDefinitions.virtualMouseDevice);
        else if (!virtualMouse.added)
            InputSystem.AddDevice(virtualMouse);

        InputUser.PerformPairingWithDevice(virtualMouse, GameInputManager.playerInput.user);
    }
    /// <summary>
    /// Writes the values straight into the device state, so bindings read them as mouse movement.
    /// </summary>
    private void SetVirtualCursorPosition(Vector2 position, Vector2 delta)
    {
        InputState.Change(virtualMouse.position, position);
        InputState.Change(virtualMouse.delta, delta);
    }

    /// <summary>
    /// Seeds the virtual device once: at the real mouse position as soon as that is non-zero, or at
    /// screen centre when there is no real mouse. Until then this and Update return early.
    /// Afterwards, only under the gamepad scheme, it moves the device by deltaPos and places the
    /// cursor image there.
    /// </summary>
    private void UpdateVirtualCursor()
    {
        if (virtualMouse == null || GameInputManager.playerInput == null)
            return;

        if (!hasUpdated)
        {

            if (realMouse != null)
            {
                Vector2 newPos = realMouse.position.ReadValue();

                if (newPos != Vector2.zero)
                {
                    virtualMouse.WarpCursorPosition(newPos);
                    hasUpdated = true;
                }
            }
            else
            {
                virtualMouse.WarpCursorPosition(new Vector2(Screen.width / 2, Screen.height / 2));
                hasUpdated = true;
            }

            if (!hasUpdated)
                return;
        }

        if (GameInputManager.playerInput.currentControlScheme != StringDefinitions.gamepadBinding)
            return;

        var (newPosition, newDelta) = GetCursorTranslationInfo();

        if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.gamepadBinding)
        {
            SetVirtualCursorPosition(newPosition, newDelta);
            AnchorCursor(newPosition);

        }
    }

    /// <summary>
    /// The position is clamped but the delta is not: at x 1910 on a 1920-wide screen with deltaPos
    /// (30, 0), the result is x 1920 with delta (30, 0).
    /// </summary>
    private (Vector2 position, Vector2 delta) GetCursorTranslationInfo()
    {
        Vector2 position = virtualMouse.position.ReadValue();
        return (ClampToScreen(position + deltaPos), deltaPos);
    }

    private Vector2 ClampToScreen(Vector2 screenPosition)
    {
        screenPosition.x = Mathf.Clamp(screenPosition.x, 0f, Screen.width);
        screenPosition.y = Mathf.Clamp(screenPosition.y, 0f, Screen.height);
        return screenPosition;
    }

    private void AnchorCursor(Vector2 position)
    {
        // Screen Space Overlay canvases need a null camera for this conversion; other render modes
        // use mainCam.
        var camera = virtualMouseCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : mainCam;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(virtualMouseCanvasRectTransform, position, camera, out Vector2 anchoredPosition);
        virtualCursorImage.rectTransform.anchoredPosition = anchoredPosition;
    }

    /// <summary>
    /// Acts only when the right stick button changes. It copies the virtual device state, sets just
    /// the left button and writes it back, so position and delta are kept.
    /// </summary>
    private void SimulateM0()
    {
        var state = Gamepad.current.rightStickButton.isPressed;

        if (m0LastFrame != state)
        {
            MouseState newMouseState = new MouseState();
            virtualMouse.CopyState(out newMouseState);
            newMouseState = newMouseState.WithButton(MouseButton.Left, state);
            InputState.Change(virtualMouse, newMouseState);

            m0LastFrame = state;
        }
    }

    /// <summary>
    /// Update calls this only under the gamepad scheme, so speed is gamePadCursorSpeed. Unscaled
    /// time keeps the cursor moving at time scale 0; a full stick at 1000 over a 0.016 s frame
    /// gives 16 pixels. Movement or held buttons show the cursor, mark it used and delay the next
    /// interaction check.
    /// </summary>
    private void SimulateMovement()
    {
        int speed = currentScheme == StringDefinitions.gamepadBinding ? gamePadCursorSpeed : 1;

        deltaPos = Gamepad.current.rightStick.ReadValue() * speed * Time.unscaledDeltaTime;
        
        if (deltaPos != Vector2.zero || buttonsInUse)
        {
            nextCheck = Time.time + checkRate;
            virtualLastUsed = Time.time;

            if (!virtualCursorImage.gameObject.activeSelf)
                virtualCursorImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same scheme comparison as in Update, and it updates previousControlScheme itself.
    /// </summary>
    private void OnSwapCursor()
    {
        if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.keyboardMouseBinding && previousControlScheme != StringDefinitions.keyboardMouseBinding)
            SwapToMouseCursor();
        else if (GameInputManager.playerInput.currentControlScheme == StringDefinitions.gamepadBinding && previousControlScheme != StringDefinitions.gamepadBinding)
            SwapToVirtualCursor();

        previousControlScheme = GameInputManager.playerInput.currentControlScheme;
    }

    private void SwapToMouseCursor()
    {
        virtualCursorImage.gameObject.SetActive(false);
        Cursor.visible = true;

        // A virtual position of (0, 0) counts as unset and is not copied to the real mouse.
        if (virtualMouse.position.ReadValue() != Vector2.zero)
            realMouse.WarpCursorPosition(virtualMouse.position.ReadValue());
    }

    /// <summary>
    /// Copies a non-zero real mouse position into the virtual device and the image, then restarts
    /// the inactivity timeout.
    /// </summary>
    private void SwapToVirtualCursor()
    {
        virtualCursorImage.gameObject.SetActive(true);
        Cursor.visible = false;

        if (realMouse.position.ReadValue() != Vector2.zero)
        {
            virtualMouse.WarpCursorPosition(realMouse.position.ReadValue());
            SetVirtualCursorPosition(realMouse.position.ReadValue(), Vector2.zero);
            AnchorCursor(realMouse.position.ReadValue());
        }

        virtualLastUsed = Time.time;
    }

    #endregion

    /// <summary>
    /// Input action callback that does what SimulateMovement does for the action's value, with
    /// speed 1 outside the gamepad scheme; unlike SimulateMovement it does not delay nextCheck.
    /// </summary>
    public static void OnDirectionChange(InputAction.CallbackContext value)
    {
        if (!Instance)
            return;

        int speed = GameInputManager.playerInput.currentControlScheme == StringDefinitions.gamepadBinding ? gamePadCursorSpeed : 1;

        Instance.deltaPos = value.ReadValue<Vector2>() * speed * Time.unscaledDeltaTime;

        if (Instance.deltaPos != Vector2.zero || Instance.buttonsInUse)
        {
            Instance.virtualLastUsed = Time.time;

            if (!Instance.virtualCursorImage.gameObject.activeSelf)
                Instance.virtualCursorImage.gameObject.SetActive(true);
        }
    }

    public static void OnMouse(InputAction.CallbackContext value)
    {
        // Reading Instance creates the manager if none exists yet.
        if (!Instance)
            return;
    }

    /// <summary>
    /// Only hides the image: it acts when the image is active and sets it to inUse, so showing it
    /// is left to movement and scheme swaps.
    /// </summary>
    private void HandleCursorTimeout()
    {
        if (GameInputManager.playerInput.currentControlScheme != StringDefinitions.gamepadBinding)
            return;

        if (virtualCursorImage.gameObject.activeSelf)
            virtualCursorImage.gameObject.SetActive(inUse);
    }
}
