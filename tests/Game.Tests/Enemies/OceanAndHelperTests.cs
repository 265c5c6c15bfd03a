using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Ocean spawns (J36) and the clothing rebinder of the small helpers (J37).</summary>
    public class OceanAndHelperTests : EngineTest
    {
        [Fact]
        public void DebugKeysSailACrateAndARaiderBoatToTheIslandWhereRaidersLand()
        {
            var crate = EnemyRig.Prefab("Crate");
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<OceanSpawnableController>();
            var boat = EnemyRig.Prefab("Boat");
            boat.AddComponent<BoxCollider>();
            boat.AddComponent<OceanSpawnableEnemy>().enemyPrefab = EnemyRig.Prefab("Raider");
            var points = new GameObject("Points").AddComponent<SpawnPointCreator>();
            points.transform.SetParent(boat.transform, false);
            // Mask 1 is the Default layer, where the ground lies.
            points.terrainMask = 1;
            for (int i = 0; i < 2; i++)
            {
                var p = new GameObject("P" + i).transform;
                p.SetParent(points.transform, false);
                // Two spawn points at x = ±1, 3 up and 4 ahead of the boat give two raiders.
                p.localPosition = new Vector3(i * 2 - 1, 3, 4);
            }
            new GameObject("Water Plane");
            var shore = EnemyRig.Body("Island", Vector3.zero, "Terrain").GetComponent<BoxCollider>();
            shore.isTrigger = true;
            shore.size = new Vector3(20, 2, 20);
            // Layer 2 is Ignore Raycast and outside mask 1, so rays against the mask pass the
            // island trigger and reach the ground.
            shore.gameObject.layer = 2;
            EnemyRig.Body("Ground", new Vector3(0, -1, 0)).GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            var manager = new GameObject("OceanSpawnManager").AddComponent<OceanSpawnManager>();
            manager.cratePrefab = crate;
            manager.enemyPrefab = boat;
            Engine.Step(1f / 30f);

            // The G and H keys spawn a crate and a raider boat.
            Input.SetKey(KeyCode.G, true);
            Input.SetKey(KeyCode.H, true);
            Engine.Step(1f / 30f);
            Transform[] sailing = { Object.FindObjectOfType<OceanSpawnableController>().transform, Object.FindObjectOfType<OceanSpawnableEnemy>().transform };
            // They spawn 50 units from the island centre in the horizontal plane.
            Assert.Equal(50f, new Vector2(sailing[0].position.x, sailing[0].position.z).magnitude, 1);
            Engine.Run(10f, 1f / 30f);
            var stopped = new[] { sailing[0].position, sailing[1].position };
            Engine.Run(1f, 1f / 30f);
            Assert.Equal(stopped, new[] { sailing[0].position, sailing[1].position });
            // Both stop 9–15 units from the centre, close to the island's 10-unit half-size.
            Assert.All(stopped, p => Assert.InRange(new Vector2(p.x, p.z).magnitude, 9f, 15f));
            Assert.Equal(2, EnemyRig.Count("Raider(Clone)"));
            // The ground is centred at y = -1 and is 1 unit tall, so its top, where the raiders
            // land, is at -0.5.
            Assert.All(Object.FindObjectsOfType<Transform>(), t => Assert.True(t.name != "Raider(Clone)" || t.position.y == -0.5f));
        }

        [Fact]
        public void EquipmentizerRebindsClothingBonesToTheRigByName()
        {
            var rig = new GameObject("Rig").AddComponent<SkinnedMeshRenderer>();
            var arm = new GameObject("Arm").transform;
            rig.bones = new[] { new GameObject("Hip").transform, arm };
            SkinnedMeshRenderer shirt = null;
            Engine.Build(() =>
            {
                shirt = new GameObject("Shirt").AddComponent<SkinnedMeshRenderer>();
                shirt.bones = new[] { new GameObject("Arm").transform, new GameObject("Tail").transform };
                shirt.gameObject.AddComponent<Equipmentizer>().target = rig.gameObject;
            });
            Engine.Step(0.05f);
            // Bones are matched by name. Arm maps to the rig's arm, and Tail, with no match,
            // becomes null.
            Assert.Equal(new[] { arm, null }, shirt.bones);
        }
    }
}
