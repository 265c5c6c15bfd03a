using System.Reflection;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Hazards that act on the live player: BouncePad and KillY (J28).</summary>
    public class PlayerHazardTests : EngineTest
    {
        private static Player LivePlayer(Vector3 position)
        {
            KeepStatics(typeof(PlayerInfo));
            typeof(PlayerInfo).GetMethod("Reset", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            SaveManager.saveLock = false;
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
                Scenes.Databases(true).backPackLevels = new[] { pack };
                var stats = new GameObject("Stats").AddComponent<StatsManager>();
                EngineTest.Set(stats, "m_StatsDB", Resources.Load<StatsDatabase>("DataBases/Stats"));
                EngineTest.Set(stats, "achievementDatabase", Resources.Load<AchievementDatabase>("DataBases/Achievements"));
                var hud = new GameObject("HUD").AddComponent<InventoryUI>();
                hud.inventoryPanel = new GameObject("Panel");
                hud.resourcePopUp = new GameObject("PopUp");
                var go = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
                go.transform.position = position;
                go.AddComponent<KinematicCharacterMotor>();
                var input = go.AddComponent<PlayerInput>();
                input.actions = asset;
                input.defaultActionMap = "Player_StandardControls";
                var health = go.AddComponent<Health>();
                health.maxHP = 100;
                health.HP = 100;
                go.AddComponent<UnderTerrainChecker>();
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
                player.statusEffectProcessor = go.AddComponent<StatusEffectProcessor>();
                player.lenMesh = model;
                player.waterParticles = model.AddComponent<ParticleSystem>();
                player.inputActionMaps = new[] { "Player_StandardControls" };
                player.decaryRate = AnimationCurve.Constant(0f, 1f, 1f);
            });
            return player;
        }

        [Fact]
        public void BouncePadLaunchesOnlyAnAirbornePlayer()
        {
            var player = LivePlayer(new Vector3(0, 0.05f, 0));
            var pad = EnemyRig.Zone<BouncePad>(new Vector3(0, 1, 0), new Vector3(3, 2, 3));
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
            Assert.True(low < 2f && rise > 3f);
            Assert.Empty(Engine.Log.FindAll(l => l.StartsWith("Exception")));
        }

        private static KillY Pit()
        {
            var kill = EnemyRig.Zone<KillY>(new Vector3(50, -20, 0), new Vector3(20, 4, 20));
            kill.useFadeSequence = true;
            kill.fadeTime = 0.3f;
            kill.respawnPos = new GameObject("Respawn").transform;
            kill.respawnPos.position = new Vector3(5, 0, 5);
            return kill;
        }

        [Fact]
        public void KillYReturnsTheFallenPlayerWithFallDamageAndStopsAStuckReposition()
        {
            var player = LivePlayer(Vector3.zero);
            player.motor.MaxStableSlopeAngle = -1f;
            PlayerInfo.lastStableGroundPosition = new Vector3(-5, 0, -5);
            Pit();
            Engine.Run(3.5f, 0.02f);
            Assert.True(PlayerInfo.playerResetting);
            Assert.False(player.playerInput.currentActionMap.enabled);

            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(0.1f, 0.02f);
            Assert.True(SaveManager.saveLock);
            Engine.Run(2.4f, 0.02f);
            Assert.False(SaveManager.saveLock);
            Assert.True(Vector3.Distance(player.transform.position, new Vector3(5, 0, 5)) < 0.5f);
            Assert.InRange(player.health.HP, 75, 78);
            Assert.True(player.playerInput.currentActionMap.enabled);
        }

        [Fact]
        public void DyingFromTheFallDuringTheFadeUnlocksSaving()
        {
            var player = LivePlayer(Vector3.zero);
            new GameObject("GameManager").AddComponent<GameManager>();
            player.health.HP = 20;
            Pit();
            Engine.Run(0.3f, 0.02f);
            player.motor.SetPositionAndRotation(new Vector3(50, -20, 0), Quaternion.identity);
            Engine.Run(1f, 0.02f);
            Assert.Equal(States.Dead, PlayerInfo.playerState);
            Assert.False(SaveManager.saveLock);
        }
    }
}
