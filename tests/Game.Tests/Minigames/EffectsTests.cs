/*
 * Covers three effect components in the simulated engine. CollisionSound only plays on a hard hit
 * once the scene has run for a while, then rests. DancingLight first runs its start-up curve, then
 * flickers and wobbles within ranges. CustomAnalyticsEvent sends one analytics event whose data
 * comes from the level, the player and a custom string.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MinigamesJobs
{
    /// <summary>Impact sounds, the dancing light and the analytics event (J25, J26, J29).</summary>
    public class EffectsTests : MinigameTest
    {
        [Fact]
        public void OnlyAHardHitAfterLoadPlaysTheImpactSoundThenItRestsForTheRepeatTime()
        {
            CollisionSound crate = new GameObject("Crate").AddComponent<CollisionSound>();
            BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // A collision is delivered with SendMessage, carrying a downward velocity of the given
            // speed against the floor.
            void Hit(float speed) => crate.gameObject.SendMessage("OnCollisionEnter", new Collision(floor, Vector3.down * speed));
            Engine.Step(0.02f);
            Hit(5f);
            // A hard hit in the first step after loading plays no sound.
            Assert.False(crate.soundOn);

            Engine.Run(1.1f);
            Hit(0.3f);
            // After 1.1 s a 0.3 hit is too soft, while a 5 hit plays.
            Assert.False(crate.soundOn);
            Hit(5f);
            Assert.True(crate.soundOn);
            Engine.Run(0.3f);
            Assert.True(crate.soundOn);
            Engine.Run(0.3f);
            // The sound is still on after 0.3 s and off after 0.6 s, so it rests for a time
            // between the two.
            Assert.False(crate.soundOn);
        }

        [Fact]
        public void ADancingLightRunsItsStartUpCurveThenFlickersAndWobblesWithinItsRanges()
        {
            GameObject lamp = new GameObject("Lamp");
            // The lamp is kept inactive while its private fields are set, so its Awake and
            // OnEnable run only after the setup.
            lamp.SetActive(false);
            lamp.transform.position = new Vector3(5, 0, 0);
            Light light = new GameObject("Flame").AddComponent<Light>();
            light.transform.SetParent(lamp.transform, false);
            DancingLight dance = lamp.AddComponent<DancingLight>();
            With(dance, "startUpFlicker", AnimationCurve.Linear(0, 0, 1, 4));
            With(dance, "startDuration", 1f);
            With(dance, "flickerSpeed", 10f);
            With(dance, "baseIntensity", 2f);
            With(dance, "minIntensity", 0.25f);
            With(dance, "maxIntensity", 0.5f);
            With(dance, "wobbleRange", 0.5f);
            With(dance, "wobbleSpeed", 1f);
            lamp.SetActive(true);
            Engine.Run(0.5f);
            // Halfway through the 1-second start-up, the linear curve from 0 to 4 gives an
            // intensity of 2 (checked to one decimal place).
            Assert.Equal(2f, light.intensity, 1);

            Engine.Run(1.5f);
            float lowest = float.MaxValue, highest = float.MinValue, farthest = 0;
            // After the start-up, 200 steps of 0.02 s sample the intensity and how far the flame
            // moves from the lamp.
            for (int i = 0; i < 200; i++)
            {
                Engine.Step(0.02f);
                lowest = Mathf.Min(lowest, light.intensity);
                highest = Mathf.Max(highest, light.intensity);
                farthest = Mathf.Max(farthest, Vector3.Distance(light.transform.position, lamp.transform.position));
            }
            // Every sample stays between 1.5 and 3, and the spread must be more than 0.5, so the
            // light really flickers.
            Assert.True(lowest >= 1.5f && highest <= 3f && highest - lowest > 0.5f, lowest + " " + highest);
            // The flame wobbles away from the lamp's position, by at least 0.05 and by no more
            // than the wobble range of 0.5.
            Assert.InRange(farthest, 0.05f, 0.5f);
        }

        [Fact]
        public void TheAnalyticsEventCarriesTheLevelThePlayerAndTheCustomText()
        {
            SceneManager.LoadScene(3);
            Engine.Step(0.02f);
            Player player = MakePlayer(new Vector3(1, 2, 3));
            Health health = player.GetComponent<Health>();
            health.maxHP = 100;
            // The player stands at (1, 2, 3) with 40 of 100 HP; these are the values the event
            // must carry.
            health.HP = 40;
            CustomAnalyticsEvent summit = new GameObject("Summit").AddComponent<CustomAnalyticsEvent>();
            summit.eventName = "Summit reached";
            summit.eventData = new[]
            {
                new EventData { sendData = EventDataType.levelName },
                new EventData { sendData = EventDataType.playerPosition },
                new EventData { sendData = EventDataType.playerHealth },
                new EventData { sendData = EventDataType.custom, customString = "north face" },
            };

            summit.SendEvent();
            // Exactly one event is recorded, and each data type appears under its own key.
            var sent = Assert.Single(Analytics.Sent);
            Assert.Equal("Summit reached", sent.name);
            Assert.Equal(SceneManager.GetActiveScene().name, sent.data["Level Name"]);
            Assert.Equal(new Vector3(1, 2, 3), sent.data["Player Pos"]);
            Assert.Equal(40f, sent.data["Player HP"]);
            Assert.Equal("north face", sent.data["Custom String"]);
        }
    }
}
