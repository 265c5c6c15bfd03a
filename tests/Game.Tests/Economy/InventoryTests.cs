/*
 * Checks how the pouch takes resources against the backpack cap: refunds that overflow, purchases
 * charged only up to what is held, and drops the player walks into. Gold is counted past the cap
 * both in the refund test and in the pickup test.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class InventoryTests : EconomyTest
    {
        [Fact]
        public void RefundOverCapSpawnsPickupWithLeftoverAndCountsStat()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            MakeWorld(50, C(gold, 0), C(wood, 40));
            Transform spot = new GameObject("Spot").transform;
            spot.position = new Vector3(3, 0, 0);

            // Wood at 40 + 25 passes the cap of 50. The 10 that fit go in, which is what the stat
            // counts, and the other 15 are dropped half a unit above the spot.
            inventory.RefundWithOverflow(new[] { C(wood, 25), C(gold, 500) }, spot);

            Assert.Equal(50, Amount(wood));
            Assert.Equal(500, Amount(gold));
            Assert.Equal(10, stats.m_Stats.Find(s => s.statTag == "Resource: Wood").statAmount);
            Item_Pickup spawned = Object.FindObjectOfType<Item_Pickup>();
            Assert.Equal(15, spawned.ItemQuantity);
            Assert.Equal(new Vector3(3, 0.5f, 0), spawned.transform.position);
        }

        [Fact]
        public void PurchaseAndNetResultChargeOnlyWhatIsHeld()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            Scriptable_Resource stone = Res(ResourceTypes.Stone);
            MakeWorld(50, C(gold, 20), C(stone, 4));

            // Only 4 stone are held, so a cost of 5 can't be met. Purchase then takes the 5 gold
            // and the 4 stone that are there.
            Assert.False(inventory.CanPurchase(new[] { C(gold, 5), C(stone, 5) }));
            inventory.Purchase(new[] { C(gold, 5), C(stone, 10) });
            // Starting from 15 gold, a net of 3 − 8 = −5 leaves 10.
            inventory.CalculateNetResult(gold, (3, 8));

            Assert.Equal(10, Amount(gold));
            Assert.Equal(0, Amount(stone));
        }

        [Fact]
        public void WalkingIntoDropPicksUpWhatFitsUnderCap()
        {
            Scriptable_Resource wood = Res(ResourceTypes.Wood);
            GameObject prefab = wood.spawnPrefab;
            MakeWorld(15, C(Res(ResourceTypes.GoldCoins), 0), C(wood, 8));
            Item_Pickup drop = Object.Instantiate(prefab, new Vector3(0, 0, 5), Quaternion.identity).GetComponent<Item_Pickup>();

            Engine.Run(1f);
            player.transform.position = new Vector3(0, 0, 5);
            // The pouch tops up from 8 to the cap of 15 by taking 7. The drop keeps its other 3
            // and stays in the world.
            Engine.Run(0.1f);

            Assert.Equal(15, Amount(wood));
            Assert.Equal(3, drop.ItemQuantity);
            Assert.True(drop.gameObject.activeSelf);
        }

        [Fact]
        public void GoldDropIsTakenEvenAtCap()
        {
            Scriptable_Resource gold = Res(ResourceTypes.GoldCoins);
            GameObject prefab = gold.spawnPrefab;
            MakeWorld(15, C(gold, 15));
            Item_Pickup drop = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<Item_Pickup>();

            // The drop starts on the player, so just running the game picks it up: 15 + 10 = 25
            // gold, over the cap of 15.
            Engine.Run(3f);

            Assert.Equal(25, Amount(gold));
            Assert.False(drop.gameObject.activeSelf);
            NoExceptions();
        }
    }
}
