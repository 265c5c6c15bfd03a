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

        /// <summary>An enemy's blow: a trigger hitbox one above the player that strikes the Player layer, with the hit the caller sets.</summary>
        protected static Hitbox HitboxOnPlayer(string name)
        {
            GameObject blow = new GameObject(name);
            blow.transform.position = Player.Instance.transform.position + Vector3.up;
            blow.AddComponent<BoxCollider>().isTrigger = true;
            Hitbox hitbox = blow.AddComponent<Hitbox>();
            hitbox.hitMask = LayerMask.GetMask("Player");
            return hitbox;
        }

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
