/*
 * Runs the fishing minigame end to end. Pond builds a player with a fishing action map, a backpack
 * holding two fish resources at zero, a rod wired to its line and bobber, and a zone whose reward
 * group uses a three-crit pattern. CastAndWaitForBite starts the round through FishingController's
 * static members and runs until the first crit indicator fires. Play then presses Reel on the
 * crits a rule selects. The tests assert on the controller's game state, backpack amounts,
 * recorded stats, the zone collider and the player's state afterwards, so each test calls Pond
 * before starting the round.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Minigame;
using Minigame.Fishing;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Catching a fish with the rod and the fishing state (J2).</summary>
    public class FishingTests : MinigameTest
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so these fields are filled fresh by each
        /// Pond call.
        /// </summary>
        private Player player;
        private Player_ResourceManager backpack;
        private FishingRod rod;
        private FishingZone zone;
        private Lenstate_Fishing fishing;
        private Scriptable_Resource fish, bigFish;
        private InputAction reel, cancel;

        /// <summary>A rod in hand (line at rest), a zone of one fish, a pattern Good 0.5 s / Bad 1.5 s / Good 2.5 s.</summary>
        private void Pond()
        {
            // The input asset is built in code: a Player map with Roll, and a Fishing_Mode map
            // with Reel and Cancel. The tests later expect the current map to be back on Player
            // once fishing ends.
            InputActionAsset actions = ScriptableObject.CreateInstance<InputActionAsset>();
            actions.AddActionMap("Player").AddAction("Roll", InputActionType.Button);
            InputActionMap mode = actions.AddActionMap("Fishing_Mode");
            mode.AddAction("Reel", InputActionType.Button);
            mode.AddAction("Cancel", InputActionType.Button);
            player = MakePlayer(Vector3.zero, actions, "Fishing_Mode");
            reel = Bind(player, "Fishing_Mode/Reel", player.ReelLine);
            cancel = Bind(player, "Fishing_Mode/Cancel", player.CancelFishing);
            // Two distinct resource types are made by offsetting from GoldCoins. Only the smaller
            // fish gets an item profile marked as raw fish.
            fish = Res(ResourceTypes.GoldCoins + 20);
            bigFish = Res(ResourceTypes.GoldCoins + 21);
            fish.itemProfile = With(ScriptableObject.CreateInstance<ItemProfile>(), "_itemSet", ItemSet.FishRaw);
            // Both stacks start at 0, so any catch reads as exactly 1.
            backpack = MakeBackpack(Stack(fish, 0), Stack(bigFish, 0));

            // The crit template is kept inactive, so its components do not run while it only
            // serves as the rod's crit indicator.
            GameObject critPrefab = new GameObject("Crit");
            critPrefab.SetActive(false);
            CritIndicator crit = critPrefab.AddComponent<CritIndicator>();
            crit.indicator = critPrefab.AddComponent<ParticleSystem>();
            crit.destructor = critPrefab.AddComponent<SelfDestruct>();
            Engine.Build(() =>
            {
                GameObject go = new GameObject("Rod");
                go.AddComponent<Animator>();
                GameObject lineGo = new GameObject("Line");
                lineGo.transform.SetParent(go.transform);
                FishingLineBehaviour line = lineGo.AddComponent<FishingLineBehaviour>();
                LineRenderer lr = lineGo.AddComponent<LineRenderer>();
                lr.positionCount = 2;
                With(line, "line", lr);
                // Each of these five private transform fields gets its own new object, so the line
                // has every point it refers to.
                foreach (string point in new[] { "start", "aim", "pointB", "pointC", "end" })
                {
                    With(line, point, new GameObject(point).transform);
                }
                Bobber bobber = go.AddComponent<Bobber>();
                bobber.bobber = new GameObject("Bob").transform;
                bobber.audioSource = go.AddComponent<AudioSource>();
                bobber.line = line;
                rod = go.AddComponent<FishingRod>();
                rod.line = line;
                // Rod, line and bobber hold references to each other, so all three are wired here
                // before the zone is built.
                line.rod = bobber.fishingRod = rod;
                rod.hitSpawn = go.transform;
                rod.cosmetics = new WeaponFXID { critIndicator = crit, critSuccess = Ui<ParticleSystem>(), critFail = Ui<ParticleSystem>(), critMiss = Ui<ParticleSystem>() };
            });

            FishingPattern pattern = ScriptableObject.CreateInstance<FishingPattern>();
            // The pattern is Good at 0.5 s, Bad at 1.5 s and Good at 2.5 s. The tests expect
            // pressing both Good crits to pay tier 1 (bigFish) and missing one to pay tier 0
            // (fish).
            With(pattern, "crits", new[] { Crit(0.5f, FishingPattern.FishingCritType.Good), Crit(1.5f, FishingPattern.FishingCritType.Bad), Crit(2.5f, FishingPattern.FishingCritType.Good) });
            FishingPatternRewardGroup group = new FishingPatternRewardGroup();
            With(group, "pattern", pattern);
            group.Tiers[0].rewards[0] = fish;
            group.Tiers[1].rewards[0] = bigFish;
            Engine.Build(() =>
            {
                zone = new GameObject("Zone").AddComponent<FishingZone>();
                BoxCollider water = zone.gameObject.AddComponent<BoxCollider>();
                water.isTrigger = true;
                With(zone, "fishingCollider", water);
                With(zone, "randomResource", zone.gameObject.AddComponent<RandomlySpawnedResource>());
                With(zone, "fishParticles", new ParticleSystem[0]);
                With(zone, "patternRewards", new List<FishingPatternRewardGroup> { group });
                // A range of 1 to 1 gives the zone a single fish.
                zone.fishRange = new Vector2Int(1, 1);
            });

            // fishingState is private, so it is read by reflection. Setting currentState to it
            // below skips Lenstate_Fishing.Enter.
            fishing = (Lenstate_Fishing)typeof(Player).GetField("fishingState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
            PlayerInfo.activeWeapon = rod;
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            typeof(Player).GetProperty("currentState").SetValue(player, fishing);
            // What Lenstate_Fishing.Enter subscribes (Enter itself needs the cast animation data).
            FishingController.GameStateChange += (FishingController.GameStateChangeHandler)Delegate.CreateDelegate(typeof(FishingController.GameStateChangeHandler), fishing, "OnGameStateChange");
            rod.EnableLineAndBobber(true);
        }

        /// <summary>
        /// Sets the private time, type and probability fields through With, which returns the crit
        /// it was given.
        /// </summary>
        private static FishingPattern.FishingCrit Crit(float time, FishingPattern.FishingCritType type)
        {
            FishingPattern.FishingCrit c = new FishingPattern.FishingCrit();
            With(c, "time", time);
            With(c, "type", type);
            return With(c, "probability", 100);
        }

        /// <summary>The cast finding the zone (the rod's crit and end phases), then the wait for the bite.</summary>
        private void CastAndWaitForBite()
        {
            // Setup, the zone and the start come in this order. The bite flag is raised by the
            // first IndicateFishingCrit event, and RunUntil advances the engine until then.
            FishingController.Setup();
            FishingController.SetFishingZone(zone);
            FishingController.StartGame(zone);
            bool bite = false;
            FishingController.IndicateFishingCrit += type => bite = true;
            RunUntil(() => bite);
        }

        /// <summary>Hooks the fish, then presses on each crit the rule picks, inside its window.</summary>
        private void Play(Func<FishingPattern.FishingCrit, bool> press)
        {
            // The first press hooks the fish. After that, a crit is pressed only while the round
            // is Active, only at the instant its relative time is 0, only once (pressed remembers
            // the last one) and only if the rule accepts it. The loop stops at an end state or
            // after 10 s.
            Press(reel);
            FishingPattern.FishingCrit pressed = null;
            RunUntil(() =>
            {
                FishingPattern.FishingCrit c = FishingController.CurrentCrit;
                if (FishingController.GameState == MinigameState.Active && FishingController.CurrentRelativeTime == 0 && c != pressed && press(c))
                {
                    pressed = c;
                    Press(reel);
                }
                return FishingController.InEndState;
            }, 10f);
        }

        [Fact]
        public void PerfectCatchPaysTheTopTierDepletesTheSpotAndReturnsToGround()
        {
            Pond();
            CastAndWaitForBite();
            // After the bite the round is still Pregame; Play's hooking press comes next.
            Assert.Equal(MinigameState.Pregame, FishingController.GameState);
            Play(c => c.Type == FishingPattern.FishingCritType.Good);

            Assert.True(MinigameState.Win == FishingController.GameState, Errors);
            Assert.Equal(1, backpack.GetResourceAmount(bigFish));
            Assert.Equal(0, backpack.GetResourceAmount(fish));
            // Unlike the tier-0 catch in the next test, this catch is expected to add no "Total
            // Fish Caught=1" line to Stats.
            Assert.DoesNotContain("Total Fish Caught=1", Stats);
            // A catch disables the zone's collider at once. After 26 more seconds the zone object
            // is off, the player is Grounded, the line is hidden and the Player map is current.
            Assert.False(zone.GetComponent<BoxCollider>().enabled);
            Engine.Run(26f, 0.1f);
            Assert.False(zone.gameObject.activeSelf);
            Assert.True(States.Grounded == player.currentState.state, Errors + rod.line.state);
            Assert.True(!rod.line.gameObject.activeSelf, Errors);
            Assert.Equal("Player", player.playerInput.currentActionMap.name);
        }
    
        [Fact]
        public void AMissedCritStillCatchesButOnlyTheFirstTier()
        {
            Pond();
            CastAndWaitForBite();
            // Only the Good crit after 1 s (the one at 2.5 s) is pressed, so the Good crit at 0.5
            // s is missed.
            Play(c => c.Type == FishingPattern.FishingCritType.Good && c.Time > 1f);
            Assert.Equal(MinigameState.Win, FishingController.GameState);
            Assert.Equal(1, backpack.GetResourceAmount(fish));
            Assert.Equal(0, backpack.GetResourceAmount(bigFish));
            Assert.Contains("Total Fish Caught=1", Stats);
            Assert.Contains("Fish:" + fish.itemName + "=1", Stats);
        }

        [Fact]
        public void MissingTheLastCritAtTheFailLimitLosesTheFish()
        {
            Pond();
            CastAndWaitForBite();
            // With maxFails at 1 and only the 0.5 s crit pressed, missing the Good crit at 2.5 s
            // reaches the limit. One more second is run before the state is read.
            With(FishingController.Instance, "maxFails", 1);
            Play(c => c.Time < 1f);
            Engine.Run(1f);
            Assert.Equal(MinigameState.Lose, FishingController.GameState);
            Assert.Equal(0, backpack.GetResourceAmount(fish) + backpack.GetResourceAmount(bigFish));
        }

        [Fact]
        public void PressingOnABadCritLosesAndLeavesTheFish()
        {
            Pond();
            CastAndWaitForBite();
            // Pressing every crit includes the Bad one at 1.5 s, which loses. The collider stays
            // on, so the spot is not used up.
            Play(c => true);
            Assert.Equal(MinigameState.Lose, FishingController.GameState);
            Assert.Equal(0, backpack.GetResourceAmount(fish) + backpack.GetResourceAmount(bigFish));
            Assert.True(zone.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void CancelWhileWaitingEndsTheRoundAndTheFishingState()
        {
            Pond();
            // Starts the round the same way as CastAndWaitForBite but does not wait for the bite.
            // Cancel after 1 s sets Canceled at once, and the player is back on the ground within
            // 30 s.
            FishingController.Setup();
            FishingController.SetFishingZone(zone);
            FishingController.StartGame(zone);
            Engine.Run(1f);
            Press(cancel);
            Assert.Equal(MinigameState.Canceled, FishingController.GameState);
            Engine.Run(30f, 0.1f);
            Assert.True(States.Grounded == player.currentState.state, Errors);
            Assert.Equal(0, backpack.GetResourceAmount(fish) + backpack.GetResourceAmount(bigFish));
        }
    }
}
