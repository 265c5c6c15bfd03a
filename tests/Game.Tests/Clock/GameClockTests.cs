/*
 * Tests the game clock laid over the sky's clock, and the TimeData value type. The sleep test
 * loads the island at 18:00 on day 10 and checks that a night's sleep passes exactly one nightfall
 * and one morning. The other tests work TimeData's arithmetic, comparison and formatting through
 * fixed values.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.ClockJobs
{
    /// <summary>J23: the game clock over the sky's clock, day and night events, sleep, TimeData.</summary>
    public class GameClockTests : ClockTest
    {
        [Fact]
        public void SleepRunsTheNightFastRaisingNightAndMorningOnceThenRestoresTheDay()
        {
            TOD_Sky sky = ClockWorld.Load(18f);
            GameManager gm = GameManager.Instance;
            int nights = 0, mornings = 0;
            gm.nightStartEvent.AddListener(() => nights++);
            gm.dayStartEvent.AddListener(() => mornings++);

            gm.Sleep();
            // Two seconds of play cover the whole sped-up night: the asserts expect day 11, an
            // hour between 7 and 9.5, and the day length back at 30 minutes.
            Engine.Run(2f);

            Assert.Equal((1, 1), (nights, mornings));
            Assert.Equal(30f, gm.skyTime.DayLengthInMinutes);
            Assert.InRange(gm.timeHour, 7f, 9.5f);
            Assert.Equal(11, gm.timeDay);
            Assert.Equal(TimeOfDay.Morning, TimeData.timeOfDay);
            Assert.True(TimeData.IsDay());
        }

        [Fact]
        public void TimeDataCarriesClampsComparesAndFormats()
        {
            TimeData late = new TimeData(0, 11, 30, 23.5f);
            // An hour added at 23:30 on month 11, day 30 carries through hour, day and month into
            // year 1, month 0, day 0 at 00:30.
            late.AddTime(h: 1f);
            Assert.Equal(new TimeData(1, 0, 0, 0.5f), late);
            // Taking day 2 from day 1 stops at zero instead of going negative.
            Assert.Equal(TimeData.zero, new TimeData(0, 0, 1, 0) - new TimeData(0, 0, 2, 0));
            Assert.Equal(new TimeData(0, 0, 2, 6f), new TimeData(0, 0, 1, 18f) + new TimeData(0, 0, 0, 12f));
            // A month outranks any day and hour within it, and equal values pass <=.
            Assert.True(new TimeData(0, 1, 0, 0) > new TimeData(0, 0, 27, 23f));
            Assert.True(new TimeData(0, 1, 0, 5f) <= new TimeData(0, 1, 0, 5f));
            // 13.75 hours reads as 1:45PM, hour 0 as 12:00AM, and with the 24-hour flag as 13:45.
            Assert.Equal("1:45PM", new TimeData(0, 0, 0, 13.75f).GetFormatHourString());
            Assert.Equal("12:00AM", new TimeData().GetFormatHourString());
            Assert.Equal("13:45", new TimeData(0, 0, 0, 13.75f).GetFormatHourString(true));
        }

        [Fact]
        public void AnHourAddedToA2019DateLandsOnTheNextHour()
        {
            // Adding an hour to a date with a large year moves only the hour, from 10 to 11.
            TimeData later = new TimeData(2018, 3, 20, 10f) + new TimeData(0, 0, 0, 1f);
            Assert.Equal(new TimeData(2018, 3, 20, 11f), later);
        }
    }
}
