using System.Reflection;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Scene pieces the enemy-area tests share.</summary>
    internal static class EnemyRig
    {
        private static GameObject assets;

        /// <summary>An enemy as its prefab holds it, seeing the target (a stand-in player spot by default).</summary>
        public static Enemy_Navmesh Enemy(Vector3 pos, Transform target = null)
        {
            Enemy_Navmesh enemy = null;
            target = target ? target : new GameObject("Target").transform;
            Engine.Build(() =>
            {
                var go = new GameObject("Enemy");
                go.transform.position = pos;
                go.AddComponent<NavMeshAgent>();
                go.AddComponent<BehaviourTreeOwner>();
                var health = go.AddComponent<Health>();
                health.maxHP = 100;
                health.HP = 100;
                EngineTest.Set(health, "weaknesses", new[] { DamageType.Slash });
                go.AddComponent<VisionSettings>().target = target;
                go.AddComponent<RespawnHandler>();
                var mesh = new GameObject("Mesh");
                mesh.transform.SetParent(go.transform, false);
                mesh.AddComponent<Animator>();
                enemy = go.AddComponent<Enemy_Navmesh>();
                enemy.sizeRange.mesh = mesh.transform;
                enemy.runSpeed = 4;
            });
            return enemy;
        }


        /// <summary>Runs a task as its behaviour tree would: Execute, then one Update a frame.</summary>
        public static void Run(ActionTask task, Component agent, float seconds = 0)
        {
            task.Execute(agent, null);
            for (float t = 0; t < seconds && task.isRunning; t += 1f / 30f)
            {
                Engine.Step(1f / 30f);
                task.Update();
            }
        }

        /// <summary>The host's player, inactive, registered as the Player singleton as its Awake would, with none of its parts running.</summary>
        public static Player FakePlayer(Vector3 pos)
        {
            Player player = null;
            Engine.Build(() =>
            {
                player = Scenes.BuildPlayer(pos);
                player.gameObject.SetActive(false);
            });
            typeof(Singleton<Player>).GetProperty("Instance").SetValue(null, player);
            return player;
        }

        /// <summary>A new object standing for a prefab asset: under an inactive root, so only its clones run.</summary>
        public static GameObject Prefab(string name)
        {
            if (!assets)
            {
                assets = new GameObject("Assets");
                assets.SetActive(false);
            }
            var go = new GameObject(name);
            go.transform.SetParent(assets.transform, false);
            return go;
        }

        public static GameObject Body(string name, Vector3 pos, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.position = pos;
            go.AddComponent<BoxCollider>();
            return go;
        }

        public static T Zone<T>(Vector3 pos, Vector3 size) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = pos;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go.AddComponent<T>();
        }

        public static int Count(string name) => System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == name).Length;
    }
}
