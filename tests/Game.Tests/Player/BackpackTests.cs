using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class BackpackTests : EngineTest
    {
        [Fact]
        public void DeathDropsTheResourcesGainedSinceTheSaveAndWalkingIntoThePackGivesThemBack()
        {
            Scriptable_Resource wood = Resources.Load<Scriptable_Resource>("BuildParts/Wood");
            // The player carries 40 wood while the save records 10, so the 30 gained since the
            // save is what drops.
            PlayerRig rig = new PlayerRig(p => p.playerRecources.resources = new[] { new Cost { resource = wood, amount = 40 } });
            PlayerRig.AddGameManager();
            Scenes.DroppedPacks(new GameObject("DroppedBackpackManager").AddComponent<DroppedBackpackManager>());
            SaveManager.activeSave.playerData.resources["Wood"] = 10;
            try
            {
                rig["Move"].Raise(new Vector2(1f, 0f));
                PlayerRig.Run(0.5f);
                rig["Move"].Raise(Vector2.zero);
                PlayerRig.Run(6f);
                // Walking to the right leaves the last stable ground past x = 3; the pack must
                // drop exactly there.
                Vector3 stable = PlayerInfo.lastStableGroundPosition;
                Assert.True(stable.x > 3f);

                rig.Player.Die();
                PlayerRig.Run(0.1f);
                DroppedBackpack pack = Object.FindObjectOfType<DroppedBackpack>();
                Assert.Equal(stable, pack.transform.position);
                Assert.Equal(30, DroppedBackpackManager.GetBackpacks()[rig.Player.playerId].resources["Wood"]);

                // This resets the carried wood to the saved 10 before the load puts the player
                // back at the origin.
                rig.Player.playerRecources.resources[0].amount = 10;
                EventHandler.OnLoadPlayer();
                PlayerRig.Run(0.1f);
                Assert.Equal(Vector3.zero, rig.Player.transform.position);
                // Walking into the pack returns the 30 (10 + 30 = 40) and removes both the pack
                // and its manager entry.
                rig["Move"].Raise(new Vector2(1f, 0f));
                PlayerRig.Run(1f);
                Assert.Equal(40, rig.Player.playerRecources.resources[0].amount);
                Assert.Null(Object.FindObjectOfType<DroppedBackpack>());
                Assert.Empty(DroppedBackpackManager.GetBackpacks());
            }
            finally
            {
                // The save data is shared between tests, so the wood entry is always removed.
                SaveManager.activeSave.playerData.resources.Remove("Wood");
            }
        }
    }
}
