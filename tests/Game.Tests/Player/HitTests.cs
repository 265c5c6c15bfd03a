/*
 * Checks how the player's Health handles blows. It covers the shield's reduction and frontal
 * blocking, knockback, and death leading to a save reload after a delay. It also checks that an
 * attack is broken only by a blow with forceRecoil. Blow places an enemy at an offset from the
 * player, so each hit's direction comes from where that enemy stands.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class HitTests : EngineTest
    {
        /// <summary>
        /// Each call creates a new enemy object at the player's position plus from. Slash ratio 1
        /// and hitForce 10 are shared by all tests here.
        /// </summary>
        private static HitInformation Blow(Vector3 from, float damage)
        {
            GameObject enemy = new GameObject("Enemy");
            enemy.transform.position = PlayerInfo.position + from;
            return new HitInformation { DMG = damage, owner = enemy, victim = PlayerInfo.player.gameObject, ratios = new DamageRatios { slash = 1f }, hitForce = 10f };
        }

        [Fact]
        public void AHeldShieldReducesHitsAndBlockingAbsorbsOnlyThoseFromTheFront()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword(),
                PlayerRig.Profile<Shield>("Buckler", ActivationType.Secondary, setup: s => s.curStability = 50f)));
            PlayerRig.Run(0.1f);
            rig.Press("Item2");
            PlayerRig.Run(0.1f);
            Shield shield = (Shield)rig[1];
            Assert.Same(shield, PlayerInfo.activeShield);

            // With the shield only equipped, the 20-point blow from the front costs 18 (100 to 82)
            // and still puts the player into Hit.
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, 2f), 20f));
            Assert.Equal(82f, rig.Player.health.HP);
            Assert.Equal(States.Hit, PlayerInfo.playerState);
            PlayerRig.Run(0.6f);

            // Secondary is held without release, so the shield stays raised through the next
            // blows.
            rig["Secondary"].Raise(1f);
            PlayerRig.Run(0.1f);
            Assert.Equal(States.Blocking, PlayerInfo.playerState);
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, 2f), 20f));
            // Blocking a frontal 20 costs 16 HP (82 to 66). Stability drops by the blow's 20 (50
            // to 30), and the state stays Blocking.
            Assert.Equal(66f, rig.Player.health.HP);
            Assert.Equal(30f, shield.curStability);
            Assert.Equal(States.Blocking, PlayerInfo.playerState);

            // From z -2 the blow comes from behind. Blocking absorbs none of it: the full 20 is
            // lost (66 to 46) and the player drops into Hit.
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, -2f), 20f));
            Assert.Equal(46f, rig.Player.health.HP);
            Assert.Equal(States.Hit, PlayerInfo.playerState);
        }

        [Fact]
        public void AHitKnocksThePlayerBackAndADeadlyOneReloadsTheSaveAfterTheDelay()
        {
            PlayerRig rig = new PlayerRig();
            // The death reload is checked with a GameManager and its sky dome already in the
            // scene.
            PlayerRig.AddGameManager();
            PlayerRig.Run(0.1f);
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, 2f), 20f));
            Assert.Equal(80f, rig.Player.health.HP);
            Assert.Equal(States.Hit, PlayerInfo.playerState);
            PlayerRig.Run(0.2f);
            // The enemy stands at +z, so the knockback pushes the player toward negative z.
            Assert.True(rig.Player.transform.position.z < -0.5f);
            PlayerRig.Run(0.4f);
            // 0.6 s after the hit the player is grounded again.
            Assert.Equal(States.Grounded, PlayerInfo.playerState);

            // 100 damage against the remaining 80 kills. Death also disables the status effect
            // processor.
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, 2f), 100f));
            Assert.Equal(States.Dead, PlayerInfo.playerState);
            Assert.False(rig.Player.statusEffectProcessor.enabled);
            // The reload has not started 4.5 s after death but has by 5 s. It sets the DeathLogic
            // load mask and targets the active save's scene.
            PlayerRig.Run(4.5f);
            Assert.NotEqual(SaveLoadMask.DeathLogic, SaveManager.loadMask);
            PlayerRig.Run(0.5f);
            Assert.Equal(SaveLoadMask.DeathLogic, SaveManager.loadMask);
            Assert.Equal(SaveManager.activeSave.scene, LoadingScreen.targetLevel);
        }
    
        [Fact]
        public void AnAttackIsInterruptedOnlyByAHitThatForcesRecoil()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword()));
            PlayerRig.Run(0.1f);
            rig.Press("Attack");
            // A plain 10-point hit during the swing costs HP but leaves the player in Attack. Only
            // the second blow, with forceRecoil, switches to Hit, and the two together leave 80.
            rig.Player.health.TakeDamage(Blow(new Vector3(0f, 0f, 2f), 10f));
            Assert.Equal(States.Attack, PlayerInfo.playerState);

            HitInformation recoil = Blow(new Vector3(0f, 0f, 2f), 10f);
            recoil.forceRecoil = true;
            rig.Player.health.TakeDamage(recoil);
            Assert.Equal(80f, rig.Player.health.HP);
            Assert.Equal(States.Hit, PlayerInfo.playerState);
        }
    }
}
