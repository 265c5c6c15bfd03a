using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The player's own parts, driven from `play`'s island: hurtbox, the pack dropped at death.</summary>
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
    }
}
