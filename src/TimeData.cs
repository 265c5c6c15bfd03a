using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Custom value type based off DateTime<para></para>
/// Note that for all operations time cannot be negative
/// </summary>
[Serializable]
public struct TimeData
{
    /// <summary>
    /// Time used before any level has loaded; hour 7.4 is 7:24.
    /// </summary>
    public static TimeData timeBeforeLevelLoad = new TimeData(0,0,0,7.4f);

    /// <summary>
    /// All fields are zero-based offsets added to epoch, so 0/0/0 maps to 1 Jan 0001.
    /// </summary>
    [HideInInspector, SerializeField, Tooltip("Year starting at zero")]
    private int _year;
    [HideInInspector, SerializeField, Tooltip("Month in the range 0..11")]
    private int _month;
    [HideInInspector, SerializeField, Tooltip("Day starting at zero")]
    private int _day;
    [HideInInspector, SerializeField, Tooltip("Hour of the day between 0.0 and 23.99")]
    private float _hour;

    public int year
    {
        get { return _year; }
        // The setters clamp at zero; the constructor writes the fields directly, so this clamp
        // applies only through the properties.
        set
        {
            _year = Math.Max(value, 0);
        }
    }
    public int month
    {
        get { return _month; }
        set
        {
            _month = Math.Max(value, 0);
        }
    }
    public int day
    {
        get
        {
            return _day;
        }
        set
        {
            _day = Math.Max(value, 0);
        }
    }
    public float hour
    {
        get { return _hour; }
        set
        {
            _hour = Math.Max(value, 0);
        }
    }

    /// <summary>
    /// <para>A way of getting the Y/M/D integers into number of days and setting a new Y/M/D using the total
    /// number of days</para>
    /// </summary>
    public float timeInDays
    {
        // Offsets go through DateTime, so a month over 11 or a day past the month's end rolls into
        // the next unit. Example: year 1, hour 6 gives 365 + 6/24 = 365.25. A date outside
        // DateTime's range is logged and read as 0 days.
        get
        {
            try
            {
                DateTime start = epoch;

                start = start.AddYears(Mathf.Clamp(_year, -9000, 9000));
                start = start.AddMonths(_month);
                start = start.AddDays(_day);
                start = start.AddHours(_hour);

                TimeSpan ts = start - epoch;

                return ts.Days + (_hour / 24);
            }
            catch (ArgumentOutOfRangeException)
            {
                Debug.LogError(string.Format("Out of range time: {0}/{1}/{2} {3}", _year, _month, _day, _hour));
            }

            return 0f;
        }
        // Whole days become the date and the fraction becomes the hour. Example: 365.25 gives year
        // 1, month 0, day 0, hour 6.
        set
        {
            SetDays(value);
        }
    }

    /// <summary>The timeInDays setter's work, in double precision so that a sum of large day counts keeps its hours.</summary>
    private void SetDays(double value)
    {
        double totalDays = Math.Floor(Math.Max(0, value));
        DateTime time = epoch.AddDays(totalDays);

        _year = time.Year - 1;
        _month = time.Month - 1;
        _day = time.Day - 1;
        _hour = (float)((value - totalDays) * 24);
    }

    #region Custom time Methods

    public TimeData(int y = 0, int m = 0, int d = 0, float h = 0f)
    {
        _year = y;
        _month = m;
        _day = d;
        _hour = h;
    }

    public TimeData(TimeData tData) : this(tData.year, tData.month, tData.day, tData.hour)
    { }

    /// <summary>
    /// Gets the time formatted as a string between 00 : 00 AM - 11 : 59 PM
    /// </summary>
    /// <param name="hr24Format">Set as true for a 24hr format string: 00 : 00 - 23 : 59</param>
    /// <returns></returns>
    public string GetFormatHourString(bool hr24Format = false)
    {
        // Example: hour 13.75 gives "1:45PM", or "13:45" in 24-hour form; hour 0 shows as 12AM.
        int hr = Mathf.FloorToInt(hour);
        int min = Mathf.FloorToInt((hour - hr) * 60);

        if (!hr24Format)
        {
            string marker = hr < 12 ? "AM" : "PM";
            hr = hr % 12;
            if (hr == 0)
                hr = 12;

            return string.Format("{0}:{1:00}{2}", hr, min, marker);
        }

        return string.Format("{0:00}:{1:00}", hr, min);
    }

