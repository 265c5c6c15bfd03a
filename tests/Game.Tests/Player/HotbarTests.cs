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
            Assert.Equal(6, rig.Player.items.Count);
            Assert.Same(rig[0], PlayerInfo.primaryWeapon);
            Assert.True(rig[0].gameObject.activeSelf);
            Assert.False(rig[1].gameObject.activeSelf);

            rig.Press("Item2");
            Assert.Same(rig[1], PlayerInfo.primaryWeapon);
            Assert.Equal(1, rig.Player.currentPrimary);
            Assert.False(rig[0].gameObject.activeSelf);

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
            rig.Press("Item2");
            Assert.Same(rig[1], rig.Player.secondaryItem);

            rig.Press("Item3");
            Assert.Null(rig.Player.secondaryItem);
            Assert.False(rig[1].gameObject.activeSelf);
            Assert.Same(rig[2], PlayerInfo.primaryWeapon);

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
            Assert.True(PlayerInfo.weaponsDrawn);

            rig.Press("Draw");
            Assert.False(PlayerInfo.weaponsDrawn);
            Assert.False(rig[0].gameObject.activeSelf);

            rig.Press("Draw");
            Assert.True(PlayerInfo.weaponsDrawn);
            Assert.True(rig[0].gameObject.activeSelf);
        }
    }
}
