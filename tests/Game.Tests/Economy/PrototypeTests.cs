/*
 * Tests for single-component behaviours, each set up from bare GameObjects: storage that takes in
 * dropped items, a direction arrow, a stair piece that hides under a built stair, and water
 * lighting driven by the morning curves. Each test places colliders and components by hand, runs
 * the engine for a short time, and then reads back transforms, renderer flags or material values.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.EconomyJobs
{
    public class PrototypeTests : EconomyTest
    {
        /// <summary>
        /// Makes a tagged object at the given position with a cube BoxCollider of edge size, used
        /// either as a trigger or as a solid body.
        /// </summary>
        private static GameObject Body(string name, string tag, Vector3 pos, float size, bool trigger)
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            go.transform.position = pos;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one * size;
            box.isTrigger = trigger;
            return go;
        }

        [Fact]
        public void StorageParksAnItemDroppedInWhileThePlayerIsNear()
        {
            // The player starts at z = 10, outside the 6-unit shelf trigger, which spans ±3 around
            // the origin.
            GameObject len = Body("Len", "Player", new Vector3(0, 0, 10), 1, false);
            GameObject shelf = Body("Shelf", "Storage", Vector3.zero, 6, true);
            Storage storage = shelf.AddComponent<Storage>();
            storage.player = len;
            storage.storePointParent = new GameObject("Points");
            storage.storePointParent.transform.SetParent(shelf.transform);
            new GameObject("P0").transform.SetParent(storage.storePointParent.transform);
            storage.storePointParent.transform.GetChild(0).position = new Vector3(0, 1, 0);
            Body("Detector", "Untagged", Vector3.zero, 4, true).AddComponent<ItemDetection>().transform.SetParent(shelf.transform);
            // The crate starts far off at z = 30. Gravity is off so it stays where it is placed
            // and does not fall out of the 4-unit detector.
            GameObject crate = Body("Crate", "PickupItem", new Vector3(0, 0, 30), 0.5f, false);
            Rigidbody body = crate.AddComponent<Rigidbody>();
            body.useGravity = false;

            Engine.Run(0.1f);
            // The player has to be inside the shelf trigger at (2, 0, 0) before the crate is
            // dropped in. The crate at (1, 0, 1) then lies inside both the detector and the shelf.
            len.transform.position = new Vector3(2, 0, 0);
            Engine.Run(0.1f);
            crate.transform.position = new Vector3(1, 0, 1);
            Engine.Run(0.1f);

            // A parked item is expected to snap to the first store point at (0, 1, 0), become
            // kinematic, and be recorded in slot 0.
            Assert.Equal(new Vector3(0, 1, 0), crate.transform.position);
            Assert.True(body.isKinematic);
            Assert.Same(crate, storage.storePointObjects[0]);
        }

        [Fact]
        public void ArrowTurnsTowardItsBlockAndStairPieceHidesUnderABuiltStairAndShowsAgainWithoutIt()
        {
            ItemDirectionDisplay display = Ui<ItemDirectionDisplay>("Display");
            display.block = new GameObject("Block");
            display.block.transform.position = new Vector3(10, 3, 0);
            display.arrowPrefab = new GameObject("Arrow");
            GameObject step = Body("Step", "Untagged", new Vector3(0, 0, 20), 1, true);
            step.AddComponent<StairDisable>();
            MeshRenderer look = step.AddComponent<MeshRenderer>();
            // The BuildStair-tagged solid box overlaps the step trigger at z = 20.
            GameObject stair = Body("Stair", "BuildStair", new Vector3(0, 0, 20), 1, false);

            Engine.Run(2f);

            // A yaw of 90 degrees faces +X, toward the block at x = 10.
            Assert.Equal(90f, display.arrowPrefab.transform.eulerAngles.y, 1);
            Assert.False(look.enabled);
            // The stair is moved away and an untagged Rail is put in its place, so an overlapping
            // collider without the tag should not keep the piece hidden.
            stair.transform.position = new Vector3(0, 0, 40);
            Body("Rail", "Untagged", new Vector3(0, 0, 20), 1, false);
            Engine.Run(1f);
            Assert.True(look.enabled);
        }
    
        [Fact]
        public void WaterFollowsTheMorningCurvesByTheHour()
        {
            // LoadIsland sets the clock for this test. The asserted values show that the morning
            // curves are read at 0.5 at that time.
            LoadIsland(6.5f, 30f);
            WaterController water = null;
            Engine.Build(() =>
            {
                water = Ui<WaterController>("Sea");
                water.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                water.probe = water.gameObject.AddComponent<ReflectionProbe>();
                water.morningProbeIntensity = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                water.morningSurfaceLight = AnimationCurve.Linear(0f, 2f, 1f, 4f);
            });

            Engine.Run(0.1f);

            // The linear curves give 0 + 0.5 × 1 = 0.5 for probe intensity and 2 + 0.5 × 2 = 3 for
            // _LightIntensity.
            Assert.Equal(0.5f, water.probe.intensity, 2);
            Assert.Equal(3f, water.GetComponent<Renderer>().material.GetFloat("_LightIntensity"), 2);
        }
    }
}
