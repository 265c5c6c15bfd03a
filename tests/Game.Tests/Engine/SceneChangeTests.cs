using Game.Tests.SavesJobs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.EngineJobs
{
    /// <summary>Scene changes as Unity's player makes them: from one gameplay scene to another.</summary>
    public class SceneChangeTests : SavesTest
    {
        [Fact]
        public void TheNextGameplaySceneKeepsThePlayerAndItsOwnCopyEndsInAwake()
        {
            SavesKit.Fresh();
            SaveManager.CreateNewSave(0, "W");
            Player kept = SavesKit.Play("IslandScene", Vector3.zero);
            // The second scene brings its own player, which must destroy itself and leave the
            // first as Instance.
            Player copy = SavesKit.Play("TownScene", new Vector3(5f, 0f, 5f));
            Engine.Run(0.5f, 0.02f);
            Assert.Same(kept, Player.Instance);
            // Unity's == null is true once the copy is destroyed.
            Assert.True(copy == null);
            Assert.DoesNotContain("Exception", string.Join("\n", Engine.Log));
        }
    }
}
