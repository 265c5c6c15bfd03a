/*
 * Exercises hazards driven by triggers and enemy attacks that spawn prefabs. EnemyRig.Zone builds
 * a trigger box, and bodies start 20 units out. A step runs before each body is moved inside, so
 * its arrival counts as a fresh trigger enter. Projectile and lightning prefabs sit under
 * EnemyRig's inactive root, so only the clones spawned by PerformAttack run. Timed results are
 * read after Engine.Run has stepped for a set number of seconds.
 */
using Cinemachine;
using DigitalRuby.ThunderAndLightning;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Trigger zones, falling rocks, mines, enemy projectiles and lightning (J28).</summary>
    public class HazardTests : EngineTest
    {
        [Fact]
        public void HealingZoneHealsEachBodyOncePerTickWhileInside()
        {
            var zone = EnemyRig.Zone<HealingZone>(Vector3.zero, new Vector3(4, 4, 4));
            zone.healOnEnter = 5;
            var body = EnemyRig.Body("Wounded", new Vector3(20, 0, 0));
            var health = body.AddComponent<Health>();
            health.maxHP = 100;
            health.HP = 20;
            var limb = new GameObject("Arm");
            // The limb gives the body a second collider, so the zone must heal per body rather
            // than once for each collider that enters.
            limb.transform.SetParent(body.transform, false);
            limb.AddComponent<BoxCollider>();
            Engine.Step(0.02f);

            body.transform.position = Vector3.zero;
            Engine.Step(0.02f);
            // Entry heals 5 at once, taking HP from 20 to 25. Later ticks add 5 each: 35 after
            // another 0.5 s and 45 after a further second.
            Assert.Equal(25, health.HP);
            Engine.Run(0.5f, 0.02f);
            Assert.Equal(35, health.HP);
            Engine.Run(1f, 0.02f);
            Assert.Equal(45, health.HP);
        }

        [Fact]
        public void CameraAngleZoneSetsTheAngleForThePlayerOnlyAndResetsOnExit()
        {
            CameraController cam = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Camera");
                cam = go.AddComponent<CameraController>();
                // The controller is disabled so that Unity runs none of its own Updates. camOffset
                // is filled with the offset component on the same object.
                cam.enabled = false;
                EngineTest.Set(cam, "camOffset", go.AddComponent<CinemachineCameraOffset>());
            });
            var zone = EnemyRig.Zone<CameraAngleZone>(Vector3.zero, new Vector3(4, 4, 4));
            zone.cameraOffset = new Vector3(0, 2, -3);
            zone.tilt = 10;
            var rock = EnemyRig.Body("Rock", new Vector3(20, 0, 0));
            var player = EnemyRig.Body("Player", new Vector3(20, 0, 0), "Player");
            Engine.Step(0.02f);

            // A rock with the default tag enters first and must leave the camera zone off.
            rock.transform.position = Vector3.zero;
            Engine.Step(0.02f);
            Assert.False(cam.cameraZoneActive);
            player.transform.position = Vector3.zero;
            Engine.Step(0.02f);
            Assert.True(cam.cameraZoneActive);
            Assert.Equal(new Vector3(0, 2, -3), cam.offsetTarget);
            Assert.Equal(10, cam.tiltTarget);
            // Leaving the zone clears cameraZoneActive and resets offsetTarget to zero.
            player.transform.position = new Vector3(20, 0, 0);
            Engine.Step(0.02f);
            Assert.False(cam.cameraZoneActive);
            Assert.Equal(Vector3.zero, cam.offsetTarget);
        }

        [Fact]
        public void StoneFallReleasesTheRockWhenThePlayerPassesAndRemovesIt()
        {
            var rock = EnemyRig.Zone<Trigger_StoneFall>(new Vector3(0, 5, 0), new Vector3(2, 12, 2));
            // FreezeAll holds the rock at y = 5 inside its 12-unit-tall trigger until it is
            // released.
            rock.gameObject.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            rock.forceAmount = 50;
            var player = EnemyRig.Body("Player", new Vector3(20, 0, 0), "Player");
            Engine.Run(0.5f, 0.02f);
            Assert.Equal(5f, rock.transform.position.y, 3);

            player.transform.position = Vector3.zero;
            Engine.Run(1f, 0.02f);
            // Once released, the rock falls below y = 2 and moves along +z, with forceAmount set
            // to 50.
            Assert.True(rock.transform.position.y < 2f && rock.transform.position.z > 0f);
            Engine.Run(3.5f, 0.02f);
            // Unity's == operator treats a destroyed object as null.
            Assert.True(rock == null);
        }

        [Fact]
        public void ProximityMineArmsThenSeeksThePlayerAndBlowsAtTheEndOfItsLife()
        {
            // The inactive player at x = 4 is registered as the Player singleton.
            EnemyRig.FakePlayer(new Vector3(4, 0, 0));
            ProximityMine mine = null;
            Engine.Build(() =>
            {
                var go = EnemyRig.Body("Mine", Vector3.zero);
                // With gravity off, only the mine's own forces move it.
                go.AddComponent<Rigidbody>().useGravity = false;
                mine = go.AddComponent<ProximityMine>();
                mine.col = go.GetComponent<Collider>();
                mine.lifeTime = 4;
            });
            int blasts = 0;
            // A blast is counted through the Enter event on the mine's TriggerActivator.
            mine.GetComponent<TriggerActivator>().Enter.AddListener(() => blasts++);
            Engine.Run(1.5f, 0.02f);
            // At 1.5 s the mine is neither armed nor has its collider enabled, and it has not
            // moved.
            Assert.False(mine.armed || mine.col.enabled);
            Assert.Equal(0f, mine.transform.position.x, 3);

            Engine.Run(1.5f, 0.02f);
            // By 3 s it is armed and in range, has moved toward x = 4, and its speed stays within
            // maxSpeed plus 0.01.
            Assert.True(mine.armed && mine.playerInRange);
            Assert.True(mine.transform.position.x > 0.5f);
            Assert.True(mine.RB.velocity.magnitude <= mine.maxSpeed + 0.01f);
            Assert.Equal(0, blasts);
            Engine.Run(1.1f, 0.02f);
            // With a lifeTime of 4, exactly one blast has fired by 4.1 s.
            Assert.Equal(1, blasts);
        }

        /// <summary>
        /// Builds a 1 s attack whose phases come from the given keys, with a muzzle 1 unit above
        /// the enemy. It then runs PerformAttack for up to 2 s.
        /// </summary>
        private static PerformAttack Shoot(Enemy_Navmesh enemy, GameObject projectile, params GradientColorKey[] keys)
        {
            var anim = ScriptableObject.CreateInstance<AttackAnimation>();
            anim.attackClip = new AnimationClip { length = 1f };
            anim.phases = new Gradient { mode = GradientMode.Fixed, colorKeys = keys };
            var muzzle = new GameObject("Muzzle").transform;
            muzzle.SetParent(enemy.transform, false);
            muzzle.localPosition = new Vector3(0, 1, 0);
            var perform = new PerformAttack();
            perform.attack.value = new EnemyAttack { atkAnim = anim, projectile = projectile, spawnPoint = muzzle, hitInfo = new HitInformation { DMG = 4 } };
            EnemyRig.Run(perform, enemy, 2);
            return perform;
        }

        private static Hitbox HitboxChild(GameObject parent)
        {
            var go = new GameObject("Hitbox");
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<Hitbox>();
        }

        [Fact]
        public void EnemyProjectileSpawnsAtTheMuzzleCarriesTheHitAndExpires()
        {
            var enemy = EnemyRig.Enemy(Vector3.zero);
            var prefab = EnemyRig.Prefab("Spit");
            var proj = prefab.AddComponent<ProjectileBase>();
            proj.hitBox = HitboxChild(prefab);
            // startDelay and cleanUpTime are both 0.5, with a lifeTime of 1.
            proj.startDelay = proj.cleanUpTime = 0.5f;
            proj.lifeTime = 1;
            var perform = Shoot(enemy, prefab, new GradientColorKey(Color.grey, 0.3f), new GradientColorKey(new Color(0.5f, 0, 0.5f, 1), 0.6f), new GradientColorKey(Color.white, 1f));

            Assert.Equal(Status.Success, perform.status);
            var shot = enemy.GetComponentInChildren<ProjectileBase>();
            // The clone is found under the enemy, and with the enemy at the origin the muzzle sits
            // at (0,1,0) in world space.
            Assert.Equal(new Vector3(0, 1, 0), shot.transform.position);
            // The shot's hitbox holds the attack's very HitInformation instance, not a copy.
            Assert.Same(perform.attack.value.hitInfo, shot.hitBox.OnEnter);
            int ended = 0;
            shot.OnEnd.AddListener(() => ended++);
            // OnEnd fires once within 1.4 s, and the shot is destroyed by the 2 s mark.
            Engine.Run(1.4f);
            Assert.Equal(1, ended);
            Engine.Run(0.6f);
            Assert.True(shot == null);
        }

        [Fact]
        public void LightningStrikesUpToTheFirstBlockerAndReturnsToThePool()
        {
            var enemy = EnemyRig.Enemy(Vector3.zero);
            // The wall's default 1-unit box is centred at z = 6.5, so its near face is at z = 6.
            EnemyRig.Body("Wall", new Vector3(0, 1, 6.5f));
            var prefab = EnemyRig.Prefab("Lightning");
            prefab.AddComponent<AudioSource>();
            var bolt = new GameObject("Bolt").AddComponent<LightningBoltPrefabScript>();
            bolt.transform.SetParent(prefab.transform, false);
            bolt.Source = new GameObject("Src");
            bolt.Destination = new GameObject("Dst");
            HitboxChild(prefab);
            // Mask value 1 is layer 0, the Default layer the wall sits on.
            EngineTest.Set(prefab.AddComponent<LightningAttack>(), "blockers", (LayerMask)1);
            Shoot(enemy, prefab, new GradientColorKey(Color.grey, 0.5f), new GradientColorKey(Color.magenta, 1f));

            var strike = Object.FindObjectOfType<LightningAttack>();
            Assert.Null(strike.transform.parent);
            Assert.True(strike.HitBox.gameObject.activeSelf);
            // The bolt ends at the wall's near face, at muzzle height.
            Assert.Equal(new Vector3(0, 1, 6), bolt.Destination.transform.position);
            Assert.Equal(3f, strike.HitBox.transform.localScale.z, 3);
            Engine.Run(0.6f);
            // After 0.6 s the strike object is deactivated rather than destroyed.
            Assert.False(strike.gameObject.activeSelf);
        }
    }
}
