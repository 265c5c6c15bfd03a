/*
 * Checks sky effects that follow the hour. The first test attaches a DayCycle_EventsController
 * with linear curves to the sky, sets the day length to zero, and reads bloom, sky light and wind
 * at 6.5 and again at 20. The second puts a Sky_FillLight under the sky plus a GrandFatherClock
 * hand, then reads both after half a second starting at 17.995.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J24: bloom, sky light, wind, fill light and the clock hand by the hour.</summary>
    public class SkyEffectsTests : ClockTest
    {
        [Fact]
        public void BloomLightAndWindFollowTheHourFrames()
        {
            PostProcessingProfile profile = ClockWorld.MainCamera();
            DayCycle_EventsController cycle = null;
            WindZone wind = New<WindZone>("Wind");
            TOD_Sky sky = ClockWorld.Load(6.5f, more: s =>
            {
                cycle = s.gameObject.AddComponent<DayCycle_EventsController>();
                cycle.skyDome = s;
                cycle.windZone = wind;
                cycle.windyChance = 100;
                cycle.morningLightIntensity = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                cycle.morningBloomIntensity = AnimationCurve.Linear(0f, 0f, 1f, 3f);
                cycle.nightBloomIntensity = AnimationCurve.Linear(0f, 10f, 1f, 0f);
            });
            sky.GetComponent<TOD_Time>().DayLengthInMinutes = 0f;

            Engine.Step(0.1f);
            // Bloom 1 is a third of the way up morningBloomIntensity, which runs from 0 to 3.
            Assert.Equal(1f, profile.bloom.settings.bloom.intensity, 3);
            // An intensity of 0.5 is halfway along morningLightIntensity, which runs from 0 to 1.
            Assert.Equal(0.5f, sky.Day.LightIntensity, 3);
            Assert.Equal(0.3f, wind.windMain, 3);

            sky.Cycle.Hour = 20f;
            Engine.Step(0.1f);
            // Bloom 9 is a tenth of the way down nightBloomIntensity, which runs from 10 to 0.
            Assert.Equal(9f, profile.bloom.settings.bloom.intensity, 3);
        }

        [Fact]
        public void FillLightAndClockHandFollowTheHour()
        {
            Light fill = null;
            Transform hand = null;
            TOD_Sky sky = ClockWorld.Load(17.995f, more: s =>
            {
                GameObject light = new GameObject("Fill Light");
                light.transform.SetParent(s.transform);
                fill = light.AddComponent<Light>();
                Sky_FillLight filler = light.AddComponent<Sky_FillLight>();
                filler.lightLevel = AnimationCurve.Linear(0f, 0f, 1f, 2f);
                filler.lightColor = new Gradient();
                hand = new GameObject("Hand").transform;
                New<GrandFatherClock>("Clock").clockhand = hand;
            });

            Engine.Run(0.5f, 0.1f);

            // lightLevel runs from 0 to 2, so the expected 2 × 18/24 = 1.5 is that curve at hour
            // 18 taken as a fraction of the day.
            Assert.Equal(2f * 18f / 24f, fill.intensity, 2);
            Assert.Equal(180f, hand.localEulerAngles.z, 1);
        }
    }
}
