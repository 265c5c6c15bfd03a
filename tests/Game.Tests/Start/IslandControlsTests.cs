/*
 * Drives the island's on-screen controls through their real button objects after the start-up
 * clicks into a new world, and checks each press by the state it leaves. Click finds a named child
 * and sends it a program click, Hold sends pointer down to an EventTrigger, runs frames for the
 * given seconds and sends pointer up, and EditHud takes the first state UI of the one
 * StateBasedUIManager named StateUI. Steps inside each test run in order because later asserts
 * read state that earlier clicks left. Each test ends by requiring that no exception was logged
 * during its frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's on-screen controls, driven from `play`'s island: the screenshot panel, the camera pad and mode buttons, the edit buttons.</summary>
    public class IslandControlsTests : IslandTest
    {
        /// <summary>A click on the button of that name under the parent.</summary>
        private static void Click(Transform parent, string button)
        {
            // Transform.Find searches direct children by name or slash path and returns null when
            // nothing matches, so a renamed or moved button ends the test with a
            // NullReferenceException rather than a failed assertion.
            Program.Click(parent.Find(button).gameObject);
        }

        /// <summary>The edit HUD on the main canvas, shown in the camera modes.</summary>
        private static Transform EditHud => Object.FindObjectsOfType<StateBasedUIManager>().Single(s => s.name == "StateUI").stateUI[0].UI.transform;

        /// <summary>The pointer pressed on the object, held for the time, then released.</summary>
        private static void Hold(Transform parent, string button, float seconds)
        {
            // Down and up go straight to the EventTrigger without a raycast, so the button need
            // not be under the pointer; the frames run between the two calls are the whole hold.
            EventTrigger trigger = parent.Find(button).GetComponent<EventTrigger>();
            trigger.OnPointerDown(new PointerEventData(EventSystem.current));
            Program.Run(seconds);
            trigger.OnPointerUp(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void TheScreenshotPanelTakesThePictureResetsTheCameraTunesTheFocusAndHidesFloors()
        {
            Play();
            Program.Run(1f);
            Program.Press("ScreenShot");
            ScreenshotMode shots = ScreenshotMode.Instance;
            Transform panel = shots.screenshotUIGroup.transform;
            DepthOfFieldEffect dof = shots.dofEffect;
            // The start values are read rather than fixed, so every check is relative: if the
            // range starts at 300, DOF - must leave 260 and DOF + bring it back to 300, and Focus
            // + and Focus - move the distance by 10 and back.
            float range = dof.focusRange, distance = dof.focusDistance;
            Click(panel, "DOF -");
            Assert.Equal(range - 40f, dof.focusRange);
            Click(panel, "DOF +");
            Click(panel, "Focus +");
            Assert.Equal(range, dof.focusRange);
            Assert.Equal(distance + 10f, dof.focusDistance);
            Click(panel, "Focus -");
            Assert.Equal(distance, dof.focusDistance);
            // Hiding floor 2 must set the global fade level to 2, and Show All Floors must set it
            // to 4.
            Click(panel, "Hide Floor 2");
            Assert.Equal(2, Building.globalFadeLevel);
            Click(panel, "Show All Floors");
            Assert.Equal(4, Building.globalFadeLevel);

            Transform rig = CameraController.Instance.transform;
            // Raising Orbit for half a second turns the rig away from a 45-degree yaw, giving
            // Reset Camera something to undo; raising zero afterwards stops the orbit before the
            // check.
            Program.Action("Orbit").Raise(new Vector2(1f, 0f));
            Program.Run(0.5f);
            Program.Action("Orbit").Raise(Vector2.zero);
            Assert.NotEqual(45f, rig.eulerAngles.y, 1);
            Click(panel, "Reset Camera");
            // A tenth of a second of frames runs before the yaw is read, and the yaw must then
            // equal 45 to one decimal place.
            Program.Run(0.1f);
            Assert.Equal(45f, rig.eulerAngles.y, 1);
            // The effect is expected to be off here; Reset DOF must turn it back on with a focus
            // range of 300.
            Assert.False(dof.enabled);
            Click(panel, "Reset DOF");
            Assert.True(dof.enabled);
            Assert.Equal(300f, dof.focusRange);

            // Taking the picture hides the panel at once, and 0.6 seconds of frames later it must
            // be shown again.
            Click(panel, "Take Picture");
            Assert.False(shots.screenshotUIGroup.activeSelf);
            Program.Run(0.6f);
            Assert.True(shots.screenshotUIGroup.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheCameraPadMovesTheCameraWhileHeldAndTheModeButtonsSwitchTheCameraModes()
        {
            Play();
            Program.Press("Edit");
            CameraController rig = CameraController.Instance;
            Transform pad = Object.FindObjectOfType<ControlsUI>().transform.Find("Camera Pad");
            // Holding Orbit Left for half a second must carry the yaw past 60, and another half
            // second after release must leave it exactly unchanged, so the pad moves the camera
            // only while held.
            Hold(pad, "Orbit Left", 0.5f);
            float yaw = rig.transform.eulerAngles.y;
            Assert.True(yaw > 60f);
            Program.Run(0.5f);
            Assert.Equal(yaw, rig.transform.eulerAngles.y);
            // Pan Up is read from offsetTarget rather than from the transform, and its y must be
            // above 1 after the hold.
            Hold(pad, "Pan Up", 0.5f);
            Assert.True(rig.offsetTarget.y > 1f);

            Transform hud = EditHud;
            // Each mode button is checked twice, once on the player state and once on the
            // screenshot mode's own active flag.
            Click(hud, "Screenshot Mode");
            Assert.Equal(States.Screenshot, PlayerInfo.playerState);
            Assert.True(ScreenshotMode.Instance.screenshotModeActive);
            Click(hud, "Edit Mode");
            Assert.Equal(States.Edit, PlayerInfo.playerState);
            Assert.False(ScreenshotMode.Instance.screenshotModeActive);
            ControlsUI controls = Object.FindObjectOfType<ControlsUI>();
            // Single throws if the edit group holds no toggle object named Back, or more than one;
            // after Back the player must be grounded and the edit HUD no longer active in the
            // hierarchy.
            Program.Click(controls.editGroup.toggleObjects.Single(o => o.name == "Back"));
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.False(hud.gameObject.activeInHierarchy);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheEditButtonsTurnEditingOnOpenTheHoveredPiecesDestroyMenuCloseItAndTurnEditingOff()
        {
            Play();
            // A foundation is placed two units ahead before edit mode starts, so there is a piece
            // for the pointer to hover.
            Foundation piece = BuildingJobs.BuildWorld.PlaceAhead(2f);
            Program.Press("Edit");
            Transform hud = EditHud;
            BuildingEdit edit = BuildingEdit.Instance;
            Click(hud, "Edit On");
            Assert.True(edit.buildEditActive && edit.editUIGroup.activeSelf);
            // The mouse is moved to the piece's screen position and a tenth of a second runs;
            // after that the edit system's current construct must be that same instance.
            Input.mousePosition = Camera.main.WorldToScreenPoint(piece.transform.position);
            Program.Run(0.1f);
            Assert.Same(piece, edit.curObjectConstruct);

            // The edit menu is taken from the static registry by type; the cast throws if a
            // different menu type is registered under Edit.
            Radial_EditMenu menu = (Radial_EditMenu)RadialMenu_Base.radialMenus[RadialMenuType.Edit];
            // Destroy must switch to the Building state and show the radial menu with its destroy
            // button, and Close must return to Grounded and hide the menu.
            Click(edit.editUIGroup.transform, "Destroy");
            Assert.Equal(States.Building, PlayerInfo.playerState);
            Assert.True(menu.gameObject.activeSelf && menu.destroyButton.activeSelf);
            Click(edit.editUIGroup.transform, "Close");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.False(menu.gameObject.activeSelf);
            Click(hud, "Edit Off");
            Assert.False(edit.buildEditActive || edit.editUIGroup.activeSelf);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheFloorTogglesShowAllEndsTheHidingAndTheBuildMenusButtonsClick()
        {
            Play();
            Program.Press("Edit");
            BuildingFadeToggle floors = Object.FindObjectOfType<BuildingFadeToggle>();
            // The floor toggle at index 1 is clicked through its pointer handler and must set the
            // fade level to 1; Show All must restore 4.
            floors.toggleFloors[1].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(1, Building.globalFadeLevel);
            Click(floors.transform, "Show All");
            Assert.Equal(4, Building.globalFadeLevel);

            Building_UI menu = Object.FindObjectOfType<Building_UI>();
            // The first UI_BuildingButton under the build list is clicked, and the last sound the
            // sound manager recorded must be the menu's click sound.
            Program.Click(menu.buildListHolder.GetComponentInChildren<UI_BuildingButton>().gameObject);
            Assert.Equal(menu.clickSound, Stem.SoundManager.Played.Last());
            Assert.Equal("", errors);
        }
    }
}
