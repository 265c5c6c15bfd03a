using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class ModeTests : EngineTest
    {
        private const string Map = "Edit_ScreenShot_Mode";

        private static void Press(InputAction action)
        {
            action.Raise(1f);
            Engine.Step(0.02f);
            action.Raise(0f);
        }

        [Fact]
        public void EditOpensTheInventoryBuildingBacksOutToEditAndPauseLeavesForTheGround()
        {
            PlayerRig rig = new PlayerRig();
            InputAction edit = rig.Add("Player_StandardControls", "Edit", "OnEdit");
            InputAction back = rig.Add(Map, "Back", "BackOutOfCameraModes");
            InputAction pause = rig.Add(Map, "Pause", "OnPause");
            InputAction toggle = rig.Add(Map, "Edit", "ToggleEditMode");
            new GameObject("Previewer").AddComponent<ConstructionPreviewer>();
            PlayerRig.Run(0.1f);
            Press(edit);
            Assert.Equal(States.Edit, PlayerInfo.playerState);
            Assert.Equal(Map, rig.Player.playerInput.currentActionMap.name);
            Assert.True(InventoryUI.inventoryOpen);

            rig.Player.ChangeState(States.Building);
            Assert.Equal(FadeState.ShowWalls, PlayerInfo.globalFadeState);
            Press(back);
            Assert.Equal(States.Edit, PlayerInfo.playerState);

            rig.Player.ChangeState(States.Building);
            Press(pause);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal("Player_StandardControls", rig.Player.playerInput.currentActionMap.name);
            Assert.False(InventoryUI.inventoryOpen);

            Press(edit);
            Press(toggle);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
        }

        [Fact]
        public void FadeInputsStepOrSetTheGlobalFadeLevelUntilTheModeIsLeft()
        {
            Building.globalFadeLevel = 2;
            Building.globalFadeInUse = false;
            PlayerRig rig = new PlayerRig();
            InputAction edit = rig.Add("Player_StandardControls", "Edit", "OnEdit");
            InputAction fade = rig.Add(Map, "Fade", "ChangeFadeLevel", InputActionType.Value);
            InputAction roof = rig.Add(Map, "Roof", "SetFadeLevelToRoof");
            InputAction ground = rig.Add(Map, "Ground", "SetFadeLevelToGround");
            InputAction toggle = rig.Add(Map, "Edit", "ToggleEditMode");
            new GameObject("Previewer").AddComponent<ConstructionPreviewer>();
            List<int> levels = new List<int>();
            EventHandler.GlobalFadeChange += levels.Add;
            PlayerRig.Run(0.1f);
            Press(edit);
            fade.Raise(-1f);
            fade.Raise(0f);
            Assert.True(Building.globalFadeInUse);
            Press(roof);
            Press(ground);
            Assert.Equal(new[] { 1, 4, 0 }, levels);

            Press(toggle);
            Assert.False(Building.globalFadeInUse);
        }

        [Fact]
        public void ScreenshotModeHidesTheGameUiAndSwapsTheCameraProfileUntilToggledOff()
        {
            PlayerRig rig = new PlayerRig();
            InputAction shoot = rig.Add("Player_StandardControls", "Screenshot", "ToggleScreenShotMode");
            InputAction hide = rig.Add(Map, "ToggleUI", "ToggleUI");
            InputAction leave = rig.Add(Map, "Screenshot", "ToggleScreenShotMode");
            ScreenshotMode shots = null;
            PostProcessingBehaviour camera = null;
            GameObject hud = new GameObject("HUD");
            Engine.Build(() =>
            {
                camera = new GameObject("Main Camera New").AddComponent<PostProcessingBehaviour>();
                camera.gameObject.AddComponent<NamedSingleton>();
                new GameObject("CM Camera", typeof(CinemachineCameraOffset), typeof(CinemachineRecomposer));
                shots = new GameObject("Screenshots").AddComponent<ScreenshotMode>();
                shots.postProccess = ScriptableObject.CreateInstance<PostProcessingProfile>();
                shots.turnOffUI = new[] { hud };
                shots.hideScreenshotUI = new GameObject[0];
                PlayerRig.Wire(shots, typeof(Toggle_Elements), typeof(DepthOfFieldEffect));
                foreach (Toggle_Elements toggle in shots.GetComponentsInChildren<Toggle_Elements>())
                {
                    toggle.onDisable = new UnityEvent();
                }
                Scenes.Pause().screenshotScript = shots;
            });
            PostProcessingProfile own = camera.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            PlayerRig.Run(0.1f);
            Press(shoot);
            Assert.Equal(States.Screenshot, PlayerInfo.playerState);
            Assert.False(hud.activeSelf);
            Assert.Same(shots.postProccess, camera.profile);
            Press(hide);
            Assert.False(shots.frameRateHolder.activeSelf);

            Press(leave);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.True(hud.activeSelf);
            Assert.True(shots.frameRateHolder.activeSelf);
            Assert.Same(own, camera.profile);

            UnityEngine.UI.Button fromPause = new GameObject("Screenshot Mode").AddComponent<UnityEngine.UI.Button>();
            fromPause.onClick.AddListener(PauseMenu.Instance.EnterScreenshotMode);
            fromPause.onClick.Invoke();
            Assert.Same(shots.postProccess, camera.profile);
            Press(leave);
            Assert.Same(own, camera.profile);
        }
    }
}
