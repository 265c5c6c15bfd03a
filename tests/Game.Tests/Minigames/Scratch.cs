using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    public class MinigamesScratch : MinigameTest
    {
        StringBuilder sb = new StringBuilder();
        void Hook() { Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) sb.AppendLine(c + "\n" + s); }; }

        [Fact]
        public void MakeCam()
        {
            MakePlayer(Vector3.zero);
            Engine.Log.Clear();
            Hook();
            var go = new GameObject("Cam");
            go.AddComponent<Cinemachine.CinemachineCameraOffset>();
            go.AddComponent<Cinemachine.CinemachineRecomposer>();
            go.AddComponent<CameraController>();
            Engine.Step(0.1f);
            CameraController.Instance.ResetCamera();
            Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
            Engine.Step(0.1f);
            Assert.Fail(string.Join("\n", Engine.Log) + "\n" + sb);
        }
    }
}
