using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>Fills each scene with the objects its scene file would hold, as far as the game's start chain reaches.</summary>
public static class Scenes
{
    /// <summary>Length of the intro clip in seconds.</summary>
    public const float IntroLength = 3f;

    /// <summary>Called by the engine when a scene loads.</summary>
    public static void Build(Scene scene)
    {
        switch (scene.name)
        {
            case "IntroScreen":
                IntroScene intro = new GameObject("Intro").AddComponent<IntroScene>();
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
    /// objects, as the scene's wiring would. References to the game's own types are set by the caller.
    /// </summary>
    public static T Wire<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(component) != null
                    || !typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.IsAbstract || ft.Assembly != typeof(GameObject).Assembly)
                {
                    continue;
                }
                object value;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    GameObject child = new GameObject(f.Name);
                    child.transform.SetParent(component.transform, false);
                    value = ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                }
                else
                {
                    value = typeof(ScriptableObject).IsAssignableFrom(ft) ? ScriptableObject.CreateInstance(ft) : Activator.CreateInstance(ft, true);
                }
                f.SetValue(component, value);
            }
        }
        return component;
    }

    /// <summary>Sets a private serialized field, as the scene file does.</summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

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
        PauseMenu pause = Pause();

        Databases(false);
        CharacterCustomizer customizer = Wire(Add<CharacterCustomizer>("CharacterCustomizer"));
        customizer.clothing = Clothing(customizer.transform);
        customizer.clothing.gameObject.SetActive(false);
        GameObject colorButton = new GameObject("ColorButton");
        colorButton.SetActive(false);
        colorButton.AddComponent<Button>();
        Add<Image>("Color", colorButton.transform);
        Wire(colorButton.AddComponent<ColorButton>());
        customizer.colorButtonPrefab = colorButton;
        customizer.hairCircle = Circle(customizer.hairCircle);
        customizer.jacketCircle = Circle(customizer.jacketCircle);
        customizer.shirtCircle = Circle(customizer.shirtCircle);
        customizer.pantCircle = Circle(customizer.pantCircle);

        MainMenu menu = Wire(Add<MainMenu>("MainMenu"));
        menu.customizer = customizer;
        menu.loadSounds = new Stem.ID[2];
        foreach (Cinemachine.CinemachineVirtualCamera cam in new[] { menu.mainTarget, menu.customizerTarget, menu.saveSlotsTarget })
        {
            cam.gameObject.AddComponent<Cinemachine.CinemachineCameraOffset>();
        }
        OnClick(menu.playButton, menu.OpenSaves);
        OnClick(Add<RectTransform>("Start", menu.customizerGroup.transform).gameObject, () => menu.StartGame(true));

        SaveFileUIManager saves = Add<SaveFileUIManager>("SaveFileUIManager");
        saves.menu = menu;
        saves.slotParent = menu.saveSlotGroup.transform;
        for (int i = 0; i < SaveManager.maxSaves; i++)
        {
            SaveSlot slot = Wire(Add<SaveSlot>("SaveSlot " + i, saves.slotParent));
            slot.playButton.onClick.AddListener(slot.PlaySave);
            slot.createButton.onClick.AddListener(slot.CreateNewSave);
            slot.deleteButton.onClick.AddListener(slot.DeleteSave);
            saves.slots.Add(slot);
        }
    }

    /// <summary>Gives the object a Button that calls the action, as the scene's button events do.</summary>
    private static void OnClick(GameObject go, UnityEngine.Events.UnityAction action)
    {
        go.AddComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>The pause and settings menu, with the frame cap choices its settings read.</summary>
    public static PauseMenu Pause()
    {
        PauseMenu pause = Wire(Add<PauseMenu>("PauseMenu"));
        OnClick(pause.SaveToMenuButton, pause.MainMenu);
        OnClick(pause.SaveAndExitButton, pause.QuitGame);
        pause.frameCapDropdown.AddOptions(new System.Collections.Generic.List<string> { "30", "60", "90", "120", "Unlimited" });
        return pause;
    }

    /// <summary>The DataBase_Manager with its databases: one cosmetic of each type with one unlocked skin.</summary>
    private static DataBase_Manager Databases(bool singleton)
    {
        DataBase_Manager db = Add<DataBase_Manager>("DataBase_Manager");
        db.makeSingleton = singleton;
        db.weaponDB = ScriptableObject.CreateInstance<WeaponDataBase>();
        db.weaponDB.weapons = new ItemEntry();
        db.consumableDB = ScriptableObject.CreateInstance<ConsumablesDataBase>();
        db.constructDB = ScriptableObject.CreateInstance<ConstructDatabase>();
        db.tutorialDB = ScriptableObject.CreateInstance<TutorialDatabase>();
        db.cosmeticsDB = ScriptableObject.CreateInstance<CosmeticDatabase>();
        GameObject pack = new GameObject("Backpack");
        pack.SetActive(false);
        for (int i = 0; i < db.backPackLevels.Length; i++)
        {
            db.backPackLevels[i] = ScriptableObject.CreateInstance<BackpackProfile>();
            db.backPackLevels[i].prefab = pack;
        }
        foreach (CosmeticWrapper wrapper in db.cosmeticsDB.cosmetics.Values)
        {
            Cosmetic cosmetic = ScriptableObject.CreateInstance<Cosmetic>();
            cosmetic.skins = new[] { new CosmeticSkin { defaultSkin = true, unlocked = true, materials = new Material[0], cost = new Cost[0] } };
            wrapper.cosmetics = new[] { cosmetic };
        }
        return db;
    }

    /// <summary>A colour circle of the customizer: its Image (which makes the transform a RectTransform), toggle and colour dot.</summary>
    private static Transform Circle(Transform place)
    {
        Image ring = place.gameObject.AddComponent<Image>();
        ring.gameObject.AddComponent<Toggle_Elements>();
        Add<Image>("Color", ring.transform);
        return ring.transform;
    }

    private static void BuildLoadingScreen()
    {
        LoadingScreen loading = Wire(Add<LoadingScreen>("LoadingScreen"));
        loading.backgrounds = new Sprite[3];
        new GameObject("Tip").transform.SetParent(loading.tipGroupParent.transform, false);
    }

    private static void BuildGameplay()
    {
        GameObject ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);

        GameObject sky = new GameObject("Sky Dome");
        sky.tag = "SkyDome";
        sky.AddComponent<TOD_Sky>().Cycle.Hour = 8f;
        sky.AddComponent<TOD_Time>();
        TOD_Components components = sky.AddComponent<TOD_Components>();
        components.Light = new GameObject("Light");
        components.Light.transform.SetParent(sky.transform, false);
        components.Light.AddComponent<NGSS_Directional>();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        Databases(true);
        Wire(Add<GameManager>("GameManager"));
        StatsManager stats = Add<StatsManager>("StatsManager");
        Set(stats, "m_StatsDB", ScriptableObject.CreateInstance<StatsDatabase>());
        Set(stats, "achievementDatabase", ScriptableObject.CreateInstance<AchievementDatabase>());
        Pause();
        InventoryUI inventory = BuildHud();
        Player_ResourceManager resources = Add<Player_ResourceManager>("Player_ResourceManager");
        resources.InventoryUI = inventory;
        BuildPlayer().playerRecources = resources;
        Wire(Add<Quest_Manager>("Quest_Manager"));
        Wire(Add<Quest_Log>("Quest_Log"));
    }

    private static Player BuildPlayer()
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        go.transform.position = new Vector3(12f, 0.1f, 30f);
        go.AddComponent<CapsuleCollider>();
        go.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
        Health health = go.AddComponent<Health>();
        health.maxHP = 100f;
        health.HP = 100f;
        go.AddComponent<UnderTerrainChecker>();
        UnityEngine.InputSystem.PlayerInput input = go.AddComponent<UnityEngine.InputSystem.PlayerInput>();
        input.actions = ScriptableObject.CreateInstance<UnityEngine.InputSystem.InputActionAsset>();
        foreach (string map in new[] { GameInputManager.MOUSE_ACTION_MAP, GameInputManager.WASD_ACTION_MAP, "UI", GameInputManager.EDIT_MODE_ACTION_MAP, GameInputManager.FISHING_ACTION_MAP })
        {
            UnityEngine.InputSystem.InputActionSetupExtensions.AddActionMap(input.actions, map);
        }
        input.defaultActionMap = GameInputManager.MOUSE_ACTION_MAP;
        input.defaultControlScheme = GameInputManager.KEYBOARD_SCHEME;
        GameObject model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<Animator>();
        Clothing(go.transform).transform.SetParent(model.transform, false);
        StatusEffectProcessor effects = go.AddComponent<StatusEffectProcessor>();
        Player_AudioController audio = Wire(model.AddComponent<Player_AudioController>());
        Player player = Wire(go.AddComponent<Player>());
        player.audioController = audio;
        player.statusEffectProcessor = effects;
        player.inputActionMaps = new[] { GameInputManager.MOUSE_ACTION_MAP, GameInputManager.WASD_ACTION_MAP };
        return player;
    }

    /// <summary>The character model's clothing with its seven cosmetic slots.</summary>
    private static PlayerClothing Clothing(Transform parent)
    {
        PlayerClothing clothing = Add<PlayerClothing>("Len", parent);
        for (int i = 0; i < clothing.cosmeticSlots.Length; i++)
        {
            clothing.cosmeticSlots[i] = new CosmeticMeshHolder();
        }
        return clothing;
    }

    private static InventoryUI BuildHud()
    {
        GameObject cm = new GameObject("CM Camera");
        cm.AddComponent<Cinemachine.CinemachineVirtualCamera>();
        cm.AddComponent<Cinemachine.CinemachineRecomposer>();
        ScreenEffects effects = Wire(Add<ScreenEffects>("ScreenEffects"));
        effects.fadeUI.gameObject.AddComponent<Animator>();

        Wire(Add<RectTransform>("UIDragDropManager").gameObject.AddComponent<UIDragDropManager>());
        InventoryUI inventory = Wire(Add<InventoryUI>("InventoryUI"));
        GameObject notice = new GameObject("Notification");
        notice.SetActive(false);
        notice.AddComponent<Animator>();
        inventory.notificationPrefab = Wire(notice.AddComponent<NotificationController>());
        Hotbar hotbar = Add<Hotbar>("Hotbar");
        hotbar.gameObject.AddComponent<AudioSource>();
        hotbar.popupMenu = Add<ItemPopupMenu>("PopupMenu", hotbar.transform);
        hotbar.roll = Wire(Add<AbilitySlot>("Roll", hotbar.transform));
        hotbar.secondaryAbility = Wire(Add<AbilitySlot>("SecondaryAbility", hotbar.transform));
        for (int i = 0; i < hotbar.abilitySlots.Length; i++)
        {
            hotbar.abilitySlots[i] = Wire(Add<AbilitySlot>("Ability " + i, hotbar.transform));
        }
        Wire(hotbar);
        return inventory;
    }
}
