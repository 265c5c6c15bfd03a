// Stand-in for Time of Day (TOD_Time, as modified by the game): advances the sky's clock and raises static time events.
using System;
using UnityEngine;

/// <summary>
/// Advances the TOD_Sky beside it by Time.deltaTime / (DayLengthInMinutes * 60) days each frame and raises
/// each static event once per minute, half hour, hour, day, month, year, sunrise (6:00) and sunset (18:00) crossed.
/// </summary>
public class TOD_Time : MonoBehaviour
{
    private const float SunriseHour = 6f;
    private const float SunsetHour = 18f;

    public static event Action OnMinute;
    public static event Action OnHalfHour;
    public static event Action OnHour;
    public static event Action OnDay;
    public static event Action OnMonth;
    public static event Action OnYear;
    public static event Action OnSunrise;
    public static event Action OnSunset;

    /// <summary>Real minutes per game day.</summary>
    public float DayLengthInMinutes = 30f;

    private DateTime written;
    private (int Year, int Month, int Day, float Hour)? writtenFields;

    static TOD_Time()
    {
        Engine.RegisterReset(() =>
        {
            OnMinute = Engine.Prune(OnMinute);
            OnHalfHour = Engine.Prune(OnHalfHour);
            OnHour = Engine.Prune(OnHour);
            OnDay = Engine.Prune(OnDay);
            OnMonth = Engine.Prune(OnMonth);
            OnYear = Engine.Prune(OnYear);
            OnSunrise = Engine.Prune(OnSunrise);
            OnSunset = Engine.Prune(OnSunset);
        });
    }

    public static void CallOnHour()
    {
        OnHour?.Invoke();
    }

    public static void CallOnDay()
    {
        OnDay?.Invoke();
    }

    private void Update()
    {
        TOD_Sky sky = GetComponent<TOD_Sky>();
        if (sky == null || DayLengthInMinutes <= 0f)
        {
            return;
        }
        // The hour is stored as a float; the exact time written last frame is reused unless something changed the cycle.
        TOD_CycleParameters cycle = sky.Cycle;
        DateTime before = writtenFields == (cycle.Year, cycle.Month, cycle.Day, cycle.Hour) ? written : cycle.DateTime;
        double hours = Time.deltaTime / (DayLengthInMinutes * 60.0) * 24.0;
        DateTime after = before.AddHours(hours);
        if (after.Year > 9998)
        {
            return;
        }
        cycle.DateTime = after;
        written = after;
        writtenFields = (cycle.Year, cycle.Month, cycle.Day, cycle.Hour);

        double from = (before - DateTime.MinValue).TotalHours;
        double to = (after - DateTime.MinValue).TotalHours;
        Raise(() => OnMinute, Crossed(from * 60.0, to * 60.0, 1.0, 0.0));
        Raise(() => OnHalfHour, Crossed(from, to, 0.5, 0.0));
        Raise(() => OnHour, Crossed(from, to, 1.0, 0.0));
        Raise(() => OnDay, (after.Date - before.Date).Days);
        Raise(() => OnMonth, after.Year * 12 + after.Month - (before.Year * 12 + before.Month));
        Raise(() => OnYear, after.Year - before.Year);
        Raise(() => OnSunrise, Crossed(from, to, 24.0, SunriseHour));
        Raise(() => OnSunset, Crossed(from, to, 24.0, SunsetHour));
    }

    /// <summary>How many of the points offset + k * step lie in (from, to].</summary>
    private static int Crossed(double from, double to, double step, double offset)
    {
        return (int)(Math.Floor((to - offset) / step) - Math.Floor((from - offset) / step));
    }

    private static void Raise(Func<Action> handler, int times)
    {
        for (int i = 0; i < times; i++)
        {
            handler()?.Invoke();
        }
    }
}
