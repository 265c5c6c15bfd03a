/*
 * Exercises small gameplay glue components, each built directly in code. A Spawner is fed a signal
 * and chained to a second spawner, and trigger pads count crates into a CollisionCounter. Further
 * cases cover objects that destroy themselves or switch off their parent after a time, and a
 * visibility tracker, disabler and jiggle trigger driven by renderer visibility. The last case
 * covers followers that keep an offset or travel with their owner. Time advances through
 * Engine.Step or Engine.Run, and private fields are set or read with With and reflection.
 */
using System.Collections.Generic;
using GarneZo.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Spawner, trigger glue, lifetimes, visibility and followers (J23-J28).</summary>
    public class GlueTests : MinigameTest
    {
        [Fact]
        public void ASignalLaunchesEachRockInTurnAndReachesTheChainedSpawner()
        {
            // The template rock sits at y -50 with gravity off. Because it is a live Rigidbody
            // itself, it is removed from the list below before clones are counted.
            GameObject rockPrefab = new GameObject("Rock");
            rockPrefab.transform.position = new Vector3(0, -50, 0);
            Rigidbody body = rockPrefab.AddComponent<Rigidbody>();
            body.useGravity = false;
            Transform near = new GameObject("Near").transform, far = new GameObject("Far").transform;
            far.position = new Vector3(10, 0, 0);
            Spawner spawner = null;
            Engine.Build(() =>
            {
                spawner = new GameObject("Rock chute").AddComponent<Spawner>();
                spawner.spawnedRigidBody = body;
                spawner.spawnVel = 4;
                // There are two spawn points: near fires at once and far after a 1 s delay.
                // spawnVel 4 along the point's forward gives (0, 0, 4) for the unrotated near
                // point.
                spawner.spawns = new[] { With(new SpawnInfo(), "_spawnPos", near), With(With(new SpawnInfo(), "_spawnPos", far), "_delay", 1f) };
                Spawner bell = new GameObject("Bell tower").AddComponent<Spawner>();
                bell.spawnedObject = new GameObject("Bell");
                bell.spawns = new[] { With(new SpawnInfo(), "_spawnPos", far) };
                // Listing the bell spawner as a trailer output chains it to this spawner's signal.
                spawner.trailerOutputs = new Mechanism[] { bell };
            });
            spawner.ReadSignal(true);
            // One 0.02 s step is enough for the bell clone (Instantiate appends "(Clone)") and the
            // first rock.
            Engine.Step(0.02f);
            Assert.NotNull(GameObject.Find("Bell(Clone)"));
            List<Rigidbody> rocks = new List<Rigidbody>(Object.FindObjectsOfType<Rigidbody>());
            rocks.Remove(body);
            Rigidbody first = Assert.Single(rocks);
            Assert.Equal(Vector3.forward * 4, first.velocity);
            Engine.Run(1.1f);
            // The template plus two launched rocks makes 3 Rigidbodies once the 1 s delay has
            // passed.
            Assert.Equal(3, Object.FindObjectsOfType<Rigidbody>().Length);
        }

        [Fact]
        public void PressurePadsCountCratesIgnoringWhatSatOnThemAtLoad()
        {
            CollisionCounter gate = new GameObject("Gate").AddComponent<CollisionCounter>();
            // The gate needs 2 occupied pads. opens and closes count its events, and steps counts
            // doorway entries.
            gate.minRequired = 2;
            int opens = 0, closes = 0, steps = 0;
            gate.OnActivate.AddListener(() => opens++);
            gate.OnDeactivate.AddListener(() => closes++);
            // Each pad reacts only to objects tagged Crate, has useLock set, and adds 1 to the
            // gate on enter and takes 1 away on exit.
            TriggerActivator Pad(Vector3 at)
            {
                GameObject go = new GameObject("Pad");
                go.transform.position = at;
                go.AddComponent<BoxCollider>().isTrigger = true;
                TriggerActivator pad = go.AddComponent<TriggerActivator>();
                pad.tags = new List<string> { "Crate" };
                pad.useLock = true;
                pad.Enter.AddListener(() => gate.UpdateCollisions(1));
                pad.Exit.AddListener(() => gate.UpdateCollisions(-1));
                return pad;
            }
            GameObject Crate(Vector3 at)
            {
                GameObject go = new GameObject("Crate") { tag = "Crate" };
                go.transform.position = at;
                go.AddComponent<BoxCollider>();
                return go;
            }
            Pad(Vector3.zero);
            Pad(new Vector3(5, 0, 0));
            TriggerEventZone doorway = new GameObject("Doorway").AddComponent<TriggerEventZone>();
            doorway.transform.position = new Vector3(-5, 0, 0);
            doorway.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            doorway.triggerEnter.AddListener(() => steps++);
            // This crate overlaps the first pad before any time runs. After 1 s the gate still
            // counts 0 zones, so the crate is not counted.
            Crate(Vector3.zero);
            Engine.Run(1f);
            Assert.Equal(0, gate.activeZones);

            GameObject second = Crate(new Vector3(5, 0, 0));
            Engine.Run(0.1f);
            Assert.Equal(1, gate.activeZones);
            // A new crate on the first pad makes 2 counted zones and opens the gate once.
            Crate(new Vector3(0, 0.2f, 0));
            Engine.Run(0.1f);
            Assert.Equal(1, opens);
            // Moving the second crate to the doorway leaves its pad, which closes the gate once,
            // and enters the doorway trigger once.
            second.transform.position = new Vector3(-5, 0, 0);
            Engine.Run(0.1f);
            Assert.Equal(1, closes);
            Assert.Equal(1, steps);
        }

        [Fact]
        public void TimedObjectsDestroyOrSwitchOffAfterTheirTime()
        {
            GameObject spark = new GameObject("Spark");
            SelfDestruct destruct = spark.AddComponent<SelfDestruct>();
            destruct.selfdestruct_in = 1f;
            GameObject told = null;
            destruct.onDestroy.AddListener(go => told = go);
            GameObject parent = new GameObject("Popup");
            GameObject child = new GameObject("Timer");
            child.transform.SetParent(parent.transform);
            TimedDestroy timer = child.AddComponent<TimedDestroy>();
            timer.destroyTime = 2f;
            timer.turnOffParent = true;
            // After 1.1 s the 1 s self-destruct has raised its event with the object and destroyed
            // it, and Unity's destroyed-object check makes it compare equal to null. The 2 s timer
            // has not yet turned its parent off.
            Engine.Run(1.1f);
            Assert.Same(spark, told);
            Assert.True(spark == null);
            Assert.True(parent.activeSelf);
            Engine.Run(1f);
            Assert.False(parent.activeSelf);
        }

        [Fact]
        public void VisibilityDrivesTheTrackerTheDisablerAndTheJiggle()
        {
            // Two children each carry a notifier and a renderer that starts disabled. The test
            // toggles the renderers to make the children visible or hidden.
            GameObject rock = new GameObject("Rocks");
            ChildVisibilityTracker tracker = null;
            MeshRenderer a = null, b = null;
            Engine.Build(() =>
            {
                GameObject left = new GameObject("Left"), right = new GameObject("Right");
                left.transform.SetParent(rock.transform);
                right.transform.SetParent(rock.transform);
                left.AddComponent<VisibilityNotifier>();
                right.AddComponent<VisibilityNotifier>();
                a = left.AddComponent<MeshRenderer>();
                b = right.AddComponent<MeshRenderer>();
                a.enabled = b.enabled = false;
                tracker = rock.AddComponent<ChildVisibilityTracker>();
            });
            int shown = 0, hidden = 0;
            tracker.OnVisible.AddListener(() => shown++);
            tracker.OnInvisible.AddListener(() => hidden++);
            // Showing both gives one OnVisible. Hiding one leaves the group visible, and only
            // hiding the last raises OnInvisible.
            a.enabled = true;
            b.enabled = true;
            Engine.Step(0.02f);
            a.enabled = false;
            Engine.Step(0.02f);
            Assert.Equal(1, shown);
            Assert.Equal(0, hidden);
            b.enabled = false;
            Engine.Step(0.02f);
            Assert.Equal(1, hidden);

            GameObject bush = new GameObject("Bush");
            BoxCollider touch = bush.AddComponent<BoxCollider>();
            touch.isTrigger = true;
            JiggleTrigger jiggle = bush.AddComponent<JiggleTrigger>();
            jiggle.jiggle = bush.AddComponent<FIMSpace.Jiggling.FJiggling_Simple>();
            jiggle.jigStr = 3f;
            VisibilityDisabler culling = bush.AddComponent<VisibilityDisabler>();
            // The disabler switches the jiggle behaviour and the trigger collider off while the
            // leaves renderer is hidden, and back on when it shows.
            culling.behaviours = new MonoBehaviour[] { jiggle };
            culling.colliders = new Collider[] { touch };
            MeshRenderer leaves = bush.AddComponent<MeshRenderer>();
            Engine.Step(0.02f);
            leaves.enabled = false;
            Engine.Step(0.02f);
            Assert.False(jiggle.enabled || touch.enabled);
            leaves.enabled = true;
            Engine.Step(0.02f);
            Assert.True(jiggle.enabled && touch.enabled);
            // A Player-tagged capsule at the bush's origin touches its trigger, and the jiggle
            // tilt is expected to equal jigStr, 3.
            GameObject player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<CapsuleCollider>();
            Engine.Run(0.1f);
            Assert.Equal(3f, jiggle.jiggle.JiggleTiltValue);
        }

        [Fact]
        public void FollowersKeepTheirOffsetAndTheFloatingOneGoesWithItsOwner()
        {
            Transform target = new GameObject("Boat").transform;
            FollowTransform marker = new GameObject("Marker").AddComponent<FollowTransform>();
            marker.followThisTransform = target;
            // A target at (3, 0, 0) plus an offset of 2 up gives the expected (3, 2, 0).
            marker.offset = Vector3.up * 2;
            GameObject wisp = new GameObject("Wisp");
            FloatingFollow owner = null;
            Engine.Build(() =>
            {
                owner = new GameObject("Lantern").AddComponent<FloatingFollow>();
                With(owner, "followerPrefab", wisp);
                // A zero randomize range keeps the follower's end point predictable. After 8 s its
                // z is expected at the owner's 8.
                With(owner, "randomizeRange", 0f);
            });
            target.position = new Vector3(3, 0, 0);
            owner.transform.position = new Vector3(0, 0, 8);
            Engine.Run(8f, 0.1f);
            Assert.Equal(new Vector3(3, 2, 0), marker.transform.position);
            // The spawned follower is held in a private field, so reflection fetches it.
            GameObject follower = (GameObject)typeof(FloatingFollow).GetField("follower", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
            Assert.Equal(8f, follower.transform.position.z, 1);

            // Destroying the owner is expected to take the follower with it within 0.05 s.
            Object.Destroy(owner.gameObject);
            Engine.Run(0.05f);
            Assert.True(follower == null);
        }
    }
}
