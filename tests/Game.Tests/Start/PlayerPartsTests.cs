/*
 * Exercises the player's own systems on the island entered through Play: damage taken from a
 * hitbox, the backpack left at death and recovered, casting a fishing rod and cancelling, and
 * footstep and ambience audio. Each test drives the player with key presses, raised actions or
 * walks, and lets time pass with Program.Run. It then checks the player's state and the managers'
 * static data. PointAt aims by setting the screen position of each native mouse over a world
 * point.
 */
using Minigame;
using Minigame.Fishing;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The player's own parts, driven from `play`'s island: hurtbox, the pack dropped at death, fishing, audio.</summary>
    public class PlayerPartsTests : IslandTest
    {
        [Fact]
        public void AnEnemysClawHurtsTheIslandsPlayer()
        {
            Play();
            Hitbox claw = HitboxOnPlayer("Claw");
            // With 10 damage at a full slash ratio, the player must drop to 90 HP.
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
            // The pickup lands at the player's feet, and the runs and the walk that follow let it
            // be collected before the fatal hit.
            Program.Run(2f);
            Program.Walk(1f);
            Program.Run(6f);
            Player.Instance.GetComponent<Health>().TakeDamage(new HitInformation { DMG = 1000f, ratios = new DamageRatios { slash = 1f } });
            Program.Run(1f);
            DroppedBackpack pack = Object.FindObjectOfType<DroppedBackpack>();
            Assert.NotNull(pack);
            // The dropped pack must record the 10 wood under this player's id.
            Assert.Equal(10, DroppedBackpackManager.GetBackpacks()[Player.Instance.playerId].resources["Wood"]);

            Vector3 died = pack.transform.position;
            Program.Run(8f);
            // Eight seconds after death, the reloaded level must show the pack at the same spot.
            Assert.Equal(died, Object.FindObjectOfType<DroppedBackpack>().transform.position);
            Program.Walk(1f);
            Program.Run(1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Equal(10, Wood);
            // Walking back over the pack restores the 10 wood and empties the manager.
            Assert.Empty(DroppedBackpackManager.GetBackpacks());
            Assert.Equal("", errors);
        }

        /// <summary>Moves the mouse over the point, as a player does to aim a cast.</summary>
        private static void PointAt(Vector3 point)
        {
            foreach (InputDevice device in InputSystem.devices)
            {
                // Only mice reported by the native backend are moved, so devices added from code
                // are left alone.
                if (device.native && device is Mouse)
                {
                    // WorldToScreenPoint returns pixels, and the z depth is dropped when the
                    // result becomes the Vector2 position.
                    InputState.Change(device, new MouseState { position = Camera.main.WorldToScreenPoint(point) });
                }
            }
        }

        [Fact]
        public void ARodCastIntoWaterAheadStartsTheRoundAndCancelReelsInBackToTheGround()
        {
            Play();
            Player player = Player.Instance;
            // The pond is 3 m ahead of the player and 0.4 m up.
            FishingZone pond = PlayerJobs.FishingStateTests.Pond(player.transform.position + player.transform.forward * 3f + Vector3.up * 0.4f);
            // The rod goes into slot 0, which the Item1 press then selects.
            player.EquipItem(PlayerJobs.FishingStateTests.Rod(), false, 0);
            Program.Press("Item1");
            PointAt(pond.transform.position);
            Program.Run(0.5f);
            // The Attack key (left Ctrl) held and let go: the cast switches the controls to the fishing map.
            InputAction attack = Program.Action("Attack");
            // Attack is held for 0.1 s and then released.
            attack.Raise(1f);
            Program.Run(0.1f);
            attack.Raise(0f);
            Assert.Equal(States.Fishing, PlayerInfo.playerState);
            Program.Run(1.5f);
            // After 1.5 s the fishing round must be in its Pregame state.
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);

            Program.Press("Cancel");
            Assert.Equal(MinigameState.Canceled, FishingController.GameState);
            Program.Run(3f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // Three seconds after Cancel, the player must be grounded and back on the mouse action
            // map.
            Assert.Equal(GameInputManager.MOUSE_ACTION_MAP, player.playerInput.currentActionMap.name);
            Assert.Equal("", errors);
        }

        [Fact]
        public void TheIslandsPlayerHearsTheGroundItWalksOnAndTheAmbienceZoneItStandsIn()
        {
            Play();
            Player player = Player.Instance;
            // Level content: grass terrain (splat layer 1) just over the island's ground, a beach zone and a low wooden deck where the player stands.
            GameObject land = new GameObject("Terrain") { tag = "Terrain", layer = LayerMask.NameToLayer("Terrain") };
            Terrain terrain = land.AddComponent<Terrain>();
            terrain.terrainData.size = new Vector3(100f, 10f, 100f);
            // The alphamap is 1×1 with two layers, and only layer 1 is given full weight.
            float[,,] splat = new float[1, 1, 2];
            splat[0, 0, 1] = 1f;
            terrain.terrainData.SetAlphamaps(0, 0, splat);
            // The terrain sits 0.05 above the island's ground.
            land.transform.position = new Vector3(0f, 0.05f, 0f);
            land.AddComponent<TerrainCollider>();
            land.AddComponent<ActiveTerrainChanger>();
            // Clearing the zones means the beach is the only one that can become current.
            IslandAmbienceZone.curZones.Clear();
            GameObject beachZone = new GameObject("Beach");
            beachZone.transform.position = player.transform.position;
            beachZone.AddComponent<BoxCollider>().isTrigger = true;
            // Scaling a unit box by 10 gives a 10 m trigger around the player.
            beachZone.transform.localScale = new Vector3(10f, 10f, 10f);
            IslandAmbienceZone beach = beachZone.AddComponent<IslandAmbienceZone>();
            GameObject deck = new GameObject("Deck");
            deck.transform.position = player.transform.position;
            // The deck is a 2×0.2×2 box at the player's feet.
            deck.AddComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
            deck.AddComponent<Audio_Trigger>().material = MaterialType.wood;
            Program.Run(0.5f);

            Assert.Same(beach, IslandAmbienceZone.curZone);
            // The listener must follow the player, 2.5 m above.
            Assert.Equal(player.transform.position + Vector3.up * 2.5f, Object.FindObjectOfType<AudioListener>().transform.position);
            // A walk animation's footstep event: the ground check finds the deck underfoot.
            player.audioController.Step(0);
            // A footstep on the deck must pick its wood trigger.
            Assert.Equal(deck.GetComponent<Audio_Trigger>(), player.audioController.curAudioTrigger);
            // Off the deck: the jump's and the next step's sounds are picked by the terrain texture read under the feet.
            Program.Walk(1f);
            Program.Press("Jump");
            Program.Run(1.5f);
            player.audioController.Step(1);
            // After walking and jumping off the deck, the texture read must report layer 1, the
            // one given weight above.
            Assert.Equal(1, player.audioController.GetComponent<GetTerrainTexture>().surfaceIndex);
            Assert.Equal(player.transform.position + Vector3.up * 2.5f, Object.FindObjectOfType<AudioListener>().transform.position);
            Assert.Equal("", errors);
        }
    }
}
