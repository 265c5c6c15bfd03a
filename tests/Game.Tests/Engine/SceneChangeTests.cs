using Game.Tests.SavesJobs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.EngineJobs
{
    /// <summary>Scene changes as Unity's player makes them: back to the menu (J9) and from one gameplay scene to another.</summary>
    public class SceneChangeTests : SavesTest
    {
        [Fact]
        public void SaveToMenuReachesTheMenuAfterTheMouseWasUsed()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            SavesKit.Play("IslandScene", Vector3.zero);
            Cursor_Manager.Instance.realMouse.WarpCursorPosition(new Vector2(400f, 300f));
            Engine.Step(0.02f);
            PauseMenu.Instance.MainMenu();
            Engine.Run(1.1f, 0.02f);
            SceneManager.LoadScene(LoadingScreen.targetLevelName);
            Engine.Run(0.5f, 0.02f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.False(SaveManager.saveLock);
        }

        [Fact]
        public void TheNextGameplaySceneKeepsThePlayerAndItsOwnCopyEndsInAwake()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            Player kept = SavesKit.Play("IslandScene", Vector3.zero);
            Player copy = SavesKit.Play("TownScene", new Vector3(5f, 0f, 5f));
            Engine.Run(0.5f, 0.02f);
            Assert.Same(kept, Player.Instance);
            Assert.True(copy == null);
            Assert.DoesNotContain("Exception", string.Join("\n", Engine.Log));
        }
    }
}
