/*
 * Builds each scene's objects in code when the engine loads it, choosing a builder by scene name:
 * intro, main menu, loading screen, or gameplay for any other name. Builders create objects with
 * Add and Ui, then call Wire, which gives each unset serialized engine-type reference a new child
 * object; after that the builder sets the game's own references and adds button listeners. Set and
 * Get reach private fields by reflection. In the gameplay build, order matters: the pause menu
 * exists before the HUD, which writes into it. The player exists before its resource manager is
 * given the inventory and before its PlayerInput actions are handed on for rebinding.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>Fills each scene with the objects its scene file would hold, as far as the game's start chain reaches.</summary>
public static partial class Scenes
{
    /// <summary>Length of the intro clip in seconds.</summary>
    public const float IntroLength = 3f;

    /// <summary>Called by the engine when a scene loads.</summary>
    public static void Build(Scene scene)
    {
        // The match is on the scene name, so any scene not named in the first three cases is built
        // as gameplay.
        switch (scene.name)
        {
            case "IntroScreen":
                IntroScene intro = new GameObject("Intro").AddComponent<IntroScene>();
                // Only the clip's length is set, to IntroLength (3 seconds).
                intro.clip = new VideoClip { length = IntroLength };
                break;
            case "MainMenu":
                BuildMainMenu();
                break;
            case "LoadingScreen":
                BuildLoadingScreen();
                break;
            default:
                BuildGameplay();
                break;
        }
    }

    /// <summary>
    /// Gives every unset serialized reference of the component whose type is an engine or package type (GameObject,
    /// Transform, UI widgets, texts, cameras, mixers...) a new object, a child of the component's object for scene
    /// objects, as the scene's wiring would. References to the game's own types are set by the caller. Not for the Player,
    /// which finds its own parts: BuildPlayer sets what its prefab holds.
    /// </summary>
    public static T Wire<T>(T component) where T : Component
    {
        // Walks from the concrete type up to, but not including, MonoBehaviour, so fields declared
        // on the game's own base classes are filled too; DeclaredOnly keeps each field to the one
        // pass of the type that declares it.
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                // A field is skipped when it is private without SerializeField, already holds a
                // value (so anything the caller set first is kept), is not a UnityEngine.Object,
                // is abstract, or is declared in an assembly other than GameObject's.
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(component) != null
                    || !typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.Assembly != typeof(GameObject).Assembly)
                {
                    continue;
                }
                object value;
                // For a field `Image icon`, this makes a child named "icon" with an Image. A
                // Transform field takes the child's own transform rather than adding a second one,
                // and a GameObject field takes the child itself.
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    GameObject child = new GameObject(f.Name);
                    child.transform.SetParent(component.transform, false);
                    value = ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                }
                else
                {
                    // Other engine objects are made without a scene object: ScriptableObjects
                    // through CreateInstance, and the rest through their parameterless
                    // constructor. Non-public constructors are allowed, and a type without one
                    // throws.
                    value = typeof(ScriptableObject).IsAssignableFrom(ft) ? ScriptableObject.CreateInstance(ft) : Activator.CreateInstance(ft, true);
                }
                f.SetValue(component, value);
            }
        }
        // Returns the same component so calls can nest, as in Wire(Add<T>(...)).
        return component;
    }

    /// <summary>Sets a private serialized field, as the scene file does.</summary>
    private static void Set(object target, string field, object value)
    {
        // Looks the field up only among the runtime type's non-public instance fields. A public
        // field, or a private one declared on a base class, is not found, and SetValue then fails
        // on the null FieldInfo.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Same lookup rule as Set; used to reach the Player's private state objects so their tuning
    /// can be set.
    /// </summary>
    private static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// The object is parented without keeping its world position, so it sits at its parent's
    /// origin; with no parent it stays at the scene root.
    /// </summary>
    private static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    private static void BuildMainMenu()
    {
        // Camera, EventSystem and canvas come first, so the menu's UI has a canvas and Camera.main
        // to find.
        Cameras();
        PauseMenu pause = Pause();
        MenuInput(pause);

        // The menu's database manager is made with makeSingleton false; the gameplay scene passes
        // true.
        Databases(false);
        CharacterCustomizer customizer = Wire(Add<CharacterCustomizer>("CharacterCustomizer"));
        // The clothing model is built under the customizer and then hidden.
        customizer.clothing = Clothing(customizer.transform);
        customizer.clothing.gameObject.SetActive(false);
        // The colour button template sits under an inactive Prefabs holder, so the template never
        // shows; its Button and "Color" image are added before its ColorButton is wired.
        GameObject colorButton = new GameObject("ColorButton");
        colorButton.transform.SetParent(Prefabs(customizer.transform), false);
        colorButton.AddComponent<Button>();
        Add<Image>("Color", colorButton.transform);
        Wire(colorButton.AddComponent<ColorButton>());
        customizer.colorButtonPrefab = colorButton;
        // Each circle field is reassigned because adding an Image turns the object's Transform
        // into a RectTransform, so the field must take the transform Circle returns.
        customizer.hairCircle = Circle(customizer.hairCircle);
        customizer.jacketCircle = Circle(customizer.jacketCircle);
        customizer.shirtCircle = Circle(customizer.shirtCircle);
        customizer.pantCircle = Circle(customizer.pantCircle);

        MainMenu menu = Wire(Add<MainMenu>("MainMenu"));
        menu.customizer = customizer;
        // Two load sound slots, each left at its default ID.
        menu.loadSounds = new Stem.ID[2];
        // Wire has already made the three target cameras, so each one can take an offset component
        // here.
        foreach (Cinemachine.CinemachineVirtualCamera cam in new[] { menu.mainTarget, menu.customizerTarget, menu.saveSlotsTarget })
        {
            cam.gameObject.AddComponent<Cinemachine.CinemachineCameraOffset>();
        }
        OnClick(menu.playButton, menu.OpenSaves);
        // The customizer's Start button calls StartGame with true.
        OnClick(Add<RectTransform>("Start", menu.customizerGroup.transform).gameObject, () => menu.StartGame(true));
        CustomizerButtons(menu.customizerGroup.transform, customizer);
        UIPanelQuitBehaviour quit = Add<UIPanelQuitBehaviour>("Quit", menu.transform);
        OnClick(quit.gameObject, quit.ButtonPressedQuitGame);
        // The main menu group holds only the Quit button.
        menu.mainMenuGroup = new[] { quit.gameObject };
        for (int i = 0; i < 4; i++)
        {
            // Copies the loop index so each button's lambda keeps its own number (0 to 3) rather
            // than the shared loop variable's final value, 4.
            int social = i;
            OnClick(Add<RectTransform>("Social " + i, menu.socialButtons.transform).gameObject, () => menu.SocialButtonClick(social));
        }

        // The list sits on the save-slot group, inactive until the menu shows it, so it is built after the menu's rescan.
        menu.saveSlotGroup.SetActive(false);
        // Added while the group is inactive, so the manager's own startup waits until the menu
        // shows the group.
        SaveFileUIManager saves = menu.saveSlotGroup.AddComponent<SaveFileUIManager>();
        saves.menu = menu;
        saves.slotParent = menu.saveSlotGroup.transform;
        // One slot per allowed save, each with its play, create and delete buttons and its name
        // check joined.
        for (int i = 0; i < SaveManager.maxSaves; i++)
        {
            SaveSlot slot = Wire(Add<SaveSlot>("SaveSlot " + i, saves.slotParent));
            slot.playButton.onClick.AddListener(slot.PlaySave);
            slot.createButton.onClick.AddListener(slot.CreateNewSave);
            slot.deleteButton.onClick.AddListener(slot.DeleteSave);
            // The new text is discarded; ValidateName is called on every edit.
            slot.input.onValueChanged.AddListener(_ => slot.ValidateName());
            saves.slots.Add(slot);
        }
        // Back and Open Folder are placed after the slots under the same parent.
        OnClick(Add<RectTransform>("Back", saves.slotParent).gameObject, menu.LoadMainMenu);
        OnClick(Add<RectTransform>("Open Folder", saves.slotParent).gameObject, saves.OpenFilesLocation);
        // The remaining menu parts are built last, once the menu, customizer and pause menu all
        // exist.
        MainMenuParts(menu, pause);
    }

    /// <summary>
    /// The customizer group's choice buttons, each named for its call: "Race i" per skin tone, "Gender 0" and "Gender 1",
    /// "Hair -1" / "Hair +1" and the same for Jacket, Shirt and Pants, and "Reset".
    /// </summary>
    private static void CustomizerButtons(Transform group, CharacterCustomizer customizer)
    {
        // Two passes make "Race 0", "Race 1", "Gender 0" and "Gender 1"; n is copied so each
        // lambda keeps its own index.
        for (int i = 0; i < 2; i++)
        {
            int n = i;
            OnClick(Add<RectTransform>("Race " + i, group).gameObject, () => customizer.SetRace(n));
            OnClick(Add<RectTransform>("Gender " + i, group).gameObject, () => customizer.SwapGender(n));
        }
        // A foreach variable is new on each pass, so the four lambdas of the -1 pass keep -1 and
        // those of the +1 pass keep 1.
        foreach (int step in new[] { -1, 1 })
        {
            string s = step > 0 ? " +1" : " -1";
            OnClick(Add<RectTransform>("Hair" + s, group).gameObject, () => customizer.SwapHair(step));
            OnClick(Add<RectTransform>("Jacket" + s, group).gameObject, () => customizer.SwapJacket(step));
            OnClick(Add<RectTransform>("Shirt" + s, group).gameObject, () => customizer.SwapShirt(step));
            OnClick(Add<RectTransform>("Pants" + s, group).gameObject, () => customizer.SwapPants(step));
        }
        OnClick(Add<RectTransform>("Reset", group).gameObject, customizer.ResetPlayerClothes);
    }

    /// <summary>Gives the object a Button that calls the action, as the scene's button events do.</summary>
    private static void OnClick(GameObject go, UnityEngine.Events.UnityAction action)
    {
        // Adds a new Button to the object. Fields that Wire already filled with a Button take
        // listeners directly instead, as pauseCloseButton does.
        go.AddComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>The pause and settings menu, with the frame cap choices its settings read and its settings panel.</summary>
    public static PauseMenu Pause()
    {
        PauseMenu pause = Wire(Add<PauseMenu>("PauseMenu"));
        // SaveToMenuButton and SaveAndExitButton are plain objects, so OnClick gives them Buttons.
        // The two close buttons below are already Buttons.
        OnClick(pause.SaveToMenuButton, pause.MainMenu);
        OnClick(pause.SaveAndExitButton, pause.QuitGame);
        pause.pauseCloseButton.onClick.AddListener(pause.UnPauseGame);
        pause.settingsCloseButton.onClick.AddListener(pause.SettingsClose);
        // The aim dropdown is given an Image on its own object as its target graphic.
        pause.atkAimDropdown.image = pause.atkAimDropdown.gameObject.AddComponent<Image>();
        // Appends the five frame cap choices in this order, from 30 up to "Unlimited".
        pause.frameCapDropdown.AddOptions(new System.Collections.Generic.List<string> { "30", "60", "90", "120", "Unlimited" });
        // The settings panel is built after the dropdowns are filled.
        SettingsPanel(pause);
        return pause;
    }

    /// <summary>
    /// The island's pause panel buttons besides Save to Menu and Quit: Screenshot, Bug Report, and in the save-cancel group
    /// the two that leave without saving ("Main Menu", "Quit").
    /// </summary>
    private static void PauseButtons(PauseMenu pause)
    {
        // Called from BuildHud, so only the gameplay scene's pause menu gets these four buttons.
        OnClick(Add<RectTransform>("Screenshot", pause.pauseGroup.transform).gameObject, pause.EnterScreenshotMode);
        OnClick(Add<RectTransform>("Bug Report", pause.pauseGroup.transform).gameObject, pause.OpenBugReport);
        OnClick(Add<RectTransform>("Main Menu", pause.saveCancelGroup.transform).gameObject, pause.MainMenuNoSave);
        OnClick(Add<RectTransform>("Quit", pause.saveCancelGroup.transform).gameObject, pause.QuitNoSave);
    }

    /// <summary>The DataBase_Manager with its databases (Resources/DataBases, Scenes.Cosmetics) and backpack levels (Resources/Backpacks).</summary>
    public static DataBase_Manager Databases(bool singleton)
    {
        // The databases are loaded by path from Resources. Resources.Load gives null for a path
        // with no asset of that type.
        DataBase_Manager db = Add<DataBase_Manager>("DataBase_Manager");
        db.makeSingleton = singleton;
        db.weaponDB = Resources.Load<WeaponDataBase>("DataBases/Weapons");
        db.consumableDB = Resources.Load<ConsumablesDataBase>("DataBases/Consumables");
        db.constructDB = Resources.Load<ConstructDatabase>("DataBases/Constructs");
        db.tutorialDB = Tutorials();
        db.cosmeticsDB = Cosmetics();
        // The array's length comes from DataBase_Manager itself; with a length of 3, Backpack0,
        // Backpack1 and Backpack2 are loaded.
        for (int i = 0; i < db.backPackLevels.Length; i++)
        {
            db.backPackLevels[i] = Resources.Load<BackpackProfile>("Backpacks/Backpack" + i);
        }
        return db;
    }

    /// <summary>A colour circle of the customizer: its Image (which makes the transform a RectTransform), toggle and colour dot.</summary>
    private static Transform Circle(Transform place)
    {
        // Adds the Image to the existing object, turning its Transform into a RectTransform, and
        // gives it a toggle and a "Color" dot child.
        Image ring = place.gameObject.AddComponent<Image>();
        ring.gameObject.AddComponent<Toggle_Elements>();
        Add<Image>("Color", ring.transform);
        return ring.transform;
    }

    private static void BuildLoadingScreen()
    {
        Cameras();
        LoadingScreen loading = Wire(Add<LoadingScreen>("LoadingScreen"));
        // Three background entries, each null.
        loading.backgrounds = new Sprite[3];
        // One tip object is placed under the tip group.
        new GameObject("Tip").transform.SetParent(loading.tipGroupParent.transform, false);
    }

    /// <summary>Where the island's player stands when a world starts, which the main camera looks at from its fixed angle.</summary>
    private static readonly Vector3 PlayerStart = new Vector3(12f, 0.1f, 30f);

    private static void BuildGameplay()
    {
        // A 200 x 1 x 200 box centred at y -0.5 has its top face at y 0, just below PlayerStart's
        // height of 0.1.
        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Terrain");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);

        GameObject sky = new GameObject("Sky Dome");
        sky.tag = "SkyDome";
        // The day cycle starts at hour 8.
        sky.AddComponent<TOD_Sky>().Cycle.Hour = 8f;
        sky.AddComponent<TOD_Time>();
        TOD_Components components = sky.AddComponent<TOD_Components>();
        // The light and the billboard root are children of the sky dome.
        components.Light = new GameObject("Light");
        components.Light.transform.SetParent(sky.transform, false);
        components.Light.AddComponent<NGSS_Directional>();
        components.BillboardTransform = new GameObject("Billboards").transform;
        components.BillboardTransform.SetParent(sky.transform, false);
        sky.AddComponent<TOD_Animation>();
        SkyEffects(sky.GetComponent<TOD_Sky>());

        Cameras();
        // Rotation is set before position, because the position is computed from the camera's
        // forward vector.
        Camera.main.transform.rotation = Quaternion.Euler(35f, 45f, 0f);
        // Backing 20 units along the 35-degree-down, 45-degree-yawed forward leaves PlayerStart
        // centred in view, 20 units ahead.
        Camera.main.transform.position = PlayerStart - Camera.main.transform.forward * 20f;
        // The gameplay database manager is made as a singleton.
        Databases(true);
        Managers(Wire(Add<GameManager>("GameManager")));
        Stats();
        // The pause menu comes before the HUD, because BuildHud sets its screenshot script, HUD
        // groups and extra buttons.
        PauseMenu pause = Pause();
        InventoryUI inventory = BuildHud(pause);
        Player player = BuildPlayer(PlayerStart);
        OcclusionHandler(player);
        Player_ResourceManager pouch = player.playerRecources;
        // The pouch gets the inventory that BuildHud returned, since the player's builder leaves
        // this to the caller.
        pouch.InventoryUI = inventory;
        Counts(inventory, pouch);
        ResourcePopups(inventory);
        // Needs the player's PlayerInput, so it runs after BuildPlayer.
        RebindRows(pause, pouch.GetComponent<PlayerInput>().actions);
        IslandMenuParts(pause, inventory);
        DebugTools();
        Highlights();
        Quests();
        Wire(Add<Quest_Log>("Quest_Log"));
        DroppedPacks(Add<DroppedBackpackManager>("DroppedBackpackManager"));

        TrackPlayer tracks = Add<TrackPlayer>("Level Music");
        tracks.gameObject.AddComponent<AudioSource>();
        tracks.gameObject.AddComponent<AudioSource>();
        // Reset is called by hand once both AudioSources are on the object.
        tracks.Reset();
        GarneZo.Audio.MusicPlayer music = tracks.gameObject.AddComponent<GarneZo.Audio.MusicPlayer>();
        // The private track list holds one 120-second clip, and LevelMusic receives that same
        // clip.
        Set(music, "_tracks", new List<AudioClip> { new AudioClip { name = "Level Track", length = 120f } });
        LevelMusic(music, music.Tracks[0]);
        // The map and building systems are built last.
        BuildMap();
        BuildBuilding();
    }

    /// <summary>The main camera, the EventSystem and the main canvas the cursor reads, as every scene holds them.</summary>
    public static void Cameras()
    {
        GameObject cam = new GameObject("Main Camera");
        // The tag is what Camera.main looks for, and BuildGameplay relies on it.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        GameObject canvas = new GameObject("MainCanvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<MainCanvas>();
        // The canvas is sized to the screen in pixels at build time.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// The player's actions asset: per line the map, the action, the Player handler its PlayerInput event calls ("-" for
    /// none), B(utton), V(alue) or P(ass-through, as a mouse wheel is), the keyboard and mouse binding ("WASD" for the 2D
    /// composite of those keys, "Click" for the left button giving up, the way the point-and-click walk reads it) and the
    /// gamepad binding.
    /// </summary>
    private static readonly string[] ActionTable =
    {
        "Player_Special Move OnPointClickMove V Click <Gamepad>/leftStick",
        "Player_Special Attack OnAttack B <Keyboard>/leftCtrl <Gamepad>/rightTrigger",
        "Player_StandardControls Move OnStandardMove V WASD <Gamepad>/leftStick",
        "Player_StandardControls Attack OnAttack B <Mouse>/leftButton <Gamepad>/rightTrigger",
        "* Jump OnJump B <Keyboard>/space <Gamepad>/buttonSouth",
        "* Roll OnRoll B <Keyboard>/leftShift <Gamepad>/buttonEast",
        "* Secondary OnSecondary B <Mouse>/rightButton <Gamepad>/leftTrigger",
        "* Skill0 OnSkill0 B <Keyboard>/q <Gamepad>/buttonWest",
        "* Skill1 OnSkill1 B <Keyboard>/r <Gamepad>/buttonNorth",
        "* Skill2 OnSkill2 B <Keyboard>/t <Gamepad>/rightShoulder",
        "* Item1 OnItem1 B <Keyboard>/1 -",
        "* Item2 OnItem2 B <Keyboard>/2 -",
        "* Item3 OnItem3 B <Keyboard>/3 -",
        "* Item4 OnItem4 B <Keyboard>/4 -",
        "* Item5 OnItem5 B <Keyboard>/5 -",
        "* Item6 OnItem6 B <Keyboard>/6 -",
        "* Scroll OnScroll P <Mouse>/scroll/y -",
        "* VirtualMouse OnVirtualMouse_Move V - <Gamepad>/rightStick",
        "* HotbarSelector OnMoveHotbarSelector V - <Gamepad>/dpad/x",
        "* UseSelection OnUseHotbarSelection B - <Gamepad>/dpad/up",
        "* Food UseFirstFood B <Keyboard>/f <Gamepad>/dpad/down",
        "* Interact OnInteract B <Keyboard>/e <Gamepad>/leftShoulder",
        "* Inventory OnInventory B <Keyboard>/tab <Gamepad>/select",
        "* Map OnMap B <Keyboard>/m <Gamepad>/leftStickPress",
        "* Edit OnEdit B <Keyboard>/b <Gamepad>/rightStickPress",
        "* Draw DrawOrHolsterWeapons B <Keyboard>/x -",
        "* ScreenShot ToScreenShotMode B <Keyboard>/p -",
        "* DebugConsole ToggleDebugConsole B <Keyboard>/backquote -",
        "* Pause OnPause B <Keyboard>/escape <Gamepad>/start",
        "Edit_ScreenShot_Mode Pan OnPan V WASD <Gamepad>/leftStick",
        "Edit_ScreenShot_Mode Orbit OnOrbit V <Mouse>/delta <Gamepad>/rightStick",
        "Edit_ScreenShot_Mode Zoom OnZoom V <Mouse>/scroll/y <Gamepad>/dpad/y",
        "Edit_ScreenShot_Mode Modifier1 Modifier1 B <Mouse>/middleButton <Gamepad>/leftShoulder",
        "Edit_ScreenShot_Mode Modifier2 Modifier2 B <Keyboard>/leftCtrl -",
        "Edit_ScreenShot_Mode Speed ModifyCameraSpeeds B <Keyboard>/leftShift <Gamepad>/leftStickPress",
        "Edit_ScreenShot_Mode Select SelectBuilding B <Mouse>/leftButton <Gamepad>/buttonSouth",
        "Edit_ScreenShot_Mode Place PlaceBuilding B <Mouse>/leftButton <Gamepad>/buttonSouth",
        "Edit_ScreenShot_Mode Rotate RotateBuilding V <Keyboard>/r <Gamepad>/rightShoulder",
        "Edit_ScreenShot_Mode Height ChangeBuildingHeight V <Mouse>/scroll/y <Gamepad>/dpad/y",
        "Edit_ScreenShot_Mode Fade ChangeFadeLevel V <Keyboard>/pageUp <Gamepad>/dpad/x",
        "Edit_ScreenShot_Mode Ground SetFadeLevelToGround B <Keyboard>/1 -",
        "Edit_ScreenShot_Mode Floor1 SetFadeLevelToFloor_1 B <Keyboard>/2 -",
        "Edit_ScreenShot_Mode Floor2 SetFadeLevelToFloor_2 B <Keyboard>/3 -",
        "Edit_ScreenShot_Mode Floor3 SetFadeLevelToFloor_3 B <Keyboard>/4 -",
        "Edit_ScreenShot_Mode Roof SetFadeLevelToRoof B <Keyboard>/5 -",
        "Edit_ScreenShot_Mode Back BackOutOfCameraModes B <Mouse>/rightButton <Gamepad>/buttonEast",
        "Edit_ScreenShot_Mode Edit ToggleEditMode B <Keyboard>/b <Gamepad>/rightStickPress",
        "Edit_ScreenShot_Mode ScreenShot ToggleScreenShotMode B <Keyboard>/p -",
        "Edit_ScreenShot_Mode ToggleUI ToggleUI B <Keyboard>/h <Gamepad>/buttonNorth",
        "Edit_ScreenShot_Mode Pause OnPause B <Keyboard>/escape <Gamepad>/start",
        "Fishing_Mode Reel ReelLine B <Mouse>/leftButton <Gamepad>/buttonSouth",
        "Fishing_Mode Roll OnRoll B <Keyboard>/leftShift <Gamepad>/buttonEast",
        "Fishing_Mode Cancel CancelFishing B <Mouse>/rightButton <Gamepad>/buttonWest",
        "Fishing_Mode Pause OnPause B <Keyboard>/escape <Gamepad>/start",
        "UI Navigate - V WASD <Gamepad>/leftStick",
        "UI VirtualMouse OnVirtualMouse_Move V - <Gamepad>/rightStick",
        "UI Submit - B <Keyboard>/enter <Gamepad>/buttonSouth",
        "UI Escape OnEscape B <Keyboard>/escape <Gamepad>/start",
        "UI Point - V <Mouse>/position -",
        "UI Click - B <Mouse>/leftButton -",
    };

    /// <summary>The player's two control maps, by Settings.inputIndex: 0 point-and-click, 1 WASD.</summary>
    private static readonly string[] PlayerMaps = { GameInputManager.MOUSE_ACTION_MAP, GameInputManager.WASD_ACTION_MAP };

    /// <summary>The player's actions asset, each action with its keyboard/mouse and gamepad bindings.</summary>
    public static InputActionAsset PlayerActions()
    {
        // Each table line splits on spaces into map ("*" means both player maps), action name,
        // handler, type letter, keyboard binding and gamepad binding. The handler column is read
        // only by BuildPlayer.
        InputActionAsset asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "PlayerControls";
        foreach (string line in ActionTable)
        {
            string[] a = line.Split(' ');
            // For example, "* Jump OnJump B <Keyboard>/space <Gamepad>/buttonSouth" adds a Jump
            // button to each player map, with space in the keyboard scheme and buttonSouth in the
            // gamepad scheme.
            foreach (string mapName in a[0] == "*" ? PlayerMaps : new[] { a[0] })
            {
                // A map is created the first time the table names it and reused after that.
                InputActionMap map = asset.FindActionMap(mapName) ?? asset.AddActionMap(mapName);
                // Any letter other than V or P gives a Button action.
                InputAction action = map.AddAction(a[1], a[3] == "V" ? InputActionType.Value : a[3] == "P" ? InputActionType.PassThrough : InputActionType.Button);
                if (a[4] == "WASD")
                {
                    // W, S, A and D fill the four parts of a 2D vector composite, all in the
                    // keyboard scheme.
                    action.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w", GameInputManager.KEYBOARD_SCHEME).With("Down", "<Keyboard>/s", GameInputManager.KEYBOARD_SCHEME)
                        .With("Left", "<Keyboard>/a", GameInputManager.KEYBOARD_SCHEME).With("Right", "<Keyboard>/d", GameInputManager.KEYBOARD_SCHEME);
                }
                else if (a[4] == "Click")
                {
                    // Only the Up part is bound, so holding the left button reads (0, 1) and
                    // releasing it reads zero.
                    action.AddCompositeBinding("2DVector").With("Up", "<Mouse>/leftButton", GameInputManager.KEYBOARD_SCHEME);
                }
                else if (a[4] != "-")
                {
                    action.AddBinding(a[4], groups: GameInputManager.KEYBOARD_SCHEME);
                }
                // A "-" in the last column leaves the action without a gamepad binding.
                if (a[5] != "-")
                {
                    action.AddBinding(a[5], groups: GameInputManager.GAMEPAD_SCHEME);
                }
            }
        }
        return asset;
    }

    /// <summary>The PlayerInput event of the action, calling the Player's handler, as the scene's PlayerInput events do.</summary>
    public static PlayerInput.ActionEvent Join(InputAction action, Player player, string handler)
    {
        // The event is tied to the given action, and its listener is the Player method named by
        // handler.
        PlayerInput.ActionEvent e = new PlayerInput.ActionEvent(action);
        // GetMethod finds only public methods, and the method must take a CallbackContext and
        // return void; a missing name or a different signature makes CreateDelegate throw.
        e.AddListener((UnityAction<InputAction.CallbackContext>)Delegate.CreateDelegate(typeof(UnityAction<InputAction.CallbackContext>), player, typeof(Player).GetMethod(handler)));
        return e;
    }

    /// <summary>
    /// The player as its prefab holds it, at the given spot: motor, health, input with its actions joined to the Player's
    /// handlers, the model with its clothing as first child, audio, hand snap points, backpack holder, the resource manager
    /// that lives and dies with it, the terrain check that finds each level's ground, and the states' tuning (a roll and
    /// an attack cost hunger). The caller sets the resource manager's HUD, as the scene does.
    /// </summary>
    public static Player BuildPlayer(Vector3 position)
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        // The layer comes from its name; the "Player" layer must be defined for this to work.
        go.layer = LayerMask.NameToLayer("Player");
        go.transform.position = position;
        go.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
        Health health = go.AddComponent<Health>();
        // The player starts at full health, 100 of 100.
        health.maxHP = 100f;
        health.HP = 100f;
        health.dmgColor = DamageColor.Normal;
        // The weaknesses list holds every DamageType value.
        Set(health, "weaknesses", Enum.GetValues(typeof(DamageType)));
        go.AddComponent<UnderTerrainChecker>().updateNearestTerrain = true;
        StatusEffectProcessor effects = go.AddComponent<StatusEffectProcessor>();
        PlayerInput input = go.AddComponent<PlayerInput>();
        // Actions come from ActionTable, and the player starts on the first player map in the
        // keyboard scheme.
        input.actions = PlayerActions();
        input.notificationBehavior = PlayerNotifications.InvokeUnityEvents;
        input.defaultActionMap = PlayerMaps[0];
        input.defaultControlScheme = GameInputManager.KEYBOARD_SCHEME;
        Player_ResourceManager resources = go.AddComponent<Player_ResourceManager>();
        resources.resources = Pouch();

        // The clothing model is built before the other children, so it is the player's first
        // child.
        PlayerClothing model = Clothing(go.transform);
        model.gameObject.AddComponent<Animator>();
        Player_AudioController audio = Add<Player_AudioController>("Audio", go.transform);
        Transform backpack = new GameObject("BackpackHolder").transform;
        backpack.SetParent(go.transform, false);
        ParticleSystem water = Add<ParticleSystem>("WaterParticles", go.transform);

        // The Player is added after the parts it refers to exist, so they can be assigned straight
        // away.
        Player player = go.AddComponent<Player>();
        player.playerRecources = resources;
        player.audioController = audio;
        player.statusEffectProcessor = effects;
        player.lenMesh = model.gameObject;
        player.waterParticles = water;
        player.backPackHolder = backpack;
        player.inputActionMaps = PlayerMaps;
        // Hunger starts at its maximum, and decay uses a constant rate of 1 over the 0 to 1 range.
        player.hunger = player.maxHunger;
        player.decaryRate = AnimationCurve.Constant(0f, 1f, 1f);
        // One snap point per HoldType, indexed by casting i, so the enum's values must run from 0
        // to count-1; each hand sits one unit up in model space.
        ItemSnapPoint[] snaps = new ItemSnapPoint[Enum.GetValues(typeof(HoldType)).Length];
        for (int i = 0; i < snaps.Length; i++)
        {
            Transform hand = new GameObject(((HoldType)i).ToString()).transform;
            hand.SetParent(model.transform, false);
            hand.localPosition = Vector3.up;
            snaps[i] = new ItemSnapPoint { holdType = (HoldType)i, follower = hand };
        }
        Set(player, "snapPoints", snaps);
        // One hotbar slot for each slot of the first backpack (3, Resources/Backpacks/Backpack0).
        for (int i = 0; i < 3; i++)
        {
            // Each hotbar entry starts with no item.
            player.items.Add(new EquippedItem(null, null));
        }
        // The state objects are read from private fields, so the Player must already hold them; a
        // missing field or the wrong type throws.
        LenState_Ground ground = (LenState_Ground)Get(player, "groundState");
        ground.normalizedSpeed = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // Speed in water falls linearly from 1 to 0.5.
        ground.speedInWater = AnimationCurve.Linear(0f, 1f, 1f, 0.5f);
        LenState_Rolling roll = (LenState_Rolling)Get(player, "rollState");
        // The roll lasts 0.5, and the roll interval is also 0.5.
        roll.rollTime = roll.rollInterval = 0.5f;
        roll.speedOverTime = roll.rotOverTime = AnimationCurve.Constant(0f, 1f, 1f);
        // In Fixed mode each time takes the first key at or after it: up to 0.5 evaluates green,
        // and after that white.
        roll.iFrames = new Gradient { mode = GradientMode.Fixed };
        roll.iFrames.SetKeys(new[] { new GradientColorKey(Color.green, 0.5f), new GradientColorKey(Color.white, 1f) }, new GradientAlphaKey[0]);
        // A roll drains 1 hunger and an attack drains 0.5.
        roll.hungerDrain = 1f;
        ((LenState_Attack)Get(player, "attackState")).hungerDrain = 0.5f;
        LenState_Landing landing = (LenState_Landing)Get(player, "landingState");
        // The three fields share one curve object, so changing it through one field changes all
        // three.
        landing.landStrCurve = landing.landTimeCurve = landing.fallDamageCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        landing.landMoveCurve = AnimationCurve.Constant(0f, 1f, 1f);

        // Walks the table with the same map expansion as PlayerActions, so every line finds its
        // action. A "-" handler gives an event with no listener.
        List<PlayerInput.ActionEvent> events = new List<PlayerInput.ActionEvent>();
        foreach (string line in ActionTable)
        {
            string[] a = line.Split(' ');
            foreach (string mapName in a[0] == "*" ? PlayerMaps : new[] { a[0] })
            {
                InputAction action = input.actions.FindActionMap(mapName).FindAction(a[1]);
                events.Add(a[2] == "-" ? new PlayerInput.ActionEvent(action) : Join(action, player, a[2]));
            }
        }
        input.actionEvents = events.ToArray();
        // Control scheme changes are reported to the player.
        input.controlsChangedEvent.AddListener(player.OnControlsChanged);
        // The remaining player parts are added last, on the finished player.
        PlayerParts(player);
        return player;
    }

    /// <summary>The character model's clothing with its seven cosmetic slots.</summary>
    private static PlayerClothing Clothing(Transform parent)
    {
        PlayerClothing clothing = Add<PlayerClothing>("Len", parent);
        // The slot count comes from PlayerClothing's own array; each slot gets a new holder.
        for (int i = 0; i < clothing.cosmeticSlots.Length; i++)
        {
            clothing.cosmeticSlots[i] = new CosmeticMeshHolder();
        }
        return clothing;
    }

    private static InventoryUI BuildHud(PauseMenu pause)
    {
        // The returned HUD transform's parent holds the gameplay Camera, and the camera manager
        // and depth of field below are read from that parent.
        Transform hud = MainCameraNew();
        hud.parent.gameObject.AddComponent<CameraManager>().gameplayCamera = hud.parent.GetComponent<Camera>();
        // The Cinemachine camera carries the controller, its virtual camera, an offset and a
        // recomposer before CameraRig finishes it.
        GameObject cm = new GameObject("CM Camera");
        CameraController camera = cm.AddComponent<CameraController>();
        camera.virtualCam = cm.AddComponent<Cinemachine.CinemachineVirtualCamera>();
        cm.AddComponent<Cinemachine.CinemachineCameraOffset>();
        cm.AddComponent<Cinemachine.CinemachineRecomposer>();
        CameraRig(cm);
        ScreenshotMode shots = Wire(Add<ScreenshotMode>("ScreenshotMode"));
        shots.postProccess = ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>();
        shots.dofEffect = hud.parent.GetComponent<DepthOfFieldEffect>();
        // Screenshot mode hides the whole HUD; its own UI group starts hidden.
        shots.turnOffUI = new[] { hud.gameObject };
        shots.hideScreenshotUI = new GameObject[0];
        shots.screenshotUIGroup.SetActive(false);
        // Links the pause menu to screenshot mode and then adds the pause buttons, which include
        // Screenshot.
        pause.screenshotScript = shots;
        PauseButtons(pause);
        shots.ambOccToggleElement = Toggle("AmbientOcclusion", shots.transform);
        shots.colourToggleElement = Toggle("Grading", shots.transform);
        shots.vigToggleElement = Toggle("Vignette", shots.transform);
        ScreenshotPanel(shots);
        ScreenEffects effects = Wire(Add<ScreenEffects>("ScreenEffects"));
        effects.fadeUI.gameObject.AddComponent<Animator>();

        DamageNumbers();

        // The drag-drop manager lives on a RectTransform object and is wired like the others.
        Wire(Add<RectTransform>("UIDragDropManager").gameObject.AddComponent<UIDragDropManager>());
        InventoryUI inventory = Inventory(hud);
        // The popup wakes first, registering as the ItemPopup menu, before the hotbar's Awake hides it.
        ItemPopupMenu popup = Add<ItemPopupMenu>("PopupMenu");
        // Registers the popup under the ItemPopup menu type.
        MenuType(popup, RadialMenuType.ItemPopup);
        ItemPopup(popup);
        Hotbar hotbar = Ui<Hotbar>("Hotbar", hud);
        hotbar.gameObject.AddComponent<UIScaler>();
        hotbar.gameObject.AddComponent<AudioSource>();
        hotbar.popupMenu = popup;
        hotbar.roll = Wire(Add<AbilitySlot>("Roll", hotbar.transform));
        hotbar.secondaryAbility = Wire(Add<AbilitySlot>("SecondaryAbility", hotbar.transform));
        for (int i = 0; i < hotbar.abilitySlots.Length; i++)
        {
            hotbar.abilitySlots[i] = Wire(Add<AbilitySlot>("Ability " + i, hotbar.transform));
        }
        hotbar.slotHolder = new GameObject("Slots");
        hotbar.slotHolder.transform.SetParent(hotbar.transform, false);
        // Six item slots, the same number as the Item1 to Item6 actions.
        for (int i = 0; i < 6; i++)
        {
            ItemSlot slot = Wire(Ui<ItemSlot>("Slot " + i, hotbar.slotHolder.transform));
            slot.boarder = Ui<Image>("Border", slot.transform);
        }
        hotbar.selector = Ui<Image>("Selector", hotbar.transform);
        hotbar.healthFX = HealthEffects(hud);
        // Wire runs after popupMenu, roll, the ability slots, slotHolder, selector and healthFX
        // are set, so it fills only the hotbar's other references.
        Wire(hotbar);
        PopupControls(hotbar);
        // The groups that the settings' HUD toggle hides.
        pause.hudGroup = new[] { hotbar.gameObject.AddComponent<CanvasGroup>(), inventory.gameObject.AddComponent<CanvasGroup>() };
        // The remaining HUD parts are built on the finished hotbar.
        BuildHudParts(hotbar);
        return inventory;
    }

    private static Toggle_Elements Toggle(string name, Transform parent)
    {
        // The group, object and hover lists are empty arrays and both events are new, so none of
        // them is null.
        Toggle_Elements toggle = Ui<Toggle_Elements>(name, parent);
        toggle.gameObject.AddComponent<Image>();
        toggle.toggleGroup = new Toggle_Elements[0];
        toggle.toggleObjects = toggle.hoverObjects = new GameObject[0];
        toggle.onActivate = new UnityEvent();
        toggle.onDisable = new UnityEvent();
        return toggle;
    }

    /// <summary>An inactive holder under the parent (or at the root) for the prefabs that copies are made from.</summary>
    private static Transform Prefabs(Transform parent)
    {
        // The holder is made inactive, so templates placed under it never show or run; a null
        // parent leaves it at the scene root.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        prefabs.transform.SetParent(parent, false);
        return prefabs.transform;
    }

    /// <summary>A UI element: an object with a RectTransform holding the component.</summary>
    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        // Created with a RectTransform from the start, so no later UI component has to swap the
        // Transform out.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
