using Minigame;
using Minigame.Fishing;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The player's own parts, driven from `play`'s island: hurtbox, the pack dropped at death, fishing.</summary>
    public class PlayerPartsTests : IslandTest
    {
        [Fact]
        public void AnEnemysClawHurtsTheIslandsPlayer()
        {
            Play();
            GameObject enemy = new GameObject("Claw");
            enemy.transform.position = Player.Instance.transform.position + Vector3.up;
            enemy.AddComponent<BoxCollider>().isTrigger = true;
            Hitbox claw = enemy.AddComponent<Hitbox>();
            claw.hitMask = LayerMask.GetMask("Player");
            claw.OnEnter.DMG = 10f;
            claw.OnEnter.ratios = new DamageRatios { slash = 1f };
            Program.Run(0.2f);
            Assert.Equal(90f, Player.Instance.GetComponent<Health>().HP);
            Assert.Equal("", errors);
        }

        [Fact]
        public void DyingWithWoodDropsAPackThatTheReloadedLevelHoldsAndWalkingOverItGivesTheWoodBack()
        {
            Play();
            Object.Instantiate(Resources.Load<GameObject>("Pickups/WoodPickup"), Player.Instance.transform.position, Quaternion.identity);
            Program.Run(2f);
            Program.Walk(1f);
            Program.Run(6f);
            Player.Instance.GetComponent<Health>().TakeDamage(new HitInformation { DMG = 1000f, ratios = new DamageRatios { slash = 1f } });
            Program.Run(1f);
            DroppedBackpack pack = Object.FindObjectOfType<DroppedBackpack>();
            Assert.NotNull(pack);
            Assert.Equal(10, DroppedBackpackManager.GetBackpacks()[Player.Instance.playerId].resources["Wood"]);

            Vector3 died = pack.transform.position;
            Program.Run(8f);
            Assert.Equal(died, Object.FindObjectOfType<DroppedBackpack>().transform.position);
            Program.Walk(1f);
            Program.Run(1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal(10, Player_ResourceManager.Instance.resources[0].amount);
            Assert.Empty(DroppedBackpackManager.GetBackpacks());
            Assert.Equal("", errors);
        }

        /// <summary>Moves the mouse over the point, as a player does to aim a cast.</summary>
        private static void PointAt(Vector3 point)
        {
            foreach (InputDevice device in InputSystem.devices)
            {
                if (device.native && device is Mouse)
                {
                    InputState.Change(device, new MouseState { position = Camera.main.WorldToScreenPoint(point) });
                }
            }
        }

        [Fact]
        public void ARodCastIntoWaterAheadStartsTheRoundAndCancelReelsInBackToTheGround()
        {
            Play();
            Player player = Player.Instance;
            FishingZone pond = PlayerJobs.FishingStateTests.Pond(player.transform.position + player.transform.forward * 3f + Vector3.up * 0.4f);
            player.EquipItem(PlayerJobs.FishingStateTests.Rod(), false, 0);
            Program.Press("Item1");
            PointAt(pond.transform.position);
            Program.Run(0.5f);
            // The Attack key (left Ctrl) held and let go: the cast switches the controls to the fishing map.
            InputAction attack = Program.Action("Attack");
            attack.Raise(1f);
            Program.Run(0.1f);
            attack.Raise(0f);
            Assert.Equal(States.Fishing, PlayerInfo.playerState);
            Program.Run(1.5f);
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);

            Program.Press("Cancel");
            Assert.Equal(MinigameState.Canceled, FishingController.GameState);
            Program.Run(3f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal(GameInputManager.MOUSE_ACTION_MAP, player.playerInput.currentActionMap.name);
            Assert.Equal("", errors);
        }
    }
}
