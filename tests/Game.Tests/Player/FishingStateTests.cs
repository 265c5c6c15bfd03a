/*
 * Builds a fishing rod item and a pond, then checks two things. Attacking with the rod puts the
 * player into fishing on the Fishing_Mode action map, and the cast reaches Pregame once it finds
 * water. Rolling then cancels the round and hides the line. Rod and Pond are internal static so
 * other test classes can reuse them. The second test puts the FishingZone on a parent of the water
 * collider rather than on the collider itself.
 */
using System.Collections.Generic;
using Minigame;
using Minigame.Fishing;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.PlayerJobs
{
    public class FishingStateTests : EngineTest
    {
        /// <summary>A rod whose cast is the one-second swing: the line flies out in the active phase, the zone is sought in the crit window.</summary>
        internal static ItemProfile Rod()
        {
            // The setup runs on the inactive template before the profile is made. Each object in
            // the rod, bobber and line group is pointed at the others both ways.
            return PlayerRig.Profile<FishingRod>("Rod", setup: rod =>
            {
                rod.gameObject.AddComponent<Animator>();
                GameObject lineGo = new GameObject("Line");
                lineGo.transform.SetParent(rod.transform);
                FishingLineBehaviour line = lineGo.AddComponent<FishingLineBehaviour>();
                LineRenderer lr = lineGo.AddComponent<LineRenderer>();
                lr.positionCount = 2;
                EngineTest.Set(line, "line", lr);
                // Each name must match a field of FishingLineBehaviour, because Set writes by
                // field name.
                foreach (string point in new[] { "start", "aim", "pointB", "pointC", "end" })
                {
                    GameObject p = new GameObject(point);
                    p.transform.SetParent(rod.transform);
                    EngineTest.Set(line, point, p.transform);
                }
                Bobber bobber = rod.gameObject.AddComponent<Bobber>();
                bobber.bobber = new GameObject("Bob").transform;
                bobber.bobber.SetParent(rod.transform);
                bobber.audioSource = rod.gameObject.AddComponent<AudioSource>();
                // Rod and bobber share one line, and the line and bobber both point back at the
                // same rod.
                rod.line = bobber.line = line;
                line.rod = bobber.fishingRod = rod;
                rod.hitSpawn = rod.transform;
                // A single basic attack gives the cast the one-second phase layout of Swing.
                rod.basicAttacks = new[] { PlayerRig.Swing() };
            });
        }

        /// <summary>
        /// A 4x1x4 trigger on layer 4 carrying a FishingZone with one reward group, whose pattern
        /// is an empty FishingPattern. It is built inside Engine.Build and returned through the
        /// captured variable.
        /// </summary>
        internal static FishingZone Pond(Vector3 at)
        {
            FishingPatternRewardGroup group = new FishingPatternRewardGroup();
            EngineTest.Set(group, "pattern", ScriptableObject.CreateInstance<FishingPattern>());
            FishingZone zone = null;
            Engine.Build(() =>
            {
                BoxCollider water = PlayerRig.Box("Pond", at, new Vector3(4f, 1f, 4f));
                water.gameObject.layer = 4;
                zone = water.gameObject.AddComponent<FishingZone>();
                EngineTest.Set(zone, "fishParticles", new ParticleSystem[0]);
                EngineTest.Set(zone, "patternRewards", new List<FishingPatternRewardGroup> { group });
                // fishRange (1, 1) sets both bounds to one.
                zone.fishRange = new Vector2Int(1, 1);
            });
            return zone;
        }

        [Fact]
        public void AttackingWithTheRodCastsIntoTheWaterAheadAndRollingEndsTheRound()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, Rod()));
            // Rebinds the standard map's Roll to C. The check at the fishing map's Roll below
            // shows that the override carries over to the other map.
            rig["Roll"].ApplyBindingOverride(0, "<Keyboard>/c");
            InputAction roll = rig.Player.playerInput.actions.FindAction("Fishing_Mode/Roll");
            // Centred at z 3, ahead of a player standing at the origin.
            Pond(new Vector3(0f, 0.5f, 3f));
            PlayerRig.Run(0.1f);
            // Attack is raised and never released here.
            rig["Attack"].Raise(1f);
            Assert.Equal(States.Fishing, PlayerInfo.playerState);
            Assert.Equal("Fishing_Mode", rig.Player.playerInput.currentActionMap.name);
            Assert.Equal("<Keyboard>/c", roll.bindings[0].effectivePath);

            // StepUntil gives up after 200 frames (4 s) without failing. The Pregame assertion is
            // what fails if the cast never finds the water.
            PlayerRig.StepUntil(() => FishingController.GameState != MinigameState.Setup);
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);
            FishingRod rod = (FishingRod)rig[0];
            Assert.True(rod.line.gameObject.activeSelf);

            // Press steps one frame. In that frame the roll cancels the minigame, switches to
            // Rolling and deactivates the line object.
            rig.Press("Roll");
            Assert.Equal(MinigameState.Canceled, FishingController.GameState);
            Assert.Equal(States.Rolling, PlayerInfo.playerState);
            Assert.False(rod.line.gameObject.activeSelf);
        }

        [Fact]
        public void ACastFindsAPondWhoseWaterIsAChildOfTheZone()
        {
            PlayerRig rig = new PlayerRig(p => PlayerRig.StartItems(p, Rod()));
            FishingPatternRewardGroup group = new FishingPatternRewardGroup();
            EngineTest.Set(group, "pattern", ScriptableObject.CreateInstance<FishingPattern>());
            // The FishingZone sits on the "Pond" parent while the collider is the child "Water".
            // The cast therefore has to reach the zone through the collider's parent. No fishRange
            // is set here.
            Engine.Build(() =>
            {
                GameObject pond = new GameObject("Pond");
                BoxCollider water = PlayerRig.Box("Water", new Vector3(0f, 0.5f, 3f), new Vector3(4f, 1f, 4f));
                water.gameObject.layer = 4;
                water.transform.SetParent(pond.transform);
                FishingZone zone = pond.AddComponent<FishingZone>();
                EngineTest.Set(zone, "fishParticles", new ParticleSystem[0]);
                EngineTest.Set(zone, "patternRewards", new List<FishingPatternRewardGroup> { group });
            });
            PlayerRig.Run(0.1f);
            rig["Attack"].Raise(1f);

            PlayerRig.StepUntil(() => FishingController.GameState != MinigameState.Setup);
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);
        }
    }
}
