/*
 * Checks the Edit, Building, fade and screenshot modes. Edit switches to the Edit_ScreenShot_Mode
 * map and opens the inventory. Back returns from Building to Edit, and Pause drops to Grounded on
 * the mouse map. Fade inputs step or set the global fade level, and screenshot mode hides the HUD
 * and swaps the camera's post-processing profile. Two tests load the island scene through
 * IslandTest and drive it with Program. The fade test uses a bare PlayerRig with a
 * ConstructionPreviewer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class ModeTests : Game.Tests.StartJobs.IslandTest
    {
        /// <summary>
        /// Name of the action map the Edit state switches to.
        /// </summary>
        private const string Map = "Edit_ScreenShot_Mode";

        [Fact]
        public void EditOpensTheInventoryBuildingBacksOutToEditAndPauseLeavesForTheGround()
        {
            Island();
            Program.Run(0.1f);
            Program.Press("Edit");
            Assert.Equal(States.Edit, PlayerInfo.playerState);
            Assert.Equal(Map, Player.Instance.playerInput.currentActionMap.name);
            Assert.True(InventoryUI.inventoryOpen);

            // Building is entered directly through ChangeState, not through input. It turns the
            // global fade to ShowWalls.
            Player.Instance.ChangeState(States.Building);
            Assert.Equal(FadeState.ShowWalls, PlayerInfo.globalFadeState);
            Program.Press("Back");
            Assert.Equal(States.Edit, PlayerInfo.playerState);

            Player.Instance.ChangeState(States.Building);
            // Pause from Building leaves both Building and Edit in one step. It closes the
            // inventory and restores the mouse action map.
            Program.Press("Pause");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal(GameInputManager.MOUSE_ACTION_MAP, Player.Instance.playerInput.currentActionMap.name);
            Assert.False(InventoryUI.inventoryOpen);

            // Edit toggles, so two presses end back in Grounded.
            Program.Press("Edit");
            Program.Press("Edit");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }

        [Fact]
        public void FadeInputsStepOrSetTheGlobalFadeLevelUntilTheModeIsLeft()
        {
            // These statics are set first because they outlive a test. The fade level starts at 2
            // and the fade must not yet be in use.
            Building.globalFadeLevel = 2;
            Building.globalFadeInUse = false;
            PlayerRig rig = new PlayerRig();
            new GameObject("Previewer").AddComponent<ConstructionPreviewer>();
            List<int> levels = new List<int>();
            EventHandler.GlobalFadeChange += levels.Add;
            PlayerRig.Run(0.1f);
            rig.Press("Edit");
            // Raising -1 then 0 makes one step down, 2 to 1, and marks the fade in use. Roof then
            // sets 4 and Ground sets 0, giving the recorded sequence 1, 4, 0.
            rig["Fade"].Raise(-1f);
            rig["Fade"].Raise(0f);
            Assert.True(Building.globalFadeInUse);
            rig.Press("Roof");
            rig.Press("Ground");
            Assert.Equal(new[] { 1, 4, 0 }, levels);

            // Leaving Edit releases the fade.
            rig.Press("Edit");
            Assert.False(Building.globalFadeInUse);
        }

        [Fact]
        public void ScreenshotModeHidesTheGameUiAndSwapsTheCameraProfileUntilToggledOff()
        {
            Island();
            ScreenshotMode shots = ScreenshotMode.Instance;
            // The first entry of turnOffUI stands for the hidden game UI.
            GameObject hud = shots.turnOffUI[0];
            PostProcessingBehaviour camera = Camera.main.GetComponent<PostProcessingBehaviour>();
            // The camera's own profile is kept so the test can check it is restored on leaving.
            PostProcessingProfile own = camera.profile;
            Program.Run(0.1f);
            Program.Press("ScreenShot");
            Assert.Equal(States.Screenshot, PlayerInfo.playerState);
            Assert.False(hud.activeSelf);
            Assert.Same(shots.postProccess, camera.profile);
            // ToggleUI inside screenshot mode also hides the frame-rate holder. Leaving the mode
            // reactivates it along with the HUD.
            Program.Press("ToggleUI");
            Assert.False(shots.frameRateHolder.activeSelf);

            Program.Press("ScreenShot");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.True(hud.activeSelf);
            Assert.True(shots.frameRateHolder.activeSelf);
            Assert.Same(own, camera.profile);

            // Simulates the pause menu's button by wiring a button to EnterScreenshotMode and
            // clicking it. The ScreenShot key must still leave the mode entered this way.
            UnityEngine.UI.Button fromPause = new GameObject("Screenshot Mode").AddComponent<UnityEngine.UI.Button>();
            fromPause.onClick.AddListener(PauseMenu.Instance.EnterScreenshotMode);
            fromPause.onClick.Invoke();
            Assert.Same(shots.postProccess, camera.profile);
            Program.Press("ScreenShot");
            Assert.Same(own, camera.profile);
        }
    }
}
