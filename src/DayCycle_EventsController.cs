/*
 * Drives time-of-day effects from the sky dome's clock: bloom intensity, sun light intensity and
 * wind. Each frame, Update reads the hour and lets CheckForBloomFrames pick the current bloom
 * window and curve. It then maps the current time's place in that window to a bloom value, and
 * runs the morning or afternoon light curve and the wind check. TOD_Time hour and minute events
 * also call UpdateWind and UpdateByMinute, which start and stop repeating light updates. Bloom
 * settings are edited on a held copy and written back to the camera's post-processing profile
 * after each change.
 */
using GarneZo.Audio;
using System;
using UnityEngine;
using UnityEngine.PostProcessing;


public class DayCycle_EventsController : MonoBehaviour
{
    /// <summary>
    /// Copy of the profile's bloom settings. A change takes effect only when the whole settings
    /// value is assigned back to postProcessing.bloom.settings, as each bloom method does.
    /// </summary>
    private BloomModel.Settings bloomSettings;

    public float lightUpdateTick = 0.1f;

    [Range(0, 100)] public int fogChance = 20;
    public Vector2 fogTimeframe = new Vector2(1, 8);
    public float fogUpdateTick = 0.1f;
    public TOD_Sky skyDome;
    private float timeHour;
    public AnimationCurve fogAmount;
    private bool fogOn;

    /// <summary>
    /// Compared with a roll from 0 to 99. A value of 20 makes 20 of the 100 rolls windy, 0 never
    /// does and 100 always does.
    /// </summary>
    [Range(0, 100)] public int windyChance = 20;
    /// <summary>
    /// Hours, with both ends excluded for starting wind, so the default 0 to 24 window never starts
    /// at hour exactly 0.
    /// </summary>
    public Vector2 windTimeframe = new Vector2(0, 24);
    public float windyAmount = .3f;
    public float windVolume = .5f;
    public WindZone windZone;
    public ParticleSystem windyParticles;
    public ParticleSystem regularParticles;
    /// <summary>
    /// Wind strength that is restored when the wind window ends.
    /// </summary>
    private float normalWind = .15f;

    /// <summary>
    /// Light windows are in hours and are tested with strict comparisons against
    /// skyDome.Cycle.Hour.
    /// </summary>
    public Vector2 morningLightTimeframe = new Vector2(5, 8);
    public Vector2 afternoonLightTimeframe = new Vector2(16, 19);

    public Vector2 morningBloomTimeframe = new Vector2(5, 9.5f);
    public Vector2 afternoonBloomTimeframe = new Vector2(15, 19);
    public Vector2 nightBloomTimeframe = new Vector2(19, 5);

    private bool windOn;
    public AnimationCurve morningLightIntensity;
    public AnimationCurve afternoonLightIntensity;
    public bool morningLight;
    public bool afternoonLight;

    /// <summary>
    /// TimeData arguments follow AdjustTimeToCurrent's order: year, month, day, hour. Only hour and
    /// day are read from these. The night end has day 1, so that window closes the next morning.
    /// </summary>
    public TimeData[] morningBloomTime = { new TimeData(0, 0, 0, 5), new TimeData(0, 0, 0, 9.5f) };
    public TimeData[] afternoonBloomTime = { new TimeData(0, 0, 0, 15), new TimeData(0, 0, 0, 19) };
    public TimeData[] nightBloomTime = { new TimeData(0, 0, 0, 19), new TimeData(0, 0, 1, 5) };
    /// <summary>
    /// The current bloom window as two absolute times, rebuilt by AdjustTimeToCurrent. Update reads
    /// entries 0 and 1 every frame, so the array must keep two entries.
    /// </summary>
    public TimeData[] bloomTimeFrames = new TimeData[2];
    public AnimationCurve morningBloomIntensity;
    public AnimationCurve afternoonBloomIntensity;
    public AnimationCurve nightBloomIntensity;

    private bool morningBloom;
    private bool afternoonBloom;

    public AnimationCurve audioFadeCurve;

    /// <summary>
    /// The curve Update samples. CheckForBloomFrames swaps it whenever a different window matches.
    /// </summary>
    public AnimationCurve currentBloomCurve;
    PostProcessingProfile postProcessing;

