/*
 * Drives scene portals, warp portals, the portkey, the pause menu's return to the menu and its
 * quit, and objects kept across scene loads through simulated frames, then checks the active
 * scene, the player's position and the save files. Each test begins with SavesKit.Fresh, which
 * clears the named singletons, resets the load mask, restores the scene hooks and enters the menu
 * scene once. Scenes are filled by Engine.SceneBuilder or SavesKit.Enter, both of which run when a
 * scene loads. The loading screen is not simulated, so a test that follows a trip loads
 * LoadingScreen.targetLevelName itself. Time moves only through Engine.Step and Engine.Run, so
 * each run length is chosen to fall before or after a delay in the game.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>J6-J10: scene portals, warps, the portkey, back to the menu, objects kept across scenes.</summary>
    public class PortalTests : SavesTest
    {
        /// <summary>
        /// Builds a LevelPortal at `at` whose exit point is at `exit`. SavesKit.Wired fills unset
        /// inspector references first, so exitPoint already exists as a child when the lambda moves
        /// it. The lambda reads the BoxCollider with GetComponent rather than adding one, so it
        /// relies on the collider being present once LevelPortal is added.
        /// </summary>
        private static LevelPortal Portal(string id, string level, string destination, Vector3 at, Vector3 exit)
        {
            GameObject go = new GameObject(id);
            go.transform.position = at;
            return SavesKit.Wired<LevelPortal>(p =>
            {
                p.portalID = id;
                p.destinationLevel = level;
                p.destinationPortal = destination;
                p.exitPoint.position = exit;
                go.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            }, go);
        }

        /// <summary>
        /// The player starts 10 units short of the ToTown portal at z=50 and is then placed on it,
        /// so the crossing happens inside the 1.2 s run.
        /// </summary>
        [Fact]
        public void WalkingIntoAPortalLoadsItsLevelAtTheMatchingPortal()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            Player player = null;
            // The builder runs on every scene load. LoadingScreen returns early and stays empty,
            // and only IslandScene builds a player, so the position check in TownScene reads the
            // same Player object that crossed over.
            Engine.SceneBuilder = s =>
            {
                if (s.name == "LoadingScreen")
                {
                    return;
                }
                SavesKit.Pause();
                SavesKit.Sky(10f);
                if (s.name == "IslandScene")
                {
                    player = SavesKit.Player(new Vector3(0f, 0f, 40f));
                    Portal("ToTown", "TownScene", "FromIsland", new Vector3(0f, 0f, 50f), Vector3.zero);
                }
                else
                {
                    // Because ToTown names FromIsland as its destination portal, the player should
                    // arrive at FromIsland's exit, (20, 0, 0).
                    Portal("FromIsland", "IslandScene", "ToTown", Vector3.zero, new Vector3(20f, 0f, 0f));
                }
            };
            SceneManager.LoadScene("IslandScene");
            // One step lets the island's objects start before the player is moved onto the portal.
            Engine.Step(0.02f);
            PlayerInfo.motor.SetPositionAndRotation(new Vector3(0f, 0f, 50f), Quaternion.identity);
            Engine.Run(1.2f, 0.02f);
            Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
            // A portal trip must ask for the level's own state only, not a full load.
            Assert.Equal(SaveLoadMask.LEVEL_INFO, SaveManager.loadMask);

            SceneManager.LoadScene(LoadingScreen.targetLevelName);
            Engine.Run(0.7f, 0.02f);
            Assert.Equal("TownScene", SceneManager.GetActiveScene().name);
            // Only x and z are compared, so the height the player settles at on arrival does not
            // matter.
            Assert.Equal(new Vector2(20f, 0f), new Vector2(player.transform.position.x, player.transform.position.z));
            // Saved looks for Save_W/W_MAIN.len, so the trip must have written world W's main
            // file.
            Assert.True(SavesKit.Saved("W_MAIN"));
        }

        [Fact]
        public void WarpPortalMovesThePlayerToItsExitAfterTheDelay()
        {
            SavesKit.Fresh();
            // portalsInScene is static, so entries left by earlier tests are cleared before new
            // portals register.
            WarpPortal.portalsInScene.Clear();
            Player player = null;
            WarpPortal exit = null;
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                player = SavesKit.Player(Vector3.zero);
                // The exit portal is built through Wired, so its landing exists as a child; the
                // player should end at x=30.
                exit = SavesKit.Wired<WarpPortal>(w => w.landing.position = new Vector3(30f, 0f, 0f));
                GameObject door = new GameObject("Door");
                door.transform.position = new Vector3(0f, 0f, 10f);
                door.AddComponent<BoxCollider>().isTrigger = true;
                // The door's WarpPortal is added without Fill; its trigger collider at z=10 is
                // what the player steps into.
                door.AddComponent<WarpPortal>().exitPortal = exit;
            });
            int exited = 0;
            exit.OnExit.AddListener(() => exited++);
            PlayerInfo.motor.SetPositionAndRotation(new Vector3(0f, 0f, 10f), Quaternion.identity);
            // After 0.3 s the warp is still pending and the player is invulnerable. After 0.6 s in
            // all, the player stands on the landing, OnExit has fired exactly once, and the
            // invulnerability is over.
            Engine.Run(0.3f, 0.02f);
            Assert.True(PlayerInfo.invulnerable);
            Engine.Run(0.3f, 0.02f);
            Assert.Equal(30f, player.transform.position.x);
            Assert.Equal(1, exited);
            Assert.False(PlayerInfo.invulnerable);
        }

        [Fact]
        public void PortkeyWarpsOnceToTheIslandAltar()
        {
            SavesKit.Fresh();
            Portkey key = null;
            SavesKit.Enter("TownScene", () =>
            {
                SavesKit.Sky(10f);
                SavesKit.Player(Vector3.zero);
                key = SavesKit.Wired<Portkey>();
            });
            // Warp is called twice in a row. The test then checks that the trip still ends at the
            // one destination it expects: the loading screen, then IslandScene at the Altar
            // portal.
            key.Warp();
            key.Warp();
            Engine.Run(1.1f, 0.02f);
            Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
            Assert.Equal("IslandScene", LoadingScreen.targetLevelName);
            Assert.Equal("Altar", LevelPortal.DestinationPortal);
        }

        [Fact]
        public void PauseMenuSavesAndReturnsToTheMenuWhereSingletonsEnd()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Play("IslandScene", Vector3.zero);
            // MainMenu writes the main file at once and sets saveLock. The lock must still be set
            // after loading into the menu starts, and clear only once the menu scene has loaded.
            PauseMenu.Instance.MainMenu();
            Assert.True(SaveManager.saveLock);
            Assert.True(SavesKit.Saved("W_MAIN"));
            Engine.Run(1.1f, 0.02f);
            Assert.Equal("MainMenu", LoadingScreen.targetLevelName);
            SceneManager.LoadScene(LoadingScreen.targetLevelName);
            Engine.Step(0.02f);
            Assert.False(SaveManager.saveLock);
            // The == comparison uses Unity's overloaded operator, so a destroyed Player or
            // GameManager counts as null, which Assert.Null would not see.
            Assert.True(Player.Instance == null);
            Assert.True(GameManager.Instance == null);
        }

        [Fact]
        public void QuitSavesThenQuitsAfterItsDelay()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Play("IslandScene", Vector3.zero);
            PauseMenu.Instance.QuitGame();
            Assert.True(SavesKit.Saved("W_MAIN"));
            // The quit must not be requested by 1.4 s but must be requested by 1.6 s, so the
            // game's quit delay lies between the two.
            Engine.Run(1.4f, 0.02f);
            Assert.False(Engine.QuitRequested);
            Engine.Run(0.2f, 0.02f);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void KeptObjectsFollowTheirOwnRulesAcrossScenes()
        {
            SavesKit.Fresh();
            GameObject cam = null, keep = null, manager = null;
            // Build runs in both scenes, so each scene makes a new camera, Keep object and manager
            // with the same names.
            void Build()
            {
                cam = new GameObject("Main Camera New");
                cam.AddComponent<NamedSingleton>();
                keep = new GameObject("Keep");
                keep.AddComponent<DontDestoryLoadScript>();
                manager = new GameObject("Manager");
                manager.AddComponent<Scene_Mananger>();
            }
            SavesKit.Enter("IslandScene", Build);
            GameObject cam1 = cam, keep1 = keep;
            SavesKit.Enter("TownScene", Build);
            // One step lets the end-of-frame destruction of the duplicates take effect before the
            // objects are looked up by name.
            Engine.Step(0.02f);
            Assert.Same(cam1, GameObject.Find("Main Camera New"));
            // The second camera is destroyed in favour of the first, while the manager that is
            // found is the one built in TownScene.
            Assert.True(cam == null);
            Assert.Same(keep1, GameObject.Find("Keep"));
            Assert.Same(manager, GameObject.Find("Manager"));
            SavesKit.Enter("MainMenu");
            // On reaching the menu, the kept camera is destroyed and removed from namedSingletons,
            // while the Keep object survives.
            Assert.True(cam1 == null);
            Assert.False(NamedSingleton.namedSingletons.ContainsKey("Main Camera New"));
            Assert.True(keep1 != null);
        }
    }
}
