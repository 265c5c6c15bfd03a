using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Game.Tests.SavesJobs
{
    /// <summary>Builds scene objects with their inspector references wired, and restores the static scene hooks a reset clears.</summary>
    internal static class SavesKit
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A new object holding T, every unset engine-typed field given its own child object, set up before Awake.</summary>
        public static T Wired<T>(Action<T> set = null, GameObject go = null) where T : Component
        {
            T c = null;
            Engine.Build(() =>
            {
                c = (go ?? new GameObject(typeof(T).Name)).AddComponent<T>();
                Fill(c);
                set?.Invoke(c);
            });
            return c;
        }

        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    object v = f.GetValue(c);
                    Type ft = f.FieldType;
                    if (v is UnityEngine.Object o && o != null || v != null && !(v is UnityEngine.Object))
                    {
                        continue;
                    }
                    if (ft == typeof(GameObject))
                    {
                        f.SetValue(c, Child(c, f.Name));
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && c.GetComponent(ft) != null && ft != typeof(Transform))
                    {
                        f.SetValue(c, c.GetComponent(ft));
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && ft.Namespace != null && !ft.IsAbstract)
                    {
                        GameObject child = Child(c, f.Name);
                        f.SetValue(c, ft == typeof(Transform) ? child.transform : child.GetComponent(ft) ?? child.AddComponent(ft));
                    }
                    else if (ft.IsArray && v == null)
                    {
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                }
            }
        }

        private static GameObject Child(Component c, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(c.transform);
            return go;
        }

        /// <summary>The host's PauseMenu, which every scene holds.</summary>
        public static PauseMenu Pause()
        {
            PauseMenu pause = null;
            Engine.Build(() => pause = Scenes.Pause());
            return pause;
        }

        /// <summary>The menu's MainMenu, PauseMenu and save-slot list with its slot prefab (an inactive template, as a prefab asset is).</summary>
        public static SaveFileUIManager Slots()
        {
            Pause();
            MainMenu menu = Wired<MainMenu>(m => m.loadSounds = new[] { new Stem.ID("a"), new Stem.ID("b") });
            GameObject template = new GameObject("Slot");
            template.SetActive(false);
            SaveSlot prefab = Wired<SaveSlot>(null, template);
            return Wired<SaveFileUIManager>(u =>
            {
                u.menu = menu;
                u.slotPrefab = prefab;
                u.levelSpriteBanners = new[] { Sprite.Create(null, default, default), null };
            });
        }

        /// <summary>The folder the saves live in (the signed-in Steam account's).</summary>
        public static string SaveFolder() => System.IO.Path.Combine(Application.persistentDataPath, "Steam", Steamworks.SteamUser.GetSteamID().ToString());

        /// <summary>A fresh session: scene hooks in place, the menu entered once (it rescans the saves).</summary>
        public static void Fresh()
        {
            NamedSingleton.namedSingletons.Clear();
            SaveManager.loadMask = SaveLoadMask.None;
            Rehook();
            SceneManager.LoadScene(1);
            Engine.Step(0.1f);
        }

        /// <summary>Loads the named scene holding what build makes.</summary>
        public static void Enter(string scene, Action build = null)
        {
            Engine.SceneBuilder = s =>
            {
                if (s.name == scene)
                {
                    Pause();
                    build?.Invoke();
                }
            };
            SceneManager.LoadScene(scene);
            Engine.Step(0.1f);
        }

        /// <summary>Writes a save file as the game writes it.</summary>
        public static SaveFile Write(string world, Action<SaveFile> set = null)
        {
            SaveFile f = new SaveFile(0, "1.1", world);
            set?.Invoke(f);
            SaveManager.WriteSaveToFile(f, world + "_MAIN");
            return f;
        }

        /// <summary>The gameplay scene's sky dome (tagged, with its clock and sun light) and GameManager.</summary>
        public static GameManager Sky(float hour)
        {
            GameObject dome = new GameObject("Sky Dome");
            dome.tag = "SkyDome";
            dome.AddComponent<TOD_Sky>().Cycle.Hour = hour;
            dome.AddComponent<TOD_Time>().DayLengthInMinutes = 30f;
            TOD_Components parts = dome.AddComponent<TOD_Components>();
            parts.Light = new GameObject("Light");
            parts.Light.AddComponent<NGSS_Directional>();
            new GameObject("Terrain").AddComponent<Terrain>();
            return new GameObject("GameManager").AddComponent<GameManager>();
        }

        /// <summary>Enters the gameplay scene holding its sky, GameManager and player.</summary>
        public static Player Play(string scene, Vector3 position, params string[] actions) => Play(scene, position, NewActions(), actions);

        public static Player Play(string scene, Vector3 position, InputActionAsset asset, params string[] actions)
        {
            Player player = null;
            Enter(scene, () =>
            {
                Sky(10f);
                player = Player(position, asset, actions);
            });
            return player;
        }

        /// <summary>Whether the file of world W was written.</summary>
        public static bool Saved(string file) => System.IO.File.Exists(System.IO.Path.Combine(SaveFolder(), "Save_W", file + ".len"));

        /// <summary>
        /// The host's player as a gameplay scene holds it (with ground, camera and HUD), its PlayerInput holding the given asset and
        /// reaching the Player's handlers through action events; actions are "[Map/]Name:Handler" pairs (default map
        /// "Player_StandardControls").
        /// </summary>
        public static Player Player(Vector3 position, params string[] actions) => Player(position, NewActions(), actions);

        public static InputActionAsset NewActions()
        {
            InputActionAsset asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.AddActionMap("Player_StandardControls");
            asset.AddActionMap("UI");
            asset.AddActionMap("Edit_ScreenShot_Mode");
            return asset;
        }

        public static Player Player(Vector3 position, InputActionAsset asset, params string[] actions)
        {
            InputActionMap map = asset.FindActionMap("Player_StandardControls");
            Player player = null;
            Engine.Build(() =>
            {
                GameObject ground = new GameObject("Ground");
                ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
                ground.transform.position = new Vector3(0f, -0.5f, 0f);
                Scenes.Cameras();
                Scenes.Databases(true);
                InventoryUI hud = Scenes.Inventory(null);
                Wired<UIDragDropManager>();
                player = Scenes.BuildPlayer(position);
                player.playerRecources.InventoryUI = hud;
                PlayerInput input = player.GetComponent<PlayerInput>();
                input.actions = asset;
                input.defaultActionMap = map.name;
                player.inputActionMaps = new[] { map.name, map.name };
                var events = new System.Collections.Generic.List<PlayerInput.ActionEvent>();
                foreach (string pair in actions)
                {
                    string[] parts = pair.Split(':');
                    string[] path = parts[0].Contains('/') ? parts[0].Split('/') : new[] { map.name, parts[0] };
                    InputActionMap m = asset.FindActionMap(path[0]);
                    events.Add(Scenes.Join(m.FindAction(path[1]) ?? m.AddAction(path[1], InputActionType.Button), player, parts[1]));
                }
                input.actionEvents = events.ToArray();
            });
            return player;
        }

        /// <summary>Presses a button action as PlayerInput delivers it (started, performed), then releases it.</summary>
        public static void Press(Player player, string action)
        {
            InputAction a = player.playerInput.actions.FindAction(action);
            a.Raise(1f);
            Engine.Step(0.02f);
            a.Raise(0f);
        }

        /// <summary>Makes sure the sceneLoaded hooks of the game's BeforeSceneLoad method and static constructors are in place, once each, in the start's order.</summary>
        public static void Rehook()
        {
            foreach (Type t in new[] { typeof(ErrorLogger), typeof(Settings), typeof(TimeData) })
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            }
            Delegate hooks = (Delegate)typeof(SceneManager).GetField("sceneLoaded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            AddedGameManagerHook = hooks == null || Array.IndexOf(hooks.GetInvocationList(), GameManagerHook) < 0;
            Hook(GameManagerHook);
            Hook(Handler(typeof(ErrorLogger), "LogSceneLoad"));
            Hook(Handler(typeof(Settings), "LoadOnLevelChange"));
            Hook(Handler(typeof(TimeData), "RecordTimeOnLevelLoad"));
        }

        /// <summary>Whether Rehook added GameManager's hook (the host's start adds it; tests of other parts run without it).</summary>
        public static bool AddedGameManagerHook;

        public static Action<Scene, LoadSceneMode> GameManagerHook => Handler(typeof(GameManager), "SceneManager_sceneLoaded");

        private static Action<Scene, LoadSceneMode> Handler(Type t, string method) => (Action<Scene, LoadSceneMode>)Delegate.CreateDelegate(
            typeof(Action<Scene, LoadSceneMode>), t.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public));

        private static void Hook(Action<Scene, LoadSceneMode> h)
        {
            SceneManager.sceneLoaded -= h;
            SceneManager.sceneLoaded += h;
        }
    }

    /// <summary>Base of these tests: leaves the game's static save and scene-change state as a new run has it.</summary>
    public abstract class SavesTest : EngineTest, IDisposable
    {
        public new void Dispose()
        {
            SaveManager.loadMask = SaveLoadMask.None;
            SaveManager.currentFileIndex = -1;
            SaveManager.saveFiles.Clear();
            SaveManager.saveFolders.Clear();
            SaveManager.saveLock = false;
            TimeData.timeBeforeLevelLoad = new TimeData(0, 0, 0, 7.4f);
            LevelPortal.DestinationPortal = "";
            if (SavesKit.AddedGameManagerHook)
            {
                SceneManager.sceneLoaded -= SavesKit.GameManagerHook;
                SavesKit.AddedGameManagerHook = false;
            }
            base.Dispose();
        }
    }
}
