/*
 * Drives the enemy behaviour-tree tasks by hand, the way a tree would. Each task gets Execute and
 * then one Update per 1/30 s frame, through EnemyRig.Run or a written-out loop. The tests cover
 * roaming, patrolling, chasing, attacking, falling and knockback. Each enemy comes from
 * EnemyRig.Enemy with 100 HP, a Slash weakness and a vision target. Tasks hand data on only
 * through their value fields, such as destination and chosenAttack, which each test copies from
 * one task into the next. Tests that move the agent first lay a 200 by 200 ground box under the
 * origin.
 */
using System.Collections.Generic;
using GarneZo.Tasks.Actions;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Enemy AI (J21): the behaviour-tree tasks driven as the tree would, on the flat NavMesh.</summary>
    public class EnemyAiTests : EngineTest
    {
        [Fact]
        public void RoamPicksAPointInTheAreaAndWalksThere()
        {
            // The ground box is the floor the agent walks on in the second half of this test.
            PlayerJobs.PlayerRig.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), false);
            var enemy = EnemyRig.Enemy(new Vector3(10, 0, 0));
            enemy.roam.radius = 5;
            var pick = new GetRoamDestination();
            // The picker gets the enemy's own roam settings, so the radius of 5 set above bounds
            // the point it picks.
            pick.roamSettings.value = enemy.roam;
            EnemyRig.Run(pick, enemy);
            Vector3 dest = pick.destination.value;
            // With the enemy at (10,0,0) and a radius of 5, the pick must lie between 0.01 and 5
            // units from the start. The lower bound rules out handing back the start point itself,
            // and y stays 0 on flat ground.
            Assert.InRange(Vector3.Distance(dest, new Vector3(10, 0, 0)), 0.01f, 5f);
            Assert.Equal(0f, dest.y);

            var move = new MoveToPosition();
            move.targetPosition.value = dest;
            // Up to 10 seconds at runSpeed 4 covers the at most 5 units. The 0.11 tolerance below
            // allows the agent to stop just short of the point.
            EnemyRig.Run(move, enemy, 10);
            Assert.Equal(Status.Success, move.status);
            Assert.True(Vector3.Distance(enemy.transform.position, dest) <= 0.11f);
            // Engine.Log collects log lines. A line starting with "Exception" means a task threw
            // during the run, even if every assert above passed.
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }

        [Fact]
        public void PatrolRunsPingPongBackAndStopsOneShotAtTheEnd()
        {
            var enemy = EnemyRig.Enemy(Vector3.zero);
            // The three waypoints get their own GameObjects at x = 0, 4 and 8.
            var patrol = new PatrolSettings { patrolType = PatrolType.PingPong, points = new Waypoint[3] };
            for (int i = 0; i < 3; i++)
            {
                var p = new GameObject("P" + i).transform;
                p.position = new Vector3(i * 4, 0, 0);
                patrol.points[i] = new Waypoint { point = p };
            }
            // GetWaypointInfo reads the current waypoint into destination, and SetupNextWaypoint
            // advances it. Both hold the same PatrolSettings, so each advance changes what the
            // next leg reads.
            var info = new GetWaypointInfo();
            info.patrolSettings.value = patrol;
            var next = new SetupNextWaypoint();
            next.patrolSettings.value = patrol;
            var visited = new List<float>();
            for (int leg = 0; leg < 6; leg++)
            {
                EnemyRig.Run(info, enemy);
                visited.Add(info.destination.value.x);
                EnemyRig.Run(next, enemy);
            }
            // Ping-pong visits 0, 4 and 8, then turns back, so legs five and six land on 4 and
            // then 0.
            Assert.Equal(new float[] { 0, 4, 8 }, visited.GetRange(0, 3));
            Assert.Equal(new float[] { 4, 0 }, visited.GetRange(4, 2));

            // A pathStep of 2 puts a one-shot patrol on its last waypoint. Advancing must leave it
            // there, neither wrapping to 0 nor turning back.
            patrol.patrolType = PatrolType.OneShot;
            patrol.pathStep = 2;
            EnemyRig.Run(next, enemy);
            Assert.Equal(2, patrol.pathStep);
        }

        [Fact]
        public void ChaseSeekFollowsAMovingTargetWhenFramesAreLongerThanTheDelay()
        {
            PlayerJobs.PlayerRig.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), false);
            var target = new GameObject("Player");
            target.transform.position = new Vector3(0, 0, 6);
            var enemy = EnemyRig.Enemy(Vector3.zero, target.transform);
            var seek = new SetNewPathGameObject();
            seek.target.value = target;
            // A delay of 0.01 is shorter than a 1/30 s frame, so every Update is already past the
            // delay.
            seek.delay.value = 0.01f;
            seek.keepDistance.value = 1f;
            // The agent passed here is the NavMeshAgent. The loop is written out so that the
            // target can move between frames.
            seek.Execute(enemy.GetComponent<NavMeshAgent>(), null);
            for (int i = 0; i < 90 && seek.isRunning; i++)
            {
                Engine.Step(1f / 30f);
                if (i < 20)
                {
                    // For the first 20 frames the target slides 0.1 along x and ends at (2,0,6).
                    // The rest of the up to 90 frames (3 s) let the enemy close in.
                    target.transform.position += new Vector3(0.1f, 0, 0);
                }
                seek.Update();
            }
            Assert.Equal(Status.Success, seek.status);
            // This is the keepDistance of 1 plus 0.1 of slack.
            Assert.True(Vector3.Distance(enemy.transform.position, target.transform.position) <= 1.1f);
        }

        [Fact]
        public void ChaseSeekFailsOnTheFirstFrameAfterItsTargetIsDestroyed()
        {
            var target = new GameObject("Player");
            target.transform.position = new Vector3(0, 0, 6);
            var enemy = EnemyRig.Enemy(Vector3.zero, target.transform);
            var seek = new SetNewPathGameObject();
            seek.target.value = target;
            seek.delay.value = 1f;
            // With a 1 s delay, 0.2 s of frames cannot finish the task, so it is still running
            // when its target goes.
            EnemyRig.Run(seek, enemy, 0.2f);
            Assert.True(seek.isRunning);

            // Unity destroys objects at the end of the frame, so one step is needed before Update
            // sees the target as gone. That first Update must already fail.
            Object.Destroy(target);
            Engine.Step(1f / 30f);
            seek.Update();
            Assert.Equal(Status.Failure, seek.status);
        }

        [Fact]
        public void HuntSeesTheTargetAndRunsToIt()
        {
            PlayerJobs.PlayerRig.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), false);
            // EnemyManager is built first so that its instance exists by the time the enemy enters
            // the hunt.
            Engine.Build(() => new GameObject("EnemyManager").AddComponent<EnemyManager>());
            var target = new GameObject("Player");
            target.transform.position = new Vector3(0, 0, 10);
            var enemy = EnemyRig.Enemy(Vector3.zero, target.transform);
            // One frame lets vision run while the target sits 10 units along +z from the enemy.
            Engine.Step(1f / 30f);
            Assert.True(enemy.targetVisible);
            enemy.EnterHunt();
            Assert.Contains(enemy, EnemyManager.instance.enemiesHunting);

            var chase = new MoveToGameObject();
            chase.target.value = target;
            chase.keepDistance.value = 2f;
            // This is keepDistance 2 with 0.1 of slack. Five seconds at runSpeed 4 covers the
            // roughly 8 units to close.
            EnemyRig.Run(chase, enemy, 5);
            Assert.Equal(Status.Success, chase.status);
            Assert.True(Vector3.Distance(enemy.transform.position, target.transform.position) <= 2.1f);

            // The target jumps to z = -10, behind the enemy, and visibility is asserted without
            // another step.
            target.transform.position = new Vector3(0, 0, -10);
            Assert.False(enemy.targetVisible);
        }

        [Fact]
        public void AttackInRangeArmsItsHitboxInTheActivePhaseThenCoolsDownAndTauntWaits()
        {
            var target = new GameObject("Player");
            target.transform.position = new Vector3(0, 0, 2);
            var enemy = EnemyRig.Enemy(Vector3.zero, target.transform);
            enemy.tauntCoolDown = 1;
            var hitGo = new GameObject("Hitbox");
            hitGo.SetActive(false);
            var hitbox = hitGo.AddComponent<Hitbox>();
            var anim = ScriptableObject.CreateInstance<AttackAnimation>();
            anim.attackClip = new AnimationClip { length = 1f };
            // In Fixed mode a gradient returns the first key at or after the time asked. Over the
            // 1 s clip that gives grey to 0.3 s, red to 0.6 s and white after.
            anim.phases = new Gradient { mode = GradientMode.Fixed };
            anim.phases.colorKeys = new[] { new GradientColorKey(Color.grey, 0.3f), new GradientColorKey(Color.red, 0.6f), new GradientColorKey(Color.white, 1f) };
            // Near covers distances 1 to 3 and far covers 5 to 8, so a distance of 2 fits only
            // near. Far is added first, so taking the first entry would fail.
            var near = new EnemyAttack { range = new Vector2(1, 3), atkAnim = anim, coolDown = 5, hitBox1 = hitbox, hitInfo = new HitInformation { DMG = 7 } };
            enemy.attacks.Add(new EnemyAttack { range = new Vector2(5, 8), atkAnim = anim });
            enemy.attacks.Add(near);
            Engine.Step(1f / 30f);

            var select = new SelectAttack();
            select.distanceToTarget.value = 2;
            EnemyRig.Run(select, enemy);
            Assert.Same(near, select.chosenAttack.value);

            var perform = new PerformAttack();
            perform.attack.value = near;
            perform.Execute(enemy, null);
            bool armed = false;
            for (int i = 0; i < 60 && perform.isRunning; i++)
            {
                Engine.Step(1f / 30f);
                perform.Update();
                // armed latches true if any frame shows the hitbox object active and carrying DMG
                // 7.
                armed |= hitGo.activeSelf && hitbox.OnEnter.DMG == 7;
            }
            Assert.True(armed);
            Assert.Equal(Status.Success, perform.status);
            // A coolDown of 5 keeps near unavailable, and far's range excludes 2, so the second
            // selection fails.
            Assert.False(near.OffCooldown);
            EnemyRig.Run(select, enemy);
            Assert.Equal(Status.Failure, select.status);

            Assert.True(enemy.TauntReady);
            enemy.PlayTauntFX();
            enemy.SetNextTaunt();
            Assert.False(enemy.TauntReady);
            // Running 1.1 s passes the tauntCoolDown of 1 s.
            Engine.Run(1.1f);
            Assert.True(enemy.TauntReady);
        }

        [Fact]
        public void AnEnemyWithNoTargetYetStillDiesWhenItFallsIntoTheAbyss()
        {
            var enemy = EnemyRig.Enemy(Vector3.zero);
            enemy.vision.target = null;
            Engine.Step(1f / 30f);
            // Moving the enemy to y = -150 must bring HP to 0 within 0.1 s of frames, even with no
            // vision target.
            enemy.transform.position = new Vector3(0, -150, 0);
            Engine.Run(0.1f);
            Assert.Equal(0, enemy.health.HP);
        }

        /// <summary>
        /// Builds a 10-damage hit from an attacker object at the given point. The slash ratio of 1
        /// matches the Slash weakness that EnemyRig gives every enemy.
        /// </summary>
        private static HitInformation HitFrom(Vector3 from, Enemy_Navmesh victim, float force, bool crit = false)
        {
            var attacker = new GameObject("Attacker");
            attacker.transform.position = from;
            return new HitInformation { DMG = 10, hitForce = force, isCrit = crit, self = attacker, victim = victim.gameObject, ratios = new DamageRatios { slash = 1 } };
        }

        [Fact]
        public void KnockbackPushesTheEnemyAwayAndRepeatedCritsMakeItBeserk()
        {
            var enemy = EnemyRig.Enemy(Vector3.zero);
            Engine.Step(1f / 30f);
            // A hit from x = -1 with force 10 takes HP from 100 to 90.
            enemy.health.TakeDamage(HitFrom(new Vector3(-1, 0, 0), enemy, 10));
            Assert.Equal(90, enemy.health.HP);
            Assert.True(enemy.recoil);
            enemy.StartKnockback();
            Assert.Equal(2f, enemy.knockBackTime, 3);
            // Thirty frames of 1/30 s give one second of MoveWithForce, carrying the enemy away
            // from the attacker to about x = 5.
            for (int i = 0; i < 30; i++)
            {
                Engine.Step(1f / 30f);
                enemy.MoveWithForce();
            }
            Assert.Equal(5f, enemy.transform.position.x, 1);

            // A hit with no force does not set recoil.
            enemy.health.TakeDamage(HitFrom(Vector3.zero, enemy, 0));
            Assert.False(enemy.recoil);
            // Two crits in a row make the enemy Beserk, and a further crit still leaves recoil
            // off.
            enemy.health.TakeDamage(HitFrom(Vector3.zero, enemy, 0, true));
            enemy.health.TakeDamage(HitFrom(Vector3.zero, enemy, 0, true));
            Assert.Equal(Anger.Beserk, enemy.anger);
            enemy.health.TakeDamage(HitFrom(Vector3.zero, enemy, 0, true));
            Assert.False(enemy.recoil);
        }
    }
}
