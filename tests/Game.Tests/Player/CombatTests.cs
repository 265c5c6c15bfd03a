using UnityEngine;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class CombatTests : EngineTest
    {
        [Fact]
        public void AttackSwingsThroughItsPhasesAndAPressInTheCritWindowChainsACriticalSecondSwing()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, PlayerRig.Sword()));
            PlayerRig.Run(0.1f);
            Weapon sword = (Weapon)rig[0];
            rig.Press("Attack");
            Assert.Equal(States.Attack, PlayerInfo.playerState);
            Assert.Same(sword.basicAttacks[0], sword.currentAttack);
            // The hitbox stays off until the swing reaches its Active phase.
            Assert.False(sword.primaryHitBoxes[0].gameObject.activeSelf);

            PlayerRig.StepUntil(() => sword.CurrentAttackPhase == AttackPhases.Active);
            Assert.True(sword.primaryHitBoxes[0].gameObject.activeSelf);
            PlayerRig.StepUntil(() => sword.CurrentAttackPhase == AttackPhases.Crit);
            // It is off again by the crit window, so presses here chain attacks instead of landing
            // hits.
            Assert.False(sword.primaryHitBoxes[0].gameObject.activeSelf);
            // A press inside the crit window marks the next swing as critical.
            rig.Press("Attack");
            Assert.True(sword.isCrit);

            PlayerRig.StepUntil(() => sword.currentAttack != sword.basicAttacks[0]);
            Assert.Same(sword.basicAttacks[1], sword.currentAttack);
            // The crit flag is carried into the hit info of the second swing's hitbox.
            Assert.True(sword.primaryHitBoxes[0].OnEnter.isCrit);
            PlayerRig.StepUntil(() => sword.CurrentAttackPhase == AttackPhases.Crit);
            // The second swing's crit window clears the flag when nothing is pressed.
            Assert.False(sword.isCrit);

            // With no further press, the combo runs out, the player returns to the ground and no
            // attack is held.
            PlayerRig.Run(1.1f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            Assert.Null(sword.currentAttack);
        }
    
        [Fact]
        public void ASkillUsesItsSpecialAttackIfAffordableThenWaitsOutTheCooldown()
        {
            Scriptable_Resource ore = ScriptableObject.CreateInstance<Scriptable_Resource>();
            PlayerRig rig = new PlayerRig(p =>
            {
                ItemProfile profile = PlayerRig.Sword();
                ((Weapon)profile.item).specialAttacks[0].atkCost = new[] { new Cost { resource = ore, amount = 5 } };
                PlayerRig.StartItems(p, profile);
                p.playerRecources.resources = new[] { new Cost { resource = ore, amount = 4 } };
            });
            (AttackType skill, float time) started = (AttackType.None, 0f);
            EventHandler.CoolDown += (skill, time) => started = (skill, time);
            PlayerRig.Run(0.1f);
            Weapon sword = (Weapon)rig[0];
            rig.Press("Skill0");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // A refused skill leaves the player grounded and shows the resource notice.
            Assert.Equal("Attack Requires Resources", InventoryUI.Instance.GetComponentInChildren<NotificationController>().textFull.text);

            rig.Player.playerRecources.resources[0].amount = 7;
            rig.Press("Skill0");
            // Paying the cost takes 5 of the 7 ore, leaving 2.
            Assert.Equal(2, rig.Player.playerRecources.resources[0].amount);
            Assert.Equal(States.Attack, PlayerInfo.playerState);
            Assert.Same(sword.specialAttacks[0], sword.currentAttack);
            // The cooldown event reports which attack started it and its 5 s length.
            Assert.Equal((AttackType.Special0, 5f), started);

            // The swing is over after 1.2 s, but the cooldown is not. The press with enough ore is
            // still ignored.
            PlayerRig.Run(1.2f);
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            rig.Player.playerRecources.resources[0].amount = 5;
            rig.Press("Skill0");
            Assert.Equal(States.Grounded, PlayerInfo.playerState);
            // 1.2 + 4 s is past the 5 s cooldown, so the skill fires again.
            PlayerRig.Run(4f);
            rig.Press("Skill0");
            Assert.Equal(States.Attack, PlayerInfo.playerState);
        }

        /// <summary>
        /// Builds an arrow prefab of type T. setup runs after the defaults, so its values win.
        /// </summary>
        internal static Projectile Arrow<T>(System.Action<T> setup = null) where T : Projectile
        {
            Rigidbody body = PlayerRig.Prefab<Rigidbody>(typeof(T).Name);
            // Gravity is off, so arrows fly level and the position checks along z hold.
            body.useGravity = false;
            body.gameObject.layer = 10;
            // Arrows sit on layer 10, which ignores itself, so the arrows of one fan can't hit
            // each other.
            Physics.IgnoreLayerCollision(10, 10);
            body.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.5f);
            T arrow = body.gameObject.AddComponent<T>();
            arrow.speed = 20;
            setup?.Invoke(arrow);
            return arrow;
        }

        /// <summary>A bow shooting the arrow, its special a fan of three of them.</summary>
        internal static ItemProfile Bow(Projectile arrow) => PlayerRig.Profile<Weapon>("Bow", setup: bow =>
        {
            Attack shot = PlayerRig.Swing();
            shot.attkAnim.phases = PlayerRig.Phases(Color.grey, 0.2f, new Color(0.5f, 0f, 0.5f, 1f), 0.3f, Color.magenta, 0.5f, Color.white, 1f);
            shot.projectileSpawnLocation = ProjectileSpawnLocation.DefaultArrowLocation;
            shot.projectilePrefab = arrow;
            Attack fan = PlayerRig.Swing();
            // The fan shares the shot's phase array, so both attacks keep the same timing.
            fan.attkAnim.phases = shot.attkAnim.phases;
            fan.projectileSpawnLocation = ProjectileSpawnLocation.DefaultArrowLocation;
            // The fan's projectile is a fan shot that spawns the plain arrow passed in.
            fan.projectilePrefab = Arrow<Projectile_FanShot>(f => f.arrowProjectile = arrow);
            bow.basicAttacks = new[] { shot };
            bow.specialAttacks = new[] { fan };
        });

        [Fact]
        public void ABowShootsAnArrowAndItsFanSpecialShootsASpread()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, Bow(Arrow<Projectile>())));
            PlayerRig.Run(0.1f);
            rig.Press("Attack");
            PlayerRig.Run(0.6f);
            Projectile[] flying = Object.FindObjectsOfType<Projectile>();
            Assert.Single(flying);
            // A fired arrow is detached from the bow and moves in world space.
            Assert.Null(flying[0].transform.parent);
            Assert.True(flying[0].transform.position.z > 2f);
            PlayerRig.Run(2.5f);
            // By 3.1 s the single arrow has been removed.
            Assert.Empty(Object.FindObjectsOfType<Projectile>());

            rig.Press("Skill0");
            PlayerRig.Run(0.6f);
            // Leaves out the fan shot itself and keeps only the arrows it spawned.
            Projectile[] spread = System.Array.FindAll(Object.FindObjectsOfType<Projectile>(), p => !(p is Projectile_FanShot));
            Assert.Equal(3, spread.Length);
            Assert.All(spread, p => Assert.True(p.transform.position.z > 2f));
            // At least one arrow went left and one went right of the aim line, so the three are
            // spread.
            Assert.Contains(spread, p => p.transform.position.x < -0.5f);
            Assert.Contains(spread, p => p.transform.position.x > 0.5f);
        }
    }
}
