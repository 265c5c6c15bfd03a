using System.Collections.Generic;
using UnityEngine;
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
    }
}
