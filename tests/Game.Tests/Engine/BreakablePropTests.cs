using Game.Tests.EconomyJobs;
using Game.Tests.PlayerJobs;
using UnityEngine;
using Xunit;

namespace Game.Tests.EngineJobs
{
    /// <summary>Collision messages: a breakable prop (J28) breaks when a falling body hits it hard enough.</summary>
    public class BreakablePropTests : EconomyTest
    {
        [Fact]
        public void APotBreaksWhenACrateFallsOnItAndGivesItsDrops()
        {
            Scriptable_Resource clay = Res(ResourceTypes.Wood);
            MakeWorld(50, C(Res(ResourceTypes.GoldCoins), 0), C(clay, 0));
            BoxCollider pot = PlayerRig.Box("Pot", new Vector3(20f, 0f, 0f), Vector3.one, false);
            DestructibleItem item = pot.gameObject.AddComponent<DestructibleItem>();
            Set(item, "hitCols", new Collider[] { pot });
            Set(item, "collidersParent", new GameObject("Pieces").transform);
            // A fixed range of 4 to 4, so exactly four are given.
            ItemDrop drop = new ItemDrop { awardType = ItemAwardType.GiveDirectlyToPlayer, resource = clay, dropRange = new Vector2Int(4, 4) };
            Set(item, "endSpawnPoints", new[] { new ResourceSpawnPoint { spawnedResources = new[] { drop } } });
            pot.gameObject.AddComponent<Interactable_Collision>().collisionDestroy.AddListener(item.StartDeath);
            // Unity only sends collision messages when a Rigidbody is involved; the crate falls 3
            // units onto the pot.
            PlayerRig.Box("Crate", new Vector3(20f, 3f, 0f), Vector3.one, false).gameObject.AddComponent<Rigidbody>();

            Engine.Run(1f, 0.02f);
            Assert.Equal(4, Amount(clay));
            // Breaking disables the pot's collider.
            Assert.False(pot.enabled);
        }
    }
}
