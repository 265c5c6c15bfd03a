/*
 * Exercises the debug tools in a live island scene: the console opened by input and its commands,
 * the overlay listing save files, the garbage collection rules with destructible pooling,
 * screenshot mode and the scene object manager. Open builds the fresh save and scene used by the
 * console and overlay tests. Type opens the console through its input binding before submitting,
 * and Submit sends a line into a field that is already open. Static state is reset where tests
 * depend on it: Open clears the portal list, and the command test turns GodMode off again.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.SavesJobs
{
    /// <summary>J33-J36: debug console, debug overlay, garbage collection and pooling, screenshot mode.</summary>
    public class DebugToolTests : Game.Tests.StartJobs.IslandTest
    {
        private Player player;
        private DebugConsole console;
        private CustomDebugger overlay;

        private void Open()
        {
            SavesKit.Fresh();
            // portalsInScene is static, so portals left over from an earlier test would shift the
            // index that warp 0 uses.
            WarpPortal.portalsInScene.Clear();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Enter("IslandScene", () =>
            {
                SavesKit.Sky(10f);
                // The player gets the DebugConsole action bound to ToggleDebugConsole, so a press
                // opens the console the way a player would.
                player = SavesKit.Player(new Vector3(1f, 0f, 2f), "DebugConsole:ToggleDebugConsole");
                console = Scenes.DebugTools();
                overlay = UnityEngine.Object.FindObjectOfType<CustomDebugger>();
                // SaveFile_Displayer is added to the overlay so the overlay test can find the save
                // file list in its text.
                overlay.gameObject.AddComponent<SaveFile_Displayer>();
                SavesKit.Wired<WarpPortal>(w => w.landing.position = new Vector3(7f, 0f, 7f));
            });
        }

        private void Type(string line)
        {
            SavesKit.Press(player, "DebugConsole");
            Assert.True(console.inputField.isFocused);
            Submit(line);
        }

        private void Submit(string line)
        {
            console.inputField.text = line;
            // The line is put both in the field text and in the submit argument, so the handler
            // works whichever one it reads.
            console.inputField.onSubmit.Invoke(line);
        }

        [Fact]
        public void ConsoleOpensFromInputRunsACommandAndRefusesBadInput()
        {
            Open();
            Type("timescale 0.5");
            Assert.Equal(0.5f, Time.timeScale);
            Assert.False(console.inputField.gameObject.activeSelf);
            Type("fly 2");
            Assert.False(console.inputField.gameObject.activeSelf);
            // A non-numeric argument makes the command throw FormatException out of the submit
            // call, and the field stays open.
            Assert.Throws<FormatException>(() => Type("timescale fast"));
            Assert.True(console.inputField.gameObject.activeSelf);
            // Submit is used here because the field is still open and another console press would
            // toggle it shut. A missing argument throws IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => Submit("heal"));
        }

        [Fact]
        public void ConsoleCommandsDoTheirWork()
        {
            Open();
            GameManager gm = GameManager.Instance;
            Type("settime 15");
            Assert.Equal(15f, gm.skyDome.Cycle.Hour);
            Type("setday 3");
            Assert.Equal(3, gm.skyDome.Cycle.Day);
            Type("daylength 12");
            Assert.Equal(12f, gm.skyTime.DayLengthInMinutes);
            Type("fastfwd true");
            Assert.Equal(0.1f, gm.skyTime.DayLengthInMinutes);
            player.health.HP = 50;
            Type("hurt 30");
            Type("heal 10");
            // 50 - 30 + 10 = 30.
            Assert.Equal(30, player.health.HP);
            Type("sethunger 50");
            Type("feed 10");
            Type("starve 5");
            // Set to 50, plus 10 fed, minus 5 starved gives 55.
            Assert.Equal(55f, player.hunger);
            Type("god true");
            Assert.True(DebugConsole.GodMode);
            Type("hud 0");
            Assert.False(PauseMenu.Instance.showHUD);
            // warp 0 goes to the landing of the portal wired in Open, at x 7. respawn then returns
            // the player to the spawn point at x 1.
            Type("warp 0");
            Assert.Equal(7f, player.transform.position.x);
            Type("respawn");
            Assert.Equal(1f, player.transform.position.x);
            Type("save");
            Assert.True(SavesKit.Saved("W_MAIN"));
            Type("load 4");
            // Loading passes through the LoadingScreen scene, which holds TownScene as its target
            // after load 4.
            Engine.Run(1.1f, 0.02f);
            Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
            Assert.Equal("TownScene", LoadingScreen.targetLevelName);
            // GodMode is static, so it is turned off here to keep later tests from running with
            // it.
            DebugConsole.GodMode = false;
        }

        [Fact]
        public void DebugOverlayTogglesAndListsTheSaves()
        {
            Open();
            Canvas canvas = overlay.GetComponent<Canvas>();
            Assert.False(canvas.enabled);
            Type("debug");
            Assert.True(canvas.enabled);
            // One frame lets the overlay refresh its text before the file list is read.
            Engine.Step(0.02f);
            Assert.Contains("--- Files ---\nW\n", overlay.debugText.text);
            Type("debug");
            // The second toggle deactivates the whole overlay object, not just the canvas.
            Assert.False(overlay.gameObject.activeSelf);
        }

        [Fact]
        public void GarbageIsCollectedOnlyWhenItsRulesAllowAndDestructiblesArePooled()
        {
            Island();
            ForceGarbageCollector button = new GameObject("GC Button").AddComponent<ForceGarbageCollector>();
            GameObject rock = new GameObject("Rock");
            Program.Run(0.1f);
            Assert.Equal(UnityEngine.Scripting.GarbageCollector.Mode.Disabled, UnityEngine.Scripting.GarbageCollector.GCMode);
            GarbageManager.lasttimecollected = 20f;
            // A collection shows as lasttimecollected dropping below 1, while a refused request
            // leaves the set value in place. At 20, CollectGarbage refuses; at 100,
            // TryCollectGarbage refuses and CollectGarbage runs.
            button.CollectGarbage();
            Assert.True(GarbageManager.lasttimecollected >= 20f);
            GarbageManager.lasttimecollected = 100f;
            button.TryCollectGarbage();
            Assert.True(GarbageManager.lasttimecollected >= 100f);
            button.CollectGarbage();
            Assert.True(GarbageManager.lasttimecollected < 1f);
            GarbageManager.lasttimecollected = 400f;
            GarbageManager.lasttimecalled = 29.99f;
            // With lasttimecalled set to 29.99, one 0.02 s step runs a collection both when
            // lasttimecollected is 400 and when it is 100, and GC mode ends up Disabled again.
            Engine.Step(0.02f);
            Assert.True(GarbageManager.lasttimecollected < 1f);
            GarbageManager.lasttimecollected = 100f;
            GarbageManager.lasttimecalled = 29.99f;
            Engine.Step(0.02f);
            Assert.True(GarbageManager.lasttimecollected < 1f);
            Assert.Equal(UnityEngine.Scripting.GarbageCollector.Mode.Disabled, UnityEngine.Scripting.GarbageCollector.GCMode);

            // Caching deactivates the object. The next InstantiateDestructible hands back that
            // same object, active and moved, and once the cache is empty a new object is made.
            GarbageManager.CacheDestructible(rock, null);
            Assert.False(rock.activeSelf);
            GameObject again = GarbageManager.InstantiateDestructible(rock, new Vector3(3f, 0f, 0f), Quaternion.identity);
            Assert.Same(rock, again);
            Assert.True(rock.activeSelf);
            Assert.Equal(3f, rock.transform.position.x);
            Assert.NotSame(rock, GarbageManager.InstantiateDestructible(rock, Vector3.zero, Quaternion.identity));
        }

        [Fact]
        public void ScreenshotModeSwapsTheProfileHidesUiAndRestoresOnExit()
        {
            Island();
            ScreenshotMode shot = ScreenshotMode.Instance;
            UnityEngine.PostProcessing.PostProcessingBehaviour camera = Camera.main.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
            UnityEngine.PostProcessing.PostProcessingProfile profile = camera.profile;
            Program.Run(0.1f);
            // Entering screenshot mode sets the player state, swaps the camera's post-processing
            // profile and enables dofEffect.
            Program.Press("ScreenShot");
            Assert.Equal(States.Screenshot, PlayerInfo.playerState);
            Assert.True(shot.screenshotModeActive);
            Assert.NotSame(profile, camera.profile);
            Assert.True(shot.dofEffect.enabled);
            // Taking a shot hides the screenshot UI, which is shown again within 0.6 s.
            shot.TakeScreenshot();
            Assert.False(shot.screenshotUIGroup.activeSelf);
            Engine.Run(0.6f, 0.02f);
            Assert.True(shot.screenshotUIGroup.activeSelf);

            // Exiting puts the original profile object back and hides the UI group.
            PauseMenu.Instance.ExitScreenshotMode();
            Assert.False(shot.screenshotModeActive);
            Assert.Same(profile, camera.profile);
            Assert.False(shot.screenshotUIGroup.activeSelf);
        }

        [Fact]
        public void SceneObjectManagerSpawnsTheShackPrefabAndRemovesIt()
        {
            SceneObjectManager manager = new GameObject("Objects").AddComponent<SceneObjectManager>();
            Engine.Step(0.02f);
            Assert.Equal("Shack(Clone)", manager.shackInstance.name);
            manager.DestroyShack();
            Engine.Step(0.02f);
            // == null is Unity's overloaded check, which is true for a destroyed object that
            // Assert.Null would still see as non-null.
            Assert.True(manager.shackInstance == null);
        }
    }
}
