/*
 * Covers cases that go wrong around saving and scene changes: a new world's first entry, trips
 * through LoadLevel triggers, broken main files, saves stored at a scene that can't be loaded,
 * control prompts at start, Interact after a menu closes, and leaving a world for the menu. Each
 * test sets SaveManager.loadMask by hand where the main menu would set it, then drives frames with
 * Engine.Step and Engine.Run. Trip builds the LoadLevel triggers and reads Camera.main, so any
 * scene that uses it must create a camera tagged MainCamera first. Results are read from the
 * player's x and z, from save files rescanned by SavesKit.Fresh, and from Engine.Log.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>A new world's first entry, LoadLevel trips, broken and misplaced saves, the scheme at start, Interact after a menu, leaving a world.</summary>
    public class SaveSlipTests : SavesTest
    {
        [Fact]
        public void ANewWorldsVendorShowsItsStock()
        {
            SavesKit.Fresh();
            // CreateNewSave gives the world "W" an active save before the scene is entered.
            SaveManager.CreateNewSave(0, "W");
            // The menu's new game sets this mask for the first entry.
            SaveManager.loadMask = SaveLoadMask.NEW_GAME_LOAD;
            Transform spot = null;
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                ItemProfile sword = Resources.Load<ItemProfile>("Items/Sword");
                // The item databases are set up before the Vendor is added, so they exist when the
                // vendor starts.
                Scenes.Databases(true);
                spot = new GameObject("Spot").transform;
                Vendor vendor = new GameObject("Vendor").AddComponent<Vendor>();
                vendor.vendorItems = new VendorItemGroups
                {
                    { VendorItemType.Weapon, new ItemGroupWrapper { spawnLocations = new[] { spot }, groups = new[] { new ItemVendorGroup { items = new[] { sword } } } } }
                };
            });
            // The one Weapon group holds one sword, so one item under the spawn spot shows the
            // stock was spawned on this first entry.
            Assert.Equal(1, spot.childCount);
        }

        /// <summary>A LoadLevel trigger at the position, leading to the level, with its exit point; the camera holds the screen fade.</summary>
        private static void Trip(Vector3 at, int level, Vector3 exit)
        {
            // The fade object is inactive and parented under Camera.main, so a camera tagged
            // MainCamera must exist before Trip is called.
            GameObject fade = new GameObject("Fade");
            fade.SetActive(false);
            fade.transform.SetParent(Camera.main.transform);
            fade.AddComponent<InventoryUI>();
            GameObject go = new GameObject("LoadLevel");
            go.transform.position = at;
            go.AddComponent<BoxCollider>().isTrigger = true;
            // LoadLevel is added to the trigger object so it fires at `at`. Fill creates exitPoint
            // as a child, which the lambda moves to `exit`, and postProcessing gets a new empty
            // profile.
            SavesKit.Wired<LoadLevel>(l =>
            {
                l.loadLevel = level;
                l.exitPoint.position = exit;
                l.postProcessing = ScriptableObject.CreateInstance<PostProcessingProfile>();
            }, go);
        }

        [Fact]
        public void ContinueAfterALoadLevelTripLandsAtTheSavedPosition()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            Player player = null;
            Engine.SceneBuilder = s =>
            {
                if (s.name == "IslandScene")
                {
                    SavesKit.Pause();
                    SavesKit.Sky(10f);
                    player = SavesKit.Player(Vector3.zero);
                    // The island trip sits at z=10 and leads to level 4; the player is later
                    // placed on it.
                    Trip(new Vector3(0f, 0f, 10f), 4, Vector3.zero);
                }
                else if (s.name == "TownScene")
                {
                    SavesKit.Pause();
                    SavesKit.Sky(10f);
                    // Trip below reads Camera.main, and TownScene builds no player, so it needs
                    // its own tagged camera and ground.
                    new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                    GameObject ground = new GameObject("Ground");
                    ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
                    ground.transform.position = new Vector3(0f, -0.5f, 0f);
                    // This trip is at (50, 0, 50), far from the arrival point, so it never fires.
                    // Its exit at (-8, 0, -8) is where the player is expected to land.
                    Trip(new Vector3(50f, 0f, 50f), 3, new Vector3(-8f, 0f, -8f));
                }
            };
            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.02f);
            PlayerInfo.motor.SetPositionAndRotation(new Vector3(0f, 0f, 10f), Quaternion.identity);
            Engine.Run(1.2f, 0.02f);
            SceneManager.LoadScene(LoadingScreen.targetLevelName);
            Engine.Run(0.7f, 0.02f);
            // The player arrives at the exit of the TownScene trigger that leads back to level 3,
            // not at the island trigger's own exit.
            Assert.Equal(new Vector2(-8f, -8f), new Vector2(player.transform.position.x, player.transform.position.z));

            PlayerInfo.motor.SetPositionAndRotation(new Vector3(20f, 0f, -30f), Quaternion.identity);
            // The move is given a few frames to take effect before the save reads the position.
            Engine.Run(0.1f, 0.02f);
            SaveManager.Save(SaveLoadMask.All);
            PlayerInfo.motor.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            // A continue from the menu loads everything.
            SaveManager.loadMask = SaveLoadMask.All;
            SceneManager.LoadScene("TownScene");
            Engine.Run(0.1f, 0.02f);
            // With the full mask the saved (20, -30) wins over both the origin and the trip's
            // exit.
            Assert.Equal(new Vector2(20f, -30f), new Vector2(player.transform.position.x, player.transform.position.z));
        }

        [Fact]
        public void ALaterSaveHealsASaveStoredAtAnUnloadableScene()
        {
            // Stores the save at scene 1, a scene the game can't load for play.
            SavesKit.Write("W", f => f.scene = 1);
            SavesKit.Fresh();
            SaveManager.SetActiveSaveFile(0);
            // The menu's continue of a save at a scene it can't load.
            SaveManager.loadMask = SaveLoadMask.INVALID_POS_LOAD;
            SavesKit.Play("IslandScene", new Vector3(20f, 0f, -30f));
            Engine.Run(0.1f, 0.02f);
            PauseMenu.Instance.MainMenu();

            SavesKit.Fresh();
            // The save written on the way to the menu replaced scene 1 with 3, IslandScene's
            // stored value, and kept the played z of -30.
            Assert.Equal(3, SaveManager.saveFiles[0].scene);
            Assert.Equal(-30f, SaveManager.saveFiles[0].playerData.posZ);
        }

        [Fact]
        public void ABrokenMainFallsBackToTheBackupEachTime()
        {
            SavesKit.Write("W", f => f.workBenchLevel = 2);
            string main = Path.Combine(SavesKit.SaveFolder(), "Save_W", "W_MAIN.len");
            // The backup is copied before the main file is torn, so only the backup stays
            // readable.
            File.Copy(main, main.Replace("_MAIN", "_BACKUP"));
            File.WriteAllText(main, "torn");
            SavesKit.Fresh();
            Assert.Equal(2, SaveManager.saveFiles[0].workBenchLevel);
            // A second rescan must recover again, with no error in the log about a file in use by
            // another process.
            SavesKit.Fresh();
            Assert.Equal(2, SaveManager.saveFiles[0].workBenchLevel);
            Assert.DoesNotContain(Engine.Log, l => l.Contains("being used by another process"));
        }

        [Fact]
        public void PromptsShowAtStart()
        {
            SavesKit.Fresh();
            InputActionAsset actions = SavesKit.NewActions();
            // Roll is bound to left shift before the player is built, so the prompt can read the
            // binding at start.
            actions.FindActionMap("Player_StandardControls").AddAction("Roll", InputActionType.Button, "<Keyboard>/leftShift");
            TMPro.TextMeshProUGUI text = null;
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                SavesKit.Player(Vector3.zero, actions);
                text = new GameObject("Prompt").AddComponent<TMPro.TextMeshProUGUI>();
                text.gameObject.AddComponent<UIDisplayBoundControl>().actionName = "Roll";
            });
            // The prompt shows the short name of the binding and stays active right after the
            // scene is entered.
            Assert.Equal("LShift", text.text);
            Assert.True(text.gameObject.activeSelf);
        }

        [Fact]
        public void InteractWorksRightAfterAMenuClosedByWalkingAway()
        {
            SavesKit.Fresh();
            int begun = 0;
            // The "Interact:OnInteract" pair sends the Interact button to the Player's OnInteract
            // handler.
            Player player = SavesKit.Play("IslandScene", Vector3.zero, "Interact:OnInteract");
            RadialMenu_Base menu = RadialMenu_Base.radialMenus[RadialMenuType.Paint];
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Chest");
                go.transform.position = new Vector3(0f, 0f, 2f);
                go.AddComponent<MeshRenderer>();
                InteractableObject chest = go.AddComponent<InteractableObject>();
                chest.requestedMenu = RadialMenuType.Paint;
                // An interact distance of 5 puts the chest at z=2 in reach, and z=-10, 12 units
                // away, out of it.
                Set(chest, "_interactDistance", 5);
                chest.beginEvents.AddListener(() => begun++);
            });
            Engine.Run(0.2f, 0.02f);
            SavesKit.Press(player, "Interact");
            Assert.True(menu.gameObject.activeSelf);
            PlayerInfo.motor.SetPositionAndRotation(new Vector3(0f, 0f, -10f), Quaternion.identity);
            Engine.Run(0.2f, 0.02f);
            // Walking out of reach must close the open menu without a second press.
            Assert.False(menu.gameObject.activeSelf);
            PlayerInfo.motor.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            Engine.Run(0.2f, 0.02f);
            SavesKit.Press(player, "Interact");
            // A count of 2 means the press after the menu closed started the interaction again.
            Assert.Equal(2, begun);
        }

        [Fact]
        public void SaveToMenuReachesTheMenuWithoutException()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Play("IslandScene", Vector3.zero);
            // From here on every scene that loads, including the loading screen and the menu, gets
            // a MainCamera and an EventSystem.
            Engine.SceneBuilder = s =>
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                new GameObject("EventSystem").AddComponent<EventSystem>();
            };
            Cursor_Manager.Instance.realMouse.WarpCursorPosition(new Vector2(400f, 300f));
            PauseMenu.Instance.MainMenu();
            // What the save logs of the parts this scene lacks is not this job's.
            Engine.Log.Clear();
            // Any exception from here on comes from the trip to the menu itself.
            Engine.Run(1.1f, 0.02f);
            SceneManager.LoadScene(LoadingScreen.targetLevelName);
            Engine.Run(0.1f, 0.02f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
        }
    }
}
