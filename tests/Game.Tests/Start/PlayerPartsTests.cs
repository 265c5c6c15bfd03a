using UnityEngine;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The player's own parts, driven from `play`'s island: hurtbox.</summary>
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
    }
}
