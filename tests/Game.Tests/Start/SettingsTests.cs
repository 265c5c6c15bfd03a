using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The island's settings, debug console, hover outlines, cursor picking and mouse wheel, driven as a player would.</summary>
    public class SettingsTests : IslandTest
    {
        [Fact]
        public void OneNotchOfTheMouseWheelReachesThePlayersScrollHandlerOnce()
        {
            Island();
            InputAction scroll = Program.Action("Scroll");
            int steps = 0;
            foreach (PlayerInput.ActionEvent e in Player.Instance.playerInput.actionEvents)
            {
                if (e.actionId == scroll.id.ToString())
                {
                    e.AddListener(c => steps += c.ReadValue<float>() != 0f ? 1 : 0);
                }
            }
            scroll.Raise(120f);
            Engine.Step(1f / 30f);
            scroll.Raise(0f);
            Assert.Equal(1, steps);
            Assert.Equal("", errors);
        }
    }
}