    /// <summary>
    /// Add a unit of time to the current time value.
    /// <para>Given that Hour is a float, if you set a value of 18.5 then 30 mins is added
    /// in hour. Note all other values are ints and so will just be added normally.</para>
    /// </summary>
    public void AddTime(int y = 0, int m = 0, int d = 0, float h = 0f)
    {
        // Adding through DateTime carries overflow into the next unit: 23.5h plus 1h gives the
        // next day at hour 0.5. The hour is rebuilt from hours, minutes and seconds only.
        DateTime start = epoch;
        start = start.AddYears(Mathf.Clamp(_year + y, -9000, 9000));
        start = start.AddMonths(_month + m);
        start = start.AddDays(_day + d);
        start = start.AddHours(_hour + h);

        _year = start.Year - 1;
        _month = start.Month - 1;
        _day = start.Day - 1;
        _hour = start.Hour + (start.Minute / 60f) + (start.Second / 3600f);
    }

    /// <summary>
    /// Add a TimeData to this one
    /// </summary>
    public void AddTime(TimeData t)
    {
        timeInDays += t.timeInDays;
    }

    /// <summary>
    /// Tick 0 is 1 Jan 0001 UTC; the "- 1" conversions turn DateTime's one-based year, month and
    /// day into the zero-based fields.
    /// </summary>
    private static readonly System.DateTime epoch = new System.DateTime(0, System.DateTimeKind.Utc);

    public override string ToString()
    {
        return string.Format("[Y:{0}, M:{1}, D:{2}, H:{3:0.00}]", _year, _month, _day, _hour);
    }

    #endregion

    #region static properties/methods

    /// <summary>
    /// Current In Game Time -- Read Only
    /// </summary>
    public static TimeData currentTime
    {
        // Reads zero when there is no GameManager or no sky dome.
        get
        {
            GameManager inst = Singleton<GameManager>.Instance;
            if (!inst)
                return TimeData.zero;

            if (!inst.SkyDome)
                return TimeData.zero;

            System.DateTime t = inst.skyDome.Cycle.DateTime;
            return new TimeData(t.Year - 1,
                                t.Month - 1,
                                t.Day - 1,
                                t.Hour + (t.Minute / 60f) + (t.Second / 3600f));
        }
    }

    /// <summary>
    /// how long it takes for one day to pass in real life minutes
    /// </summary>
    public static float DayLengthInMinutes
    {
        get
        {
            // Falls back to a 30-minute day without a GameManager; the setter does nothing in that
            // case.
            if (!Singleton<GameManager>.Instance)
                return 30f;

            return Singleton<GameManager>.Instance.skyTime.DayLengthInMinutes;
        }
        set
        {
            if (Singleton<GameManager>.Instance)
                Singleton<GameManager>.Instance.skyTime.DayLengthInMinutes = value;
        }
    }

    /// <summary>
    /// In-game minutes per real minute: a 30-minute day gives 1440 / 30 = 48. A non-positive day
    /// length falls back to 30.
    /// </summary>
    public static float TimeFactor
    {
        get
        {
            float dayLength = DayLengthInMinutes > 0 ? DayLengthInMinutes : 30f;
            return 24 * 60 / dayLength;
        }
    }

    public static TimeOfDay timeOfDay
    {
        get
        {
            if (Singleton<GameManager>.Instance == null)
            {
                return TimeOfDay.Morning;
            }

            // Clamp-equality makes each band inclusive, so a boundary belongs to the earlier band:
            // 10.0 is Morning and 14.0 is Midday. Hours below 5.5 or above 18.5 are Night.
            if (currentTime.hour == Mathf.Clamp(currentTime.hour, 05.50f, 10.0f))
                return TimeOfDay.Morning;
            else if (currentTime.hour == Mathf.Clamp(currentTime.hour, 10.00f, 14.0f))
                return TimeOfDay.Midday;
            else if (currentTime.hour == Mathf.Clamp(currentTime.hour, 14.0f, 18.5f))
                return TimeOfDay.Afternoon;

            return TimeOfDay.Night;
        }
    }

    /// <summary>
    /// Set to the save's play time on every scene load.
    /// </summary>
    public static TimeSpan sceneEnterTimeSpan { get; private set; }
    public static TimeSpan sceneExitTimeSpan
    {
        get
        {
            if (SaveManager.activeSave == null)
            {
                return new TimeSpan();
            }

            // With no record for this scene, the exit time equals the enter time.
            if (!SaveManager.activeSave.levels.ContainsKey(SaveManager.activeSceneName))
                return sceneEnterTimeSpan;

            return SaveManager.activeSave.levels[SaveManager.activeSceneName].levelExitTime;
        }
    }

