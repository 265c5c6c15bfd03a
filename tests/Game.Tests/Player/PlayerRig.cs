/*
 * Builds the player scene for a test and offers helpers for items, input and time. The static
 * constructor records the writable static fields of PlayerInfo and LenState_Base once. Each new
 * rig writes those values back, calls PlayerInfo.Reset, then builds the ground, cameras,
 * databases, stats, inventory, damage numbers, a six-slot hotbar and the player. The setup
 * callback runs inside that build after the item list is cleared, so tests add start items there.
 * Prefab, Profile and Wire make inactive templates and fill their empty references, and Run,
 * StepUntil and Press advance time in 0.02 s frames.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Tests.PlayerJobs
{
    /// <summary>
    /// The player as the game scene holds it (the host's, its controls set to WASD and no start items) with ground, camera and
    /// HUD.
    /// </summary>
    internal sealed class PlayerRig
    {
        public readonly Player Player;

        /// <summary>
        /// Keyed by field, so each static is restored to the value it had when PlayerRig was first
        /// used.
        /// </summary>
        private static readonly Dictionary<FieldInfo, object> StartValues = new Dictionary<FieldInfo, object>();

        static PlayerRig()
        {
            foreach (Type t in new[] { typeof(PlayerInfo), typeof(LenState_Base) })
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Readonly and const fields are skipped because SetValue cannot write them.
                    if (!f.IsInitOnly && !f.IsLiteral)
                    {
                        StartValues[f] = f.GetValue(null);
                    }
                }
            }
        }

        public PlayerRig(Action<Player> setup = null, Vector3 position = default)
        {
            EngineTest.KeepStatics(typeof(Settings));
            // Start values are restored before Reset runs, so Reset works on a clean slate.
            foreach (KeyValuePair<FieldInfo, object> start in StartValues)
            {
                start.Key.SetValue(null, start.Value);
            }
            // Reset is non-public and looked up by name. If it is renamed, GetMethod returns null
            // and Invoke throws NullReferenceException.
            typeof(PlayerInfo).GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Settings.inputIndex = 1;
            SaveManager.loadMask = 0;
            // The cursor manager the menu leaves behind, there before the player hands over its input.
            _ = Cursor_Manager.Instance;
            Player player = null;
            Engine.Build(() =>
            {
                // Solid (non-trigger) ground, 200 by 200, with its top at y 0.
                Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), false);
                Scenes.Cameras();
                DataBase_Manager db = Scenes.Databases(true);
                // The only backpack level gives six hotbar slots. That is why the player ends up
                // with six items.
                BackpackProfile pack = ScriptableObject.CreateInstance<BackpackProfile>();
                pack.prefab = new GameObject("Pack");
                pack.hotbarSlots = 6;
                db.backPackLevels = new[] { pack };
                Scenes.Stats();
                InventoryUI hud = Scenes.Inventory(null);
                Scenes.DamageNumbers();
                GameObject bar = new GameObject("Hotbar");
                bar.AddComponent<AudioSource>();
                // The hotbar's AbilitySlot and ItemPopupMenu references also get children, besides
                // engine types.
                Hotbar hotbar = Wire(bar.AddComponent<Hotbar>(), typeof(AbilitySlot), typeof(ItemPopupMenu));
                // Six slot children under slotHolder, matching the backpack's hotbarSlots.
                for (int i = 0; i < 6; i++)
                {
                    GameObject slot = new GameObject("Slot" + i);
                    slot.transform.SetParent(hotbar.slotHolder.transform);
                    Wire(slot.AddComponent<ItemSlot>());
                }

                player = Scenes.BuildPlayer(position);
                player.playerRecources.InventoryUI = hud;
                player.GetComponent<PlayerInput>().defaultActionMap = GameInputManager.WASD_ACTION_MAP;
                // Cleared before setup, so the only items are those the callback adds.
                player.items.Clear();
                setup?.Invoke(player);
            });
            Player = player;
            // After the build, each item's profile is entered in WeaponDB. The indexer overwrites
            // a profile listed twice.
            foreach (EquippedItem item in player.items)
            {
                DataBase_Manager.WeaponDB.weapons[item.profile] = new WeaponDBInfo(true, true);
            }
        }

        /// <summary>
        /// Looks names up in the current map, so after a map switch only that map's actions are
        /// found.
        /// </summary>
        public InputAction this[string name] => Player.playerInput.currentActionMap.FindAction(name);

        private static GameObject assets;

        /// <summary>A prefab asset: kept under an inactive root, so only its clones run.</summary>
        public static T Prefab<T>(string name, bool ui = false) where T : Component
        {
            // The root is static and created once inactive, and it is shared by every later
            // prefab.
            if (assets == null)
            {
                assets = new GameObject("Assets");
                assets.SetActive(false);
            }
            GameObject prefab = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            prefab.transform.SetParent(assets.transform);
            return prefab.AddComponent<T>();
        }

        /// <summary>A HUD part as its prefab holds it: each empty serialized UI reference (or of the given game types) gets a child.</summary>
        public static T Wire<T>(T part, params Type[] gameParts) where T : Component
        {
            // Walks from the runtime type up to, but not including, MonoBehaviour. DeclaredOnly
            // visits each field once.
            for (Type t = part.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Array fields are judged by their element type.
                    Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                    // TMP_Text is abstract, so those fields get a TextMeshProUGUI.
                    ft = ft == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : ft;
                    // A concrete type from the module that defines GameObject counts as an engine
                    // part. Game types count only when listed in gameParts.
                    bool engine = ft.Assembly == typeof(GameObject).Assembly && !ft.IsAbstract;
                    // Only public or [SerializeField] fields are filled, and only when they hold a
                    // GameObject or an eligible component.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !(ft == typeof(GameObject)
                        || (typeof(Component).IsAssignableFrom(ft) && (engine || Array.IndexOf(gameParts, ft) >= 0))))
                    {
                        continue;
                    }
                    // A single field is wrapped in a one-element array so both kinds go through
                    // one loop. An existing array keeps its length.
                    Array items = f.GetValue(part) as Array ?? new object[] { f.GetValue(part) };
                    for (int i = 0; i < items.Length; i++)
                    {
                        // The cast lets Unity's equality decide emptiness, so a destroyed object
                        // counts as empty too.
                        if (items.GetValue(i) as UnityEngine.Object == null)
                        {
                            // The child is named after the field and index, for example
                            // "slotHolder0".
                            GameObject child = new GameObject(f.Name + i);
                            child.transform.SetParent(part.transform);
                            // A Transform cannot be added as a component, so the child's own
                            // transform is used.
                            object made = ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft);
                            if (made is MonoBehaviour mb)
                            {
                                // New MonoBehaviours are wired in turn with the same gameParts,
                                // filling nested references.
                                Wire(mb, gameParts);
                            }
                            if (f.FieldType.IsArray)
                            {
                                items.SetValue(made, i);
                            }
                            else
                            {
                                f.SetValue(part, made);
                            }
                        }
                    }
                }
            }
            return part;
        }

        /// <summary>
        /// Trigger by default; the ground passes false to be solid.
        /// </summary>
        public static BoxCollider Box(string name, Vector3 at, Vector3 size, bool trigger = true)
        {
            BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = at;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>A fixed-mode gradient from (colour, end time) pairs.</summary>
        public static Gradient Phases(params object[] keys)
        {
            // Keys come in (Color, float) pairs. Integer division drops an odd trailing entry, and
            // no alpha keys are set.
            GradientColorKey[] colours = new GradientColorKey[keys.Length / 2];
            for (int i = 0; i < colours.Length; i++)
            {
                // The unboxing casts need a boxed Color and a boxed float; a double like 0.2
                // throws InvalidCastException.
                colours[i] = new GradientColorKey((Color)keys[2 * i], (float)keys[2 * i + 1]);
            }
            Gradient g = new Gradient { mode = GradientMode.Fixed };
            g.SetKeys(colours, new GradientAlphaKey[0]);
            return g;
        }

        /// <summary>A one-second swing: inactive, active, crit window, queue window, end.</summary>
        public static Attack Swing(float damage = 10f)
        {
            AttackAnimation anim = ScriptableObject.CreateInstance<AttackAnimation>();
            anim.attackClip = new AnimationClip { name = "Swing", length = 1f };
            // The clip is 1 s long, so these key times are seconds: grey to 0.2, red to 0.5, blue
            // to 0.6, green to 0.8, white to 1.
            anim.phases = Phases(Color.grey, 0.2f, Color.red, 0.5f, Color.blue, 0.6f, Color.green, 0.8f, Color.white, 1f);
            anim.atkRotStr = AnimationCurve.Constant(0f, 1f, 1f);
            // Constant rotation strength 1, with zero y and forward curves, so a swing turns the
            // player but does not move it.
            anim.yAxisAdjust = anim.zFwdCurve = AnimationCurve.Constant(0f, 1f, 0f);
            // Costs are an empty array, so every swing is free.
            return new Attack { attkAnim = anim, hitInfo = new HitInformation { DMG = damage }, atkCost = new Cost[0] };
        }

        /// <summary>A sword: two basic swings, one special, a hitbox child hitting the given layers.</summary>
        public static ItemProfile Sword(LayerMask hits = default)
        {
            return Profile<Weapon>("Sword", setup: w =>
            {
                w.basicAttacks = new[] { Swing(), Swing() };
                // One special swing of 30 damage with a 5 s cooldown.
                w.specialAttacks = new[] { Swing(30f) };
                w.specialAttacks[0].coolDown = 5f;
                GameObject box = new GameObject("Hitbox");
                box.transform.SetParent(w.transform);
                box.transform.localPosition = new Vector3(0f, 1f, 1f);
                // The hitbox starts inactive. With the default mask of 0 it hits no layer.
                box.SetActive(false);
                box.AddComponent<BoxCollider>().isTrigger = true;
                w.primaryHitBoxes = new[] { box.AddComponent<Hitbox>() };
                w.primaryHitBoxes[0].hitMask = hits;
                w.hitSpawn = box.transform;
            });
        }

        /// <summary>
        /// Creates the item template under the inactive root and runs setup on it. Then it makes an
        /// ItemProfile naming that template, and sets back onto the item a public "profile" or
        /// "item" field if the type has one.
        /// </summary>
        public static ItemProfile Profile<T>(string name, ActivationType activation = ActivationType.Primary, Handedness hands = Handedness.OneHanded, Action<T> setup = null)
            where T : Equipable
        {
            T item = Prefab<T>(name);
            item.activationSource = activation;
            item.handedness = hands;
            setup?.Invoke(item);
            ItemProfile profile = ScriptableObject.CreateInstance<ItemProfile>();
            // Both ItemProfile's own name and the Unity object name are set.
            profile.name = ((UnityEngine.Object)profile).name = name;
            profile.item = item;
            profile.activationSource = activation;
            profile.handedness = hands;
            (typeof(T).GetField("profile") ?? typeof(T).GetField("item"))?.SetValue(item, profile);
            return profile;
        }

        /// <summary>
        /// Profiles are added in order, so the argument position becomes the hotbar index read by
        /// rig[i].
        /// </summary>
        public static void StartItems(Player player, params ItemProfile[] profiles)
        {
            foreach (ItemProfile profile in profiles)
            {
                player.items.Add(new EquippedItem(profile, null));
            }
        }

        public Equipable this[int slot] => Player.items[slot].worldItem;

        /// <summary>
        /// A sky dome tagged SkyDome with TOD components and a Sun light object. The GameManager is
        /// given the dome's sky and time.
        /// </summary>
        public static GameManager AddGameManager()
        {
            GameManager gm = null;
            Engine.Build(() =>
            {
                GameObject sky = new GameObject("Sky Dome");
                sky.tag = "SkyDome";
                sky.AddComponent<TOD_Components>().Light = new GameObject("Sun");
                gm = new GameObject("GameManager").AddComponent<GameManager>();
                gm.skyDome = sky.AddComponent<TOD_Sky>();
                gm.skyTime = sky.AddComponent<TOD_Time>();
            });
            return gm;
        }

        /// <summary>Frames of one fixed step each, so the motor moves before every Update.</summary>
        public static void Run(float seconds) => Engine.Run(seconds, 0.02f);

        /// <summary>
        /// Steps at most 200 frames (4 s) and returns quietly if done never becomes true, so the
        /// caller's assertion reports the failure.
        /// </summary>
        public static void StepUntil(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Engine.Step(0.02f);
            }
        }

        /// <summary>
        /// Raises, steps one frame, then releases without stepping. The release is seen only on the
        /// next frame.
        /// </summary>
        public void Press(string name)
        {
            this[name].Raise(1f);
            Engine.Step(0.02f);
            this[name].Raise(0f);
        }

        public static T State<T>(Player player) where T : LenState_Base
        {
            // Takes the first non-public instance field of Player whose type is exactly T. If none
            // exists, Find returns null and GetValue throws NullReferenceException.
            return (T)Array.Find(typeof(Player).GetFields(BindingFlags.Instance | BindingFlags.NonPublic), f => f.FieldType == typeof(T)).GetValue(player);
        }
    }
}
