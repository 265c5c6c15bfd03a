/*
 * Checks footstep audio against the surface under the player, and where the audio listener sits.
 * The controller sits under a bare Player object and looks for surfaces from its own transform on
 * every layer. An Audio_Trigger on a collider supplies the material. Over a collider on layer 4
 * with PlayerInfo.waterDepth above 0, a step spawns a splash clone without raising footStep.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Movement audio by surface and the listener above the player (J32).</summary>
    public class MovementAudioTests : EngineTest
    {
        [Fact]
        public void StepsPickTheSurfaceUnderfootOncePerFootAndSplashInShallowWater()
        {
            var player = new GameObject("Player");
            player.transform.position = new Vector3(2, 0.5f, 0);
            Player_AudioController audio = null;
            Player_AudioManager manager = null;
            var listener = new GameObject("Listener").AddComponent<AudioListener>();
            var splash = EnemyRig.Prefab("Splash");
            Engine.Build(() =>
            {
                var go = new GameObject("Audio");
                go.transform.SetParent(player.transform, false);
                audio = go.AddComponent<Player_AudioController>();
                audio.raycastPos = go.transform;
                // A mask of ~0 lets the ray hit every layer.
                audio.rayLayer = ~0;
                EngineTest.Set(audio, "waterStepParticles", splash);
                manager = new GameObject("AudioManager").AddComponent<Player_AudioManager>();
                EngineTest.Set(manager, "player", player.transform);
            });
            // Right after the build, the listener is already 1 unit above the player.
            Assert.Equal(new Vector3(2, 1.5f, 0), listener.transform.position);

            var floor = new GameObject("Deck");
            floor.AddComponent<BoxCollider>().size = new Vector3(4, 0.2f, 4);
            var deck = floor.AddComponent<Audio_Trigger>();
            deck.material = MaterialType.wood;
            var water = new GameObject("Pond");
            // Layer 4 is Unity's built-in Water layer.
            water.layer = 4;
            water.transform.position = new Vector3(10, 0, 0);
            water.AddComponent<BoxCollider>().size = new Vector3(4, 0.2f, 4);
            Engine.Step(1f / 30f);
            int steps = 0;
            audio.footStep.AddListener(() => steps++);

            PlayerInfo.waterDepth = 0;
            player.transform.position = new Vector3(0, 1, 0);
            // Two Step(0) calls with the same foot count once; Step(1), the other foot, counts
            // again.
            audio.Step(0);
            audio.Step(0);
            Assert.Same(deck, audio.curAudioTrigger);
            Assert.Equal(1, steps);
            audio.Step(1);
            Assert.Equal(2, steps);

            PlayerInfo.waterDepth = 0.3f;
            // waterDepth is static, so the finally block resets it even if the step throws,
            // keeping the depth out of later tests.
            try
            {
                player.transform.position = new Vector3(10, 1, 0);
                audio.Step(0);
            }
            finally
            {
                PlayerInfo.waterDepth = 0;
            }
            Assert.Equal(2, steps);
            Assert.Equal(1, EnemyRig.Count("Splash(Clone)"));
            // The splash lands at (10,0.2,0), on the pond under the player.
            Assert.Equal(new Vector3(10, 0.2f, 0), GameObject.Find("Splash(Clone)").transform.position);
        }
    }
}