    public static TimeSpan timeSpanAwayFromCurrentScene
    {
        get
        {
            if (SaveManager.activeSave == null || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD || SaveManager.loadMask == SaveLoadMask.All)
            {
                return new TimeSpan();
            }

            // A stored exit time of zero falls back to the enter time, which makes the result
            // zero.
            TimeSpan dummySpan = SaveManager.activeSave.levels.ContainsKey(SaveManager.activeSceneName) && sceneExitTimeSpan.TotalSeconds != 0
                                 ? sceneExitTimeSpan
                                 : sceneEnterTimeSpan;

            return sceneEnterTimeSpan - dummySpan;
        }
    }

    /// <summary>
    /// <para>Based off the diffrerence in time between two TimeData come up with units of time
    /// that mean something, rather than having a unit of time that is between two given to be
    /// representitive of time</para>
    /// </summary>
    public static TimeUnit GetUpdateFrequency(TimeData setTime, TimeData adjustedTime, bool debug = false)
    {
        // The switch always starts at Year and drops through the finer units with goto, stopping
        // at the first unit whose check breaks. If none breaks, the result is Minute.
        TimeUnit t = TimeUnit.Year;

        switch (t)
        {
            case TimeUnit.Year:
                if (setTime.year != 0)
                    if (adjustedTime.year < currentTime.year)
                        break;
                goto case TimeUnit.Month;

            case TimeUnit.Month:
                t = TimeUnit.Month;

                if (setTime.month != 0)
                    if (adjustedTime.month < currentTime.month)
                        break;
                goto case TimeUnit.Day;

            case TimeUnit.Day:
                t = TimeUnit.Day;

                TimeData cTime = currentTime;
                // From 23.95 (about 23:57) on, a current day at or past adjusted day minus one is
                // treated as already in Day.
                bool falseDayExit = cTime.day >= (adjustedTime.day - 1) && cTime.hour > 23.95f;

                // && binds tighter than ||, so falseDayExit alone stops at Day whatever
                // setTime.day is.
                if (setTime.day != 0 && adjustedTime.day < currentTime.day || falseDayExit)
                    break;
                goto case TimeUnit.Hour;

            case TimeUnit.Hour:
                t = TimeUnit.Hour;

                if (debug) Debug.Log("Set to hour");

                // Compares whole hours only; stops at Hour while the current hour is earlier than
                // the adjusted one.
                if ((int)currentTime.hour < (int)adjustedTime.hour)
                    break;

                if (debug) Debug.Log("Goin to minute");

                goto case TimeUnit.Minute;

            case TimeUnit.Minute:
                t = TimeUnit.Minute;
                break;
        }

        return t;
    }

    /// <summary>
    /// Using class fields we work out how much time as passed since the last long in the correct specified time units
    /// and retuns the number of time units passed - also dculls time outside of a save file
    /// </summary>
    public static int TimeIntervalsBetweenScenes(TimeData respawnTime)
    {
        // Counts whole respawn intervals since the scene was last exited. Example: 2.5 days
        // elapsed with a 1-day respawn gives 2.
        if (SaveManager.activeSave == null)
            return 0;

        float timeExit = TimeData.currentTime.timeInDays;
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (!SaveManager.activeSave.levels.ContainsKey(sceneName))
            return 0;
        float timeEnter = SaveManager.activeSave.levels[sceneName].timeLevelExited.timeInDays;

        float res = timeExit - timeEnter;
        int intervalsPassed = 0;

        // A non-positive interval would never reduce res, so it returns before the loop.
        if (respawnTime.timeInDays <= 0f)
            return 0;

        while (res > 0f)
        {
            res -= respawnTime.timeInDays;

            if (res >= 0)
                intervalsPassed++;
        }

        return intervalsPassed;
    }

    /// <summary>
    /// <para>Calculates the interveval of time between two scene visits given a </para>
    /// <paramref name="lastSceneTime">time of the last scene visit(between two unique player entry points
    /// to the scene)</paramref>
    /// </summary>
    public static int TimeIntervalsBetweenScenes(float lastSceneTime, float timeLength)
    {
        if (SaveManager.activeSave == null)
            return 0;

        // Real-time variant: 25 seconds elapsed with timeLength 10 gives 2, truncated toward zero.
        float dt = (Time.time - lastSceneTime);

        return (int)(dt / timeLength);
    }

