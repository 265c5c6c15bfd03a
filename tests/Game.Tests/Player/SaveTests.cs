/*
 * Builds up a player state and saves it, then changes position, health, hunger and the equipped
 * item. It loads with a mask of position, equipment and health and checks that each saved value
 * comes back.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class SaveTests : EngineTest
    {
        [Fact]
        public void LoadingRestoresTheSavedPositionHealthHungerAndHotbar()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Profile<Weapon>("Sword"), PlayerRig.Profile<Weapon>("Axe")));
            PlayerRig.Run(0.1f);
            rig.Press("Item2");
            // Half a second of moving right carries the player past x 2, so a position that was
            // not restored is easy to see.
            rig["Move"].Raise(new Vector2(1f, 0f));
            PlayerRig.Run(0.5f);
            rig["Move"].Raise(Vector2.zero);
            PlayerRig.Run(0.5f);
            rig.Player.health.SetHP(70f);
            rig.Player.hunger = 40f;
            Vector3 saved = rig.Player.transform.position;
            EventHandler.OnSavePlayer();

            rig.Player.motor.SetPosition(new Vector3(-5f, 0f, 8f));
            rig.Player.health.SetHP(20f);
            rig.Player.hunger = 90f;
            // Item1 switches away from the Axe, so the load has to select slot 1 again.
            rig.Press("Item1");
            SaveManager.loadMask = SaveLoadMask.PlayerPos | SaveLoadMask.PlayerEquipment | SaveLoadMask.PlayerHealth;
            EventHandler.OnLoadPlayer();
            PlayerRig.Run(0.1f);

            Assert.True(saved.x > 2f);
            Assert.True(Vector3.Distance(saved, rig.Player.transform.position) < 0.01f);
            Assert.Equal(70f, rig.Player.health.HP);
            // Hunger is compared in whole units because the 0.1 s run after loading can drain a
            // little. It comes back even though the mask has no separate hunger flag.
            Assert.Equal(40f, rig.Player.hunger, 0);
            Assert.Equal(1, rig.Player.currentPrimary);
            Assert.Equal("Axe", rig.Player.items[1].profile.name);
            Assert.Same(rig[1], PlayerInfo.primaryWeapon);
            // Two weapons means loading equipped the saved items again without spawning copies.
            Assert.Equal(2, rig.Player.GetComponentsInChildren<Weapon>(true).Length);
        }
    }
}
