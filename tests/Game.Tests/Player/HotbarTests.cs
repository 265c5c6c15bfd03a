/*
 * Checks hotbar equipping. Start items fill the hotbar, number keys and scroll swap the primary,
 * and a two-handed primary stashes the secondary until a one-handed one returns. Draw holsters and
 * redraws, and pantry food dropped onto a slot takes a stack out of stored resources. Items are
 * built through PlayerRig.Profile and read back by hotbar index with rig[i].
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class HotbarTests : EngineTest
    {
        [Fact]
        public void StartEquipsTheHotbarAndKeysOrScrollSwapThePrimary()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Profile<Weapon>("Sword"), PlayerRig.Profile<Weapon>("Axe")));
            PlayerRig.Run(0.1f);
            // 6 is the six hotbar slots of the rig's backpack, not the two start items.
            Assert.Equal(6, rig.Player.items.Count);
            Assert.Same(rig[0], PlayerInfo.primaryWeapon);
            Assert.True(rig[0].gameObject.activeSelf);
            Assert.False(rig[1].gameObject.activeSelf);

            // Item2 selects index 1. The previous primary is deactivated and currentPrimary
            // records the index.
            rig.Press("Item2");
            Assert.Same(rig[1], PlayerInfo.primaryWeapon);
            Assert.Equal(1, rig.Player.currentPrimary);
            Assert.False(rig[0].gameObject.activeSelf);

            // With two weapons, one scroll step from the second returns to the first.
            rig["Scroll"].Raise(1f);
            PlayerRig.Run(0.1f);
            Assert.Same(rig[0], PlayerInfo.primaryWeapon);
        }

        [Fact]
        public void ATwoHandedPrimaryStashesTheSecondaryUntilAOneHandedReturns()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Profile<Weapon>("Sword"),
                PlayerRig.Profile<Weapon>("Buckler", ActivationType.Secondary), PlayerRig.Profile<Weapon>("Greatsword", hands: Handedness.TwoHanded)));
            PlayerRig.Run(0.1f);
            // A Secondary-activation item goes to secondaryItem, not the primary.
            rig.Press("Item2");
            Assert.Same(rig[1], rig.Player.secondaryItem);

            // Equipping the two-handed Greatsword clears secondaryItem and deactivates the
            // Buckler.
            rig.Press("Item3");
            Assert.Null(rig.Player.secondaryItem);
            Assert.False(rig[1].gameObject.activeSelf);
            Assert.Same(rig[2], PlayerInfo.primaryWeapon);

            // Returning to the one-handed Sword restores and reactivates the stashed Buckler.
            rig.Press("Item1");
            Assert.Same(rig[1], rig.Player.secondaryItem);
            Assert.True(rig[1].gameObject.activeSelf);
            Assert.Same(rig[0], PlayerInfo.primaryWeapon);
        }

        [Fact]
        public void TheDrawKeyHolstersAndDrawsTheHeldWeapons()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Profile<Weapon>("Sword")));
            PlayerRig.Run(0.1f);
            // Weapons start drawn. Each Draw press flips the flag and the held weapon's active
            // state together.
            Assert.True(PlayerInfo.weaponsDrawn);

            rig.Press("Draw");
            Assert.False(PlayerInfo.weaponsDrawn);
            Assert.False(rig[0].gameObject.activeSelf);

            rig.Press("Draw");
            Assert.True(PlayerInfo.weaponsDrawn);
            Assert.True(rig[0].gameObject.activeSelf);
        }
    
        [Fact]
        public void FoodDraggedFromThePantryTakesAStackFromStorageEatingItFeedsThePlayerAndShrinkingItGivesTheRestBack()
        {
            // Loaded from Resources, so the test depends on the "BuildParts/BlueBerry" asset
            // existing. The player starts with 15 of it and zero hunger.
            Scriptable_Resource berry = Resources.Load<Scriptable_Resource>("BuildParts/BlueBerry");
            PantryController pantry = null;
            PlayerRig rig = new PlayerRig(p =>
            {
                p.playerRecources.resources = new[] { new Cost { resource = berry, amount = 15 } };
                p.hunger = 0f;
                pantry = PlayerRig.Wire(new GameObject("Pantry").AddComponent<PantryController>());
                pantry.slotPrefab = PlayerRig.Wire(PlayerRig.Prefab<ItemSlot>("Slot"));
                pantry.foodItems.Add(berry);
            });
            PlayerRig.Run(0.1f);
            ItemSlot hotbarSlot = Hotbar.instance.itemSlots[2];
            // Dropping the pantry entry on hotbar slot 2 takes a stack of 10 out of the 15 in
            // storage, leaving 5.
            EventHandler.OnDrop(pantry.foodList[0], hotbarSlot);
            Assert.Same(berry.itemProfile, hotbarSlot.item);
            Assert.Equal(10, rig[2].curStack);
            Assert.Equal(5, rig.Player.playerRecources.resources[0].amount);

            // Using slot 3 eats one berry: the stack goes from 10 to 9 and hunger from 0 to 20.
            // The slot's count text follows as "9".
            rig.Press("Item3");
            Assert.Equal(20f, rig.Player.hunger, 0);
            Assert.Equal(9, rig[2].curStack);
            Assert.Equal("9", hotbarSlot.stackCountText.text);

            // Shrinking the stack from 9 to 4 gives the 5 removed back to storage, so 5 becomes
            // 10.
            rig[2].SetStack(2, 4, true, false, true);
            Assert.Equal(4, rig[2].curStack);
            Assert.Equal(10, rig.Player.playerRecources.resources[0].amount);
        }
    }
}