    /// <summary>
    /// The static constructor runs on first use of TimeData, so scene loads before that are not
    /// recorded.
    /// </summary>
    static TimeData()
    {
        SceneManager.sceneLoaded += RecordTimeOnLevelLoad;
    }

    private static void RecordTimeOnLevelLoad(Scene s, LoadSceneMode mode)
    {
        sceneEnterTimeSpan = SaveManager.playTime;
    }

    /// <summary>
    /// <para>This is the definition of day in game, note that the skydome progresses
    /// from y-2019 m-04-51 18:00pm -> y-2019 m-04-31 18:00pm with a length of 30 minutes
    /// and so by that definition a day in this game is defined as 5:50am til 5:50pm.</para>
    /// <para>This is important for calculations on when a quest triggers or a day has passed</para>
    /// </summary>
    public static bool IsDay()
    {
        float time = TimeData.currentTime.hour;
        // Strictly between 5.9 and 17.9, that is 5:54 to 17:54.
        bool x = time > 5.9f;
        bool y = time < 17.9f;

        return x && y;
    }

    #region Opertators

    public static TimeData AddTimes(TimeData a, TimeData b)
    {
        return a + b;
    }

    public static TimeData RemoveTimes(TimeData a, TimeData b)
    {
        return a - b;
    }

    public TimeData Add(TimeData t)
    {
        return this + t;
    }

    public TimeData Remove(TimeData t)
    {
        return this - t;
    }

    public static TimeData operator +(TimeData a, TimeData b)
    {
        // A year sum over 9000 returns max without computing days.
        if (a.year + b.year > 9000)
        {
            return TimeData.max;
        }
        float ta = a.timeInDays;
        float tb = b.timeInDays;

        // A zero operand returns the other one unchanged, fields and all. Otherwise the sum is
        // rebuilt as the timeInDays setter does, from the operands' exact day counts.
        if (tb == 0f)
            return a;

        if (ta == 0f)
            return b;

        a.SetDays(PreciseDays(a) + PreciseDays(b));
        return a;
    }

    private static double PreciseDays(TimeData t)
    {
        DateTime start = epoch.AddYears(Mathf.Clamp(t._year, -9000, 9000)).AddMonths(t._month).AddDays(t._day).AddHours(t._hour);
        return (start - epoch).Days + (t._hour / 24.0);
    }

    public static TimeData operator -(TimeData a, TimeData b)
    {
        float ta = a.timeInDays;
        float tb = b.timeInDays;

        if (tb == 0f)
            return a;

        // Subtraction never goes below zero: a later b gives zero.
        if (tb > ta)
            return TimeData.zero;

        a.timeInDays = ta - tb;
        return a;
    }

    public static bool operator <(TimeData a, TimeData b)
    {
        // Ordered by the stored fields, year first, not by normalised days, so values that are not
        // normalised compare by their raw fields.
        if (a.year > b.year)
            return false;
        if (a.year < b.year)
            return true;
        if (a.month > b.month)
            return false;
        if (a.month < b.month)
            return true;
        if (a.day > b.day)
            return false;
        if (a.day < b.day)
            return true;
        if (a.hour < b.hour)
            return true;

        return false;
    }

    public static bool operator >(TimeData a, TimeData b)
    {
        if (a.year < b.year)
            return false;
        if (a.year > b.year)
            return true;
        if (a.month < b.month)
            return false;
        if (a.month > b.month)
            return true;
        if (a.day < b.day)
            return false;
        if (a.day > b.day)
            return true;
        if (a.hour > b.hour)
            return true;

        return false;
    }

    /// <summary>
    /// &lt;= and &gt;= are the negations of &gt; and &lt;, so equal values satisfy both.
    /// </summary>
    public static bool operator <=(TimeData a, TimeData b)
    {
        return !(a > b);
    }

    public static bool operator >=(TimeData a, TimeData b)
    {
        return !(a < b);
    }

    public static bool operator ==(TimeData a, TimeData b)
    {
        // The hour is compared with exact float equality.
        return a.year == b.year
              && a.month == b.month
              && a.day == b.day
              && a.hour == b.hour;
    }

    public static bool operator !=(TimeData a, TimeData b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        // These use ValueType's field comparison, not the == operator above.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    #endregion

    /// <summary>
    /// Result of + when the summed years exceed 9000.
    /// </summary>
    private static readonly TimeData max = new TimeData(9998, 11, 30, 0);
    public static readonly TimeData zero = new TimeData();

    #endregion
}