    void Start()
    {
       // Needs an object registered under "Main Camera New" that carries a
       // PostProcessingBehaviour. The dictionary indexer throws when the name is absent.
       postProcessing = NamedSingleton.namedSingletons["Main Camera New"].Item1.GetComponent<PostProcessingBehaviour>().profile;
        bloomSettings = postProcessing.bloom.settings;

        // The regular particles play by default, and the wind code swaps them with the windy ones.
        if(regularParticles)
        regularParticles.Play();
    }

    private void OnEnable()
    {
        // Subscribed on each enable and removed in OnDisable, so a disabled controller gets no
        // clock callbacks.
        TOD_Time.OnHour += UpdateWind;
        TOD_Time.OnMinute += UpdateByMinute;
        // Seeds bloomTimeFrames with the night window, so Update has a range before any other
        // window matches.
        AdjustTimeToCurrent(nightBloomTime[0], nightBloomTime[1]);
    }

    private void OnDisable()
    {
        TOD_Time.OnHour -= UpdateWind;
        TOD_Time.OnMinute -= UpdateByMinute;
    }

    void Update()
    {
        // Cached here so UpdateByMinute, UpdateWind and the light methods, which read timeHour,
        // all see this frame's hour.
        timeHour = skyDome.Cycle.Hour;
        CheckForBloomFrames();

        // InverseLerp clamps to 0..1. A time halfway through the window gives t 0.5. After a
        // window ends, and before another matches, t stays at 1 and the curve's last value holds.
        float t = Mathf.InverseLerp(bloomTimeFrames[0].timeInDays, bloomTimeFrames[1].timeInDays, TimeData.currentTime.timeInDays);
        bloomSettings.bloom.intensity = currentBloomCurve.Evaluate(t);
        postProcessing.bloom.settings = bloomSettings;

        // Light curves are also applied here every frame, besides the repeating invokes started by
        // UpdateByMinute.
        if (timeHour > morningLightTimeframe.x && timeHour < morningLightTimeframe.y)
            UpdateMorningLight();
        else
        if (timeHour > afternoonLightTimeframe.x && timeHour < afternoonLightTimeframe.y)
            UpdateAfternoonLight();


        // Called every frame inside the window. The windOn flag keeps the weather roll to once per
        // entry into the window.
        if (timeHour > windTimeframe.x && timeHour < windTimeframe.y)
            UpdateWind();
    }

    private void UpdateByMinute()
    {
        // On entering the morning window, UpdateMorningLight starts repeating every
        // lightUpdateTick seconds. The flag stops each minute's callback from stacking another
        // invoke.
        if (!morningLight && timeHour > morningLightTimeframe.x && timeHour < morningLightTimeframe.y)
        {
            morningLight = true;
            InvokeRepeating(nameof(UpdateMorningLight), 0, lightUpdateTick);
        }
        else
        if ((morningLight && (timeHour < morningLightTimeframe.x) || timeHour > morningLightTimeframe.y))
        {
            morningLight = false;
            CancelInvoke(nameof(UpdateMorningLight));
        }

        // The same start and stop logic for the afternoon light window.
        if (!afternoonLight && timeHour > afternoonLightTimeframe.x && timeHour < afternoonLightTimeframe.y)
        {
            afternoonLight = true;
            InvokeRepeating(nameof(UpdateAfternoonLight), 0, lightUpdateTick);
        }
        else
        if ((afternoonLight && (timeHour < afternoonLightTimeframe.x) || timeHour > afternoonLightTimeframe.y))
        {
            afternoonLight = false;
            CancelInvoke(nameof(UpdateAfternoonLight));
        }
    }

    void UpdateFog()
    {
    }

    void UpdateWind()
    {
        if (!windOn && timeHour > windTimeframe.x && timeHour < windTimeframe.y)
        {
            windOn = true;
            // The integer overload of Random.Range excludes its maximum, so the roll is 0 to 99.
            int roll = UnityEngine.Random.Range(0, 100);
            if (windyChance > roll)
            {
                // Ambience and particles change only when those objects exist. windZone must be
                // assigned for a windy roll.
                if(AmbienceZone.defaultZone)
                    AmbienceZone.defaultZone.SetWindVolume(windVolume, 20);
                windZone.windMain = windyAmount;
                if(windyParticles)
                {
                    windyParticles.Play();
                    regularParticles.Stop();
                }
            }
        }
        else
        if((windOn && (timeHour < windTimeframe.x) || timeHour >= windTimeframe.y))
        {
            // Leaving the window clears the flag so the next entry rolls again, and wind strength
            // returns to normalWind.
            windOn = false;
            if (AmbienceZone.defaultZone)
                AmbienceZone.defaultZone.SetWindVolume(windVolume, 20);
            if (windZone)
                windZone.windMain = normalWind;
            if(windyParticles)
            {
                regularParticles.Play();
                windyParticles.Stop();
            }
        }
    }

