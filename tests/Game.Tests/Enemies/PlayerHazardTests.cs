using System;
using System.Reflection;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Hazards that act on the live player: KillY and BouncePad (J28).</summary>
    public class PlayerHazardTests : EngineTest
    {
        private static Player LivePlayer(Vector3 position)
        {
            typeof(PlayerInfo).GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            PlayerInfo.invulnerable = false;
            SaveManager.saveLock = false;
            foreach (FieldInfo f in typeof(EventHandler).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(null, null);
                }
            }
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.AddActionMap("Player_StandardControls").AddAction("Move", InputActionType.Value);
            Player player = null;
            Engine.Build(() =>
            {
                var ground = new GameObject("Ground");
                ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
                ground.transform.position = new Vector3(0f, -0.5f, 0f);
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var pack = ScriptableObject.CreateInstance<BackpackProfile>();
                pack.prefab = new GameObject("Pack");
                pack.hotbarSlots = 6;
                new GameObject("DB").AddComponent<DataBase_Manager>().backPackLevels = new[] { pack };
                var stats = new GameObject("Stats").AddComponent<StatsManager>();
                EnemyRig.Set(stats, "m_StatsDB", ScriptableObject.CreateInstance<StatsDatabase>());
                EnemyRig.Set(stats, "achievementDatabase", ScriptableObject.CreateInstance<AchievementDatabase>());
                var hud = new GameObject("HUD").AddComponent<InventoryUI>();
                hud.inventoryPanel = new GameObject("Panel");
                hud.resourcePopUp = new GameObject("PopUp");

                var go = new GameObject("Player");
                go.layer = LayerMask.NameToLayer("Player");
                go.tag = "Player";
                go.transform.position = position;
                go.AddComponent<KinematicCharacterMotor>();
                var input = go.AddComponent<PlayerInput>();
                input.actions = asset;
                input.defaultActionMap = "Player_StandardControls";
                var health = go.AddComponent<Health>();
                health.maxHP = 100;
                health.HP = 100;
                go.AddComponent<UnderTerrainChecker>();
                var effects = go.AddComponent<StatusEffectProcessor>();
                var model = new GameObject("Model");
                model.transform.SetParent(go.transform);
                model.AddComponent<Animator>();
                model.AddComponent<PlayerClothing>();
                var audio = new GameObject("Audio");
                audio.transform.SetParent(go.transform);
                player = go.AddComponent<Player>();
                player.audioController = audio.AddComponent<Player_AudioController>();
                player.audioController.raycastPos = audio.transform;
                player.backPackHolder = audio.transform;
                foreach (FieldInfo f in typeof(Player).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    object state = f.GetValue(player);
                    if (state is LenState_Ground g)
                    {
                        g.normalizedSpeed = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                        g.speedInWater = AnimationCurve.Linear(0f, 1f, 1f, 0.5f);
                    }
                    else if (state is LenState_Landing l)
                    {
                        l.landStrCurve = l.landTimeCurve = l.fallDamageCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                        l.landMoveCurve = AnimationCurve.Constant(0f, 1f, 1f);
                    }
                }
                player.statusEffectProcessor = effects;
                player.lenMesh = model;
                player.waterParticles = model.AddComponent<ParticleSystem>();
                player.inputActionMaps = new[] { "Player_StandardControls" };
                player.decaryRate = AnimationCurve.Constant(0f, 1f, 1f);
            });
            return player;
        }

        private static T Zone<T>(Vector3 pos, Vector3 size) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = pos;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go.AddComponent<T>();
        }

        [Fact]
        public void BouncePadLaunchesOnlyAnAirbornePlayer()
        {
            var player = LivePlayer(new Vector3(0, 0.05f, 0));
            var pad = Zone<BouncePad>(new Vector3(0, 1, 0), new Vector3(3, 2, 3));
            pad.stayForce = 0;
            pad.bounceForce = 15;
            Engine.Run(0.5f, 0.02f);
            Assert.Equal(States.Grounded, player.currentState.state);
            Assert.True(player.transform.position.y < 0.2f);

            player.motor.SetPositionAndRotation(new Vector3(0, 8, 0), Quaternion.identity);
            float low = 8, rise = 0;
            for (int i = 0; i < 200; i++)
            {
                Engine.Step(0.02f);
                low = Mathf.Min(low, player.transform.position.y);
                rise = Mathf.Max(rise, player.transform.position.y - low);
            }
            Assert.True(low < 2f && rise > 3f, "low " + low + " rise " + rise);
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }

        [Fact]
        public void KillYReturnsTheFallenPlayerToTheRespawnPointWithFallDamage()
        {
            var player = LivePlayer(Vector3.zero);
            var kill = Zone<KillY>(new Vector3(50, -20, 0), new Vector3(20, 4, 20));
            kill.fallDamage = 25;
            kill.respawnPos = new GameObject("Respawn").transform;
            kill.respawnPos.position = new Vector3(5, 0, 5);
            Engine.Run(0.3f, 0.02f);

            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(0.1f, 0.02f);
            Assert.True(SaveManager.saveLock);
            Engine.Run(2.2f, 0.02f);
            Assert.False(SaveManager.saveLock);
            Assert.True(Vector3.Distance(player.transform.position, new Vector3(5, 0, 5)) < 0.5f);
            Assert.Equal(75, player.health.HP);
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }
            [Fact]
        public void KillYStopsARunningStuckRepositionAndGivesInputBack()
        {
            var player = LivePlayer(Vector3.zero);
            player.motor.MaxStableSlopeAngle = -1f;
            PlayerInfo.lastStableGroundPosition = new Vector3(-5, 0, -5);
            var kill = Zone<KillY>(new Vector3(50, -20, 0), new Vector3(20, 4, 20));
            kill.useFadeSequence = true;
            kill.fadeTime = 0.3f;
            kill.respawnPos = new GameObject("Respawn").transform;
            kill.respawnPos.position = new Vector3(5, 0, 5);
            Engine.Run(3.5f, 0.02f);
            Assert.True(PlayerInfo.playerResetting);
            Assert.False(player.playerInput.currentActionMap.enabled);

            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(2.5f, 0.02f);
            Assert.True(Vector3.Distance(player.transform.position, new Vector3(5, 0, 5)) < 0.5f);
            Assert.True(player.playerInput.currentActionMap.enabled);
        }

        [Fact]
        public void DyingFromTheFallDuringTheFadeUnlocksSaving()
        {
            var player = LivePlayer(Vector3.zero);
            new GameObject("GameManager").AddComponent<GameManager>();
            player.health.HP = 20;
            var kill = Zone<KillY>(new Vector3(50, -20, 0), new Vector3(20, 4, 20));
            kill.useFadeSequence = true;
            kill.fadeTime = 0.3f;
            Engine.Run(0.3f, 0.02f);

            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(1f, 0.02f);
            Assert.Equal(States.Dead, PlayerInfo.playerState);
            Assert.False(SaveManager.saveLock);
        }
    }
}
