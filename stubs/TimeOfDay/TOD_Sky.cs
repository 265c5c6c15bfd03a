// Stand-in for Time of Day (TOD_Sky): the sky's date and time and its light settings; nothing is drawn.
using System;
using UnityEngine;

/// <summary>The date and time of the sky.</summary>
[Serializable]
public class TOD_CycleParameters
{
    /// <summary>Hour of the day, 0 to 24.</summary>
    public float Hour = 12f;

    public int Day = 15;

    public int Month = 6;

    public int Year = 2000;

    /// <summary>The fields as one date, each clamped to its range; setting it writes them back.</summary>
    public DateTime DateTime
    {
        get
        {
            int year = Mathf.Clamp(Year, 1, 9998);
            int month = Mathf.Clamp(Month, 1, 12);
            int day = Mathf.Clamp(Day, 1, DateTime.DaysInMonth(year, month));
            return new DateTime(year, month, day).AddHours(Mathf.Clamp(Hour, 0f, 24f));
        }
        set
        {
            Year = value.Year;
            Month = value.Month;
            Day = value.Day;
            Hour = (float)value.TimeOfDay.TotalHours;
        }
    }
}

/// <summary>Settings of the sky by day.</summary>
[Serializable]
public class TOD_DayParameters
{
    public float LightIntensity = 1f;
}

/// <summary>Settings of the sky's light.</summary>
[Serializable]
public class TOD_LightParameters
{
    /// <summary>Seconds between light updates.</summary>
    public float UpdateInterval = 0f;
}

/// <summary>The sky dome: its cycle (date and time), day and light settings, and its child components.</summary>
public class TOD_Sky : MonoBehaviour
{
    public TOD_CycleParameters Cycle = new TOD_CycleParameters();

    public TOD_DayParameters Day = new TOD_DayParameters();

    public TOD_LightParameters Light = new TOD_LightParameters();

    public TOD_Components Components => GetComponent<TOD_Components>();
}
