/*
 * Checks objects switched on and off by the time of day. The first test opens at 2 a.m. on day 10
 * with a NightToggle_Controller over inactive lamps and expects them on at once. It then expects
 * them off after the hour moves to 19 and then to 5.5. The second test opens at 17.85 with a
 * night-only toggle, a day toggle and three time bands, then runs the clock forward.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J25: objects shown only at night or in a time band.</summary>
    public class TimedObjectsTests : ClockTest
    {
        [Fact]
        public void NightElementsShowInASceneOpenedAfterMidnightAndHideAfterTheNextNight()
        {
            GameObject lamps = null;
            TOD_Sky sky = ClockWorld.Load(2f, day: 10, more: s =>
            {
                lamps = new GameObject("Lamps");
                lamps.SetActive(false);
                New<NightToggle_Controller>("Night").nightElements = lamps;
            });

            Engine.Step(0.1f);
            Assert.True(lamps.activeSelf);

            sky.Cycle.Hour = 19f;
            Engine.Step(0.1f);
            sky.Cycle.Hour = 5.5f;
            Engine.Step(0.1f);
            Assert.False(lamps.activeSelf);
        }

        [Fact]
        public void TimeBandObjectsSwitchAtSunsetAndByBand()
        {
            GameObject dayProp = new GameObject("Day"), nightProp = new GameObject("Night");
            GameObject[] bands = { new GameObject("Dusk"), new GameObject("Noon"), new GameObject("Dark") };
            TOD_Sky sky = ClockWorld.Load(17.85f, more: s =>
            {
                TimeBasedObjectToggle night = New<TimeBasedObjectToggle>("Night Toggle");
                night.objects = new[] { nightProp };
                night.onAtNight = true;
                New<TimeBasedObjectToggle>("Day Toggle").objects = new[] { dayProp };
                New<TimeofDayObjectToggle>("Bands").objects = bands;
            });
            Engine.Step(0.1f);
            Assert.Equal((false, true), (nightProp.activeSelf, dayProp.activeSelf));
            Assert.Equal((true, false, false), (bands[0].activeSelf, bands[1].activeSelf, bands[2].activeSelf));

            // With a one-minute day, one second of play moves the clock 24/60 = 0.4 hours, from
            // 17.85 to about 18.25.
            sky.GetComponent<TOD_Time>().DayLengthInMinutes = 1f;
            Engine.Run(1f, 0.1f);

            Assert.Equal((true, false), (nightProp.activeSelf, dayProp.activeSelf));
        }
    }
}