    void UpdateMorningLight()
    {
        // Example: with a 5 to 8 window at hour 6.5, t is 0.5 and the curve's midpoint sets the
        // light intensity.
        float t = Mathf.InverseLerp(morningLightTimeframe.x, morningLightTimeframe.y, timeHour);
        skyDome.Day.LightIntensity = morningLightIntensity.Evaluate(t);
    }

    void UpdateAfternoonLight()
    {
        float t = Mathf.InverseLerp(afternoonLightTimeframe.x, afternoonLightTimeframe.y, timeHour);
        skyDome.Day.LightIntensity = afternoonLightIntensity.Evaluate(t);
    }

    void UpdateMorningBloom()
    {
        // Same mapping as the light methods: hour position within the bloom window, sampled on
        // that window's curve and written back to the profile.
        float t = Mathf.InverseLerp(morningBloomTimeframe.x, morningBloomTimeframe.y, timeHour);
        
        bloomSettings.bloom.intensity = morningBloomIntensity.Evaluate(t);
        postProcessing.bloom.settings = bloomSettings;
    }

    void UpdateAfternoonBloom()
    {
        float t = Mathf.InverseLerp(afternoonBloomTimeframe.x, afternoonBloomTimeframe.y, timeHour);
        bloomSettings.bloom.intensity = afternoonBloomIntensity.Evaluate(t);
        postProcessing.bloom.settings = bloomSettings;
    }

    void UpdateNightBloom()
    {
        // Uses the absolute times in bloomTimeFrames because the night window crosses midnight,
        // where hours alone cannot order the start and end.
        float t = Mathf.InverseLerp(bloomTimeFrames[0].timeInDays, bloomTimeFrames[1].timeInDays, TimeData.currentTime.timeInDays);
        bloomSettings.bloom.intensity = nightBloomIntensity.Evaluate(t);
        postProcessing.bloom.settings = bloomSettings;
    }

    /// <summary>
    /// Tests morning, then afternoon, then night, and the first match wins. Night matches after
    /// hour 19, and with midNightCheck also before 5. When nothing matches, for example at 12:00,
    /// the window and curve stay as they were.
    /// </summary>
    public void CheckForBloomFrames(bool midNightCheck = false)
    {
        if(WithinTimeFrame(morningBloomTime[0], morningBloomTime[1]))
        {
            AdjustTimeToCurrent(morningBloomTime[0], morningBloomTime[1]);
            currentBloomCurve = morningBloomIntensity;
        }
        else
        if(WithinTimeFrame(afternoonBloomTime[0], afternoonBloomTime[1]))
        {
            AdjustTimeToCurrent(afternoonBloomTime[0], afternoonBloomTime[1]);
            currentBloomCurve = afternoonBloomIntensity;
        }
        else
        if ((midNightCheck && WithinTimeFrame(nightBloomTime[0], nightBloomTime[1], and:false))
            || TimeData.currentTime.hour > nightBloomTime[0].hour)
        {
            AdjustTimeToCurrent(nightBloomTime[0], nightBloomTime[1]);
            currentBloomCurve = nightBloomIntensity;
        }
    }

    /// <summary>
    /// Builds the window on today's date and offsets the end by end.day. On day 10, the night
    /// window becomes day 10 hour 19 to day 11 hour 5.
    /// </summary>
    void AdjustTimeToCurrent(TimeData start, TimeData end)
    {
        TimeData data = TimeData.currentTime;
        bloomTimeFrames[0] = new TimeData(data.year, data.month, data.day, start.hour);
        bloomTimeFrames[1] = new TimeData(data.year, data.month, data.day + end.day, end.hour);
    }

    /// <summary>
    /// With and true, the hour must lie strictly between start and end. With false, either side
    /// counts, for windows that wrap midnight: with 19 to 5, hour 2 passes because 2 is below 5.
    /// </summary>
    bool WithinTimeFrame(TimeData start, TimeData end, bool and = true)
    {
        TimeData currentTime = TimeData.currentTime;
        if (and)
        {
            return currentTime.hour > start.hour &&
                currentTime.hour < end.hour;
        }

        return currentTime.hour > start.hour ||
            currentTime.hour < end.hour;
    }
}
