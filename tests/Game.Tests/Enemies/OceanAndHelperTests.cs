using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Ocean spawns (J36) and the small helpers (J37).</summary>
    public class OceanAndHelperTests : EngineTest
    {
        [Fact]
        public void DebugKeysSailACrateAndARaiderBoatToTheIslandWhereRaidersLand()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var crate = new GameObject("Crate");
            crate.transform.SetParent(holder.transform, false);
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<OceanSpawnableController>();
            var raider = new GameObject("Raider");
            raider.transform.SetParent(holder.transform, false);
            var boat = new GameObject("Boat");
            boat.transform.SetParent(holder.transform, false);
            boat.AddComponent<BoxCollider>();
            boat.AddComponent<OceanSpawnableEnemy>().enemyPrefab = raider;
            var points = new GameObject("Points").AddComponent<SpawnPointCreator>();
            points.transform.SetParent(boat.transform, false);
            points.terrainMask = 1;
            for (int i = 0; i < 2; i++)
            {
                var p = new GameObject("P" + i).transform;
                p.SetParent(points.transform, false);
                p.localPosition = new Vector3(i * 2 - 1, 3, 4);
            }

            new GameObject("Water Plane");
            var island = new GameObject("Island");
            island.tag = "Terrain";
            island.layer = 2;
            var shore = island.AddComponent<BoxCollider>();
            shore.isTrigger = true;
            shore.size = new Vector3(20, 2, 20);
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(20, 1, 20);
            ground.transform.position = new Vector3(0, -1, 0);
            var manager = new GameObject("OceanSpawnManager").AddComponent<OceanSpawnManager>();
            manager.cratePrefab = crate;
            manager.enemyPrefab = boat;
            Engine.Step(1f / 30f);

            Input.SetKey(KeyCode.G, true);
            Input.SetKey(KeyCode.H, true);
            Engine.Step(1f / 30f);
            var crates = System.Array.FindAll(Object.FindObjectsOfType<OceanSpawnableController>(), c => c.gameObject.activeInHierarchy);
            var boats = System.Array.FindAll(Object.FindObjectsOfType<OceanSpawnableEnemy>(), c => c.gameObject.activeInHierarchy);
            Assert.Single(crates);
            Assert.Single(boats);
            Assert.Equal(50f, new Vector2(crates[0].transform.position.x, crates[0].transform.position.z).magnitude, 1);

            Engine.Run(10f, 1f / 30f);
            var stopped = new[] { crates[0].transform.position, boats[0].transform.position };
            Engine.Run(1f, 1f / 30f);
            Assert.Equal(stopped, new[] { crates[0].transform.position, boats[0].transform.position });
            Assert.All(stopped, p => Assert.InRange(new Vector2(p.x, p.z).magnitude, 9f, 15f));
            var landed = System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Raider(Clone)");
            Assert.Equal(2, landed.Length);
            Assert.All(landed, t => Assert.Equal(-0.5f, t.position.y, 3));
        }

        [Fact]
        public void HelpersRebindClothingBonesCycleCookiesAndJudgeFocus()
        {
            var rig = new GameObject("Rig").AddComponent<SkinnedMeshRenderer>();
            var arm = new GameObject("Arm").transform;
            rig.bones = new[] { new GameObject("Hip").transform, arm };
            var frames = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            SkinnedMeshRenderer shirt = null;
            Light light = null;
            Engine.Build(() =>
            {
                shirt = new GameObject("Shirt").AddComponent<SkinnedMeshRenderer>();
                shirt.bones = new[] { new GameObject("Arm").transform, new GameObject("Tail").transform };
                shirt.gameObject.AddComponent<Equipmentizer>().target = rig.gameObject;
                light = new GameObject("Projector").AddComponent<Light>();
                var proj = light.gameObject.AddComponent<AnimatedProjector>();
                proj.fps = 10;
                proj.frames = frames;
            });
            Engine.Run(0.15f, 0.05f);
            Assert.Equal(new[] { arm, null }, shirt.bones);
            Assert.Same(frames[1], light.cookie);

            var focus = new FocusAggregate();
            EnemyRig.Set(focus, "_interactDistance", 4);
            var chest = new GameObject("Chest").transform;
            arm.position = new Vector3(0, 0, 1);
            Assert.True(focus.WithinFocus(arm, chest));
            Assert.Equal(1.75f, focus.totalAggregate, 3);
            arm.position = new Vector3(0, 0, -1);
            Assert.False(focus.WithinFocus(arm, chest));
        }
    }
}
