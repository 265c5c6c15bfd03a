using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class ContinueTests : EngineTest
    {
        [Fact]
        public void ASavedHotbarOfABiggerBackpackWithFoodComesBackSlotForSlotOneItemEach()
        {
            Scriptable_Resource berry = Resources.Load<Scriptable_Resource>("BuildParts/BlueBerry");
            ItemProfile food = berry.itemProfile;
            // Three items start in the hotbar, but the save below lists only the sword and the
            // axe, so the pickaxe must not come back.
            ItemProfile[] start = { Resources.Load<ItemProfile>("Items/Sword"), Resources.Load<ItemProfile>("Items/Axe"), Resources.Load<ItemProfile>("Items/Pickaxe") };
            PlayerRig rig = new PlayerRig(p =>
            {
                PlayerRig.StartItems(p, start);
                p.playerRecources.resources = new[] { new Cost { resource = berry, amount = 3 } };
            });
            PlayerData before = SaveManager.playerData;
            // The save data is static. The original is put back in finally so later tests see it
            // unchanged.
            SaveManager.playerData = new PlayerData { primary = 0 };
            SaveManager.playerData.equipment[0] = start[0].ToString();
            SaveManager.playerData.equipment[3] = food.ToString();
            // The saved stack of 4 differs from the 3 berries in storage, so the assertion shows
            // which source the stack comes from.
            SaveManager.playerData.stacks[3] = 4;
            SaveManager.playerData.equipment[5] = start[1].ToString();
            // Only equipment is loaded from this save.
            SaveManager.loadMask = SaveLoadMask.PlayerEquipment;
            try
            {
                EventHandler.OnLoadPlayer();
                PlayerRig.Run(0.1f);
            }
            finally
            {
                SaveManager.playerData = before;
            }

            // Slots keep their saved positions, with gaps as null, across a six-slot bar.
            Assert.Equal(new[] { "Sword", null, null, "Berries", null, "Axe" }, rig.Player.items.ConvertAll(i => i.profile?.name));
            // Sword, berries and axe: three equipped objects, with no leftover pickaxe.
            Assert.Equal(3, rig.Player.GetComponentsInChildren<Equipable>(true).Length);
            Assert.Equal(4, rig[3].curStack);
            Assert.Same(rig[0], PlayerInfo.primaryWeapon);
        }

        [Fact]
        public void AfterAReturnToTheMenuTheIdleZoomFollowsThePlayerOfTheContinuedGame()
        {
            new PlayerRig();
            // The same camera rig is checked later against the player created after the scene
            // reload.
            CameraController cam = CameraTests.Rig();
            PlayerRig.Run(0.5f);
            SceneManager.LoadScene("MainMenu");
            PlayerRig.Run(0.5f);
            // Leaving for the menu must not log an exception from objects that still refer to the
            // old player.
            Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.02f);
            PlayerRig rig = new PlayerRig();
            // Moving forward for 3 s must make the camera leave idle. Releasing the stick for 3 s
            // must bring idle back.
            rig["Move"].Raise(new Vector2(0f, 1f));
            PlayerRig.Run(3f);
            Assert.True(rig.Player.motor.Velocity.magnitude > 1f);
            Assert.False(cam.idle);
            rig["Move"].Raise(Vector2.zero);
            PlayerRig.Run(3f);
            Assert.True(cam.idle);
        }
    }
}
