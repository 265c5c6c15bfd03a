using Game.Tests.SavesJobs;
using UnityEngine;

namespace Game.Tests.StartJobs
{
    /// <summary>Base of the tests that drive the host's scenes as a player would from the start.</summary>
    public abstract class IslandTest : SavesTest
    {
        /// <summary>The exceptions the frames logged, with their traces.</summary>
        protected string errors = "";

        protected IslandTest()
        {
            // The island makes the player, as the rigs do: the first test to use PlayerInfo leaves it as new too.
            KeepStatics(typeof(PlayerInfo));
            // InteractionManager's static constructor makes its indicator and radial menu holder, kept across scene loads, once
            // a process: where a test before this one made them and the engine's reset destroyed them, they are made again, as
            // a new program makes them.
            if (InteractionManager.radialMenuHolder == null)
            {
                foreach (string make in new[] { "CreateIndicator", "CreateMenuHolder" })
                {
                    typeof(InteractionManager).GetMethod(make, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
                }
            }
            Application.logMessageReceived += (text, trace, type) =>
            {
                if (type == LogType.Exception)
                {
                    errors += text + "\n" + trace + "\n";
                }
            };
        }

        /// <summary>The wood in the pouch that pickups fill.</summary>
        protected static int Wood => Player_ResourceManager.Instance.FindMatchingResource(Resources.Load<Scriptable_Resource>("BuildParts/Wood")).amount;

        /// <summary>The start up to the menu's save slots, with the game's scene hooks in place.</summary>
        protected static SaveFileUIManager Start()
        {
            Program.Start();
            SavesKit.Rehook();
            return Program.OpenSaves();
        }

        /// <summary>The start, then the menu's clicks into a new world of that name: `play NAME`'s island.</summary>
        protected static void Play(string world = "Alpha")
        {
            Xunit.Assert.True(Program.Play(Start(), world));
        }

        /// <summary>The island as the host holds it, loaded on its own.</summary>
        protected static void Island()
        {
            Engine.SceneBuilder = Scenes.Build;
            UnityEngine.SceneManagement.SceneManager.LoadScene("IslandScene");
            Engine.Step(1f / 30f);
        }
    }
}
