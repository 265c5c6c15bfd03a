using Cinemachine;
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class CameraTests : EngineTest
    {
        /// <summary>The scene's camera rig, turned away from the fixed view angle.</summary>
        internal static CameraController Rig(float yaw = 45f)
        {
            GameObject go = new GameObject("CM Camera");
            // Pitch 35 with the given yaw; the tests expect the camera to return to a yaw of 45.
            go.transform.rotation = Quaternion.Euler(35f, yaw, 0f);
            go.AddComponent<CinemachineCameraOffset>();
            go.AddComponent<CinemachineRecomposer>();
            CameraController cam = go.AddComponent<CameraController>();
            cam.idleTime = 2f;
            return cam;
        }

        private static float Zoom(CameraController cam) => cam.GetComponent<CinemachineCameraOffset>().m_Offset.z;

        [Fact]
        public void TheCameraTurnsBackToItsAngleZoomsOutOnceWhenThePlayerIdlesAndBackInOnMoving()
        {
            PlayerRig rig = new PlayerRig();
            CameraController cam = Rig(90f);
            int collects = 0;
            EventHandler.CollectGarbage += () => collects++;
            PlayerRig.Run(0.5f);
            // Starting at 90, after 0.5 s the yaw has turned back to 70 on its way to 45.
            Assert.Equal(70f, cam.transform.eulerAngles.y, 0);
            Assert.True(Zoom(cam) > -10f && Zoom(cam) < 0f);

            PlayerRig.Run(1.2f);
            Assert.Equal(45f, cam.transform.eulerAngles.y, 3);
            Assert.False(cam.idle);
            PlayerRig.Run(5f);
            // After more than idleTime (2 s) without input, the camera is idle, garbage is
            // collected exactly once and the zoom target becomes zoomOutAmount.
            Assert.True(cam.idle);
            Assert.Equal(1, collects);
            Assert.Equal(cam.zoomOutAmount, cam.offsetTarget.z);
            Assert.True(Zoom(cam) < -1f);

            // Any move ends idling and clears the zoom target.
            rig["Move"].Raise(new Vector2(0f, 1f));
            PlayerRig.Run(0.2f);
            Assert.False(cam.idle);
            Assert.Equal(0f, cam.offsetTarget.z);
        }

        [Fact]
        public void InEditModeOrbitPanAndZoomStopAtTheirLimitsAndLeavingResetsTheView()
        {
            PlayerRig rig = new PlayerRig();
            CameraController cam = Rig();
            new GameObject("Previewer").AddComponent<ConstructionPreviewer>();
            PlayerRig.Run(0.1f);
            rig["Edit"].Raise(1f);
            Assert.Equal(States.Edit, PlayerInfo.playerState);

            rig["Orbit"].Raise(new Vector2(1f, 0f));
            rig["Pan"].Raise(new Vector2(0f, 1f));
            rig["Zoom"].Raise(1f);
            PlayerRig.Run(1f);
            // The orbit turns the yaw from 45 to 330 in 1 s and stops at 315, 90 degrees away. The
            // pan stops at 5 and the zoom at 15.
            Assert.Equal(330f, cam.transform.eulerAngles.y, 1);
            PlayerRig.Run(2f);
            Assert.Equal(315f, cam.transform.eulerAngles.y, 1);
            Assert.Equal(5f, cam.offsetTarget.y);
            Assert.Equal(15f, Zoom(cam));

            rig["Orbit"].Raise(Vector2.zero);
            rig["Pan"].Raise(Vector2.zero);
            rig["Zoom"].Raise(0f);
            // Leaving edit mode resets the offset and brings the yaw back to 45.
            rig.Press("Edit");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal(Vector3.zero, cam.offsetTarget);
            Assert.Equal(45f, cam.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void WhileTheModifierIsHeldEditModeLeavesAZoneZoomBeyondItsLimit()
        {
            PlayerRig rig = new PlayerRig();
            CameraController cam = Rig();
            // The zone asks for a zoom of 20, past edit mode's limit of 15.
            cam.SetCameraAngleZone(new Vector3(0f, 0f, 20f), 0f, 0f, 0f, 1f);
            PlayerRig.Run(1f);
            rig["Edit"].Raise(1f);
            rig["Modifier2"].Raise(1f);
            PlayerRig.Run(0.5f);
            Assert.True(Zoom(cam) > 19f);

            // Once the modifier is released, a single step clamps the zoom back to 15.
            rig["Modifier2"].Raise(0f);
            Engine.Step(0.02f);
            Assert.Equal(15f, Zoom(cam));
        }
    }
}
