/*
 * Drives the water material's lighting floats and a reflection probe's intensity from the sky
 * cycle's hour. During the morning and afternoon windows, a repeating invoke samples the matching
 * curves every updateTick seconds; outside them, the values stay as last set. After a scene load,
 * Update applies fixed day or night values once. The component disables itself while its renderer
 * is off screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// <para>Based off Totally Obsessed Daylight Cycle's controller, at pre determined times of day</para>
/// <para>interpolation of values are made by time and fed into the water shader shine through reduce fps costs to update the water colour</para>
/// </summary>
public class WaterController : MonoBehaviour
{
    public TOD_Sky skyDome;
    public ReflectionProbe probe;

    public float updateTick = 1f;

    public float morningStart = 5f;
    public float morningEnd = 8f;
    public float afternoonStart = 16f;
    public float afternoonEnd = 19f;

    /// <summary>
    /// Read each frame in Update; the invoked methods use it to find their place in the window.
    /// </summary>
    private float timeHour;
    private float probeIntensity;

    //cache for water colour
    private Material waterMat;

    //morning colour control
    public AnimationCurve morningDepthStrength;
    public AnimationCurve morningSurfaceLight;
    public AnimationCurve morningRIntensity;
    public AnimationCurve morningGIntensity;
    public AnimationCurve morningBTint;
    public AnimationCurve morningProbeIntensity;
    public AnimationCurve morningFoamIntensitty;

    //afternoon colour control
    public AnimationCurve afternoonSurfaceLight;
    public AnimationCurve afternoonRIntensity;
    public AnimationCurve afternoonGIntensity;
    public AnimationCurve afternoonBTint;
    public AnimationCurve afternoonProbeIntensity;
    public AnimationCurve afternoonFoamIntensity;

    /// <summary>
    /// These flags are set by the invoked methods themselves, so Update keeps starting the
    /// repeating invoke until the first call has run. They are cleared when the hour leaves the
    /// window or the renderer goes off screen, so the invoke can start again.
    /// </summary>
    private bool morningUpdating;
    private bool afternoonUpdating;
    private bool reloadWaterColour;

    private void Awake()
    {
        // Paired with the removal in OnDestroy, so the static sceneLoaded event does not keep
        // calling a destroyed controller.
        SceneManager.sceneLoaded += LevelLoad;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= LevelLoad;
    }

    /// <summary>
    /// The inspector's skyDome is replaced by the GameManager's, so a GameManager instance must
    /// exist by the time Start runs.
    /// </summary>
    void Start()
    {
        //cache sky and water mat
        skyDome = Singleton<GameManager>.Instance.skyDome;
        // Renderer.material gives this renderer its own material instance, so the colour changes
        // do not alter the shared asset.
        waterMat = GetComponent<Renderer>().material;

        if (!probe)
        {
            probe = FindObjectOfType<ReflectionProbe>();
        }
    }

    private void LevelLoad(Scene s, LoadSceneMode mode)
    {
        reloadWaterColour = true;
    }

    void Update()
    {
        TimeData currTime = TimeData.currentTime;
        // The windows use the sky cycle's hour, while the reload below uses TimeData.currentTime's
        // hour.
        timeHour = skyDome.Cycle.Hour;

        if (timeHour > morningStart && timeHour < morningEnd)
        {
            if (!morningUpdating)
                InvokeRepeating("UpdateMorningWater", 0f, updateTick);
        }
        else
        {
            morningUpdating = false;
            CancelInvoke("UpdateMorningWater");
        }

        if (timeHour > afternoonStart && timeHour < afternoonEnd)
        {
            if (!afternoonUpdating)
                InvokeRepeating("UpdateAfternoonWater", 0f, updateTick);
        }
        else
        {
            afternoonUpdating = false;
            CancelInvoke("UpdateAfternoonWater");
        }

        if (reloadWaterColour)
        {
            // Hours strictly between the windows (8 to 16 by default) get the morning curves' end
            // values, and hours past 19 or before 5 get the afternoon curves' end values. Inside a
            // window nothing is set here, because the running invoke covers it; the flag is
            // cleared either way.
            if (currTime.hour > morningEnd && currTime.hour < afternoonStart)
            {
                SetDayWater();
            }
            else if (currTime.hour > afternoonEnd || currTime.hour < morningStart)
            {
                SetNightWater();
            }

            reloadWaterColour = false;
        }
    }

    //morning update

    private void UpdateMorningWater()
    {
        morningUpdating = true;

        // InverseLerp maps the window to 0..1 and clamps beyond its ends: with the defaults 5 and
        // 8, hour 6.5 gives 0.5.
        float tick = Mathf.InverseLerp(morningStart, morningEnd, timeHour);

        waterMat.SetFloat("_DepthColorStrength", morningDepthStrength.Evaluate(tick));
        waterMat.SetFloat("_LightIntensity", morningSurfaceLight.Evaluate(tick));

        waterMat.SetFloat("_LightRIntensity", morningRIntensity.Evaluate(tick));
        waterMat.SetFloat("_LightGIntensity", morningGIntensity.Evaluate(tick));
        waterMat.SetFloat("_LightBTint", morningBTint.Evaluate(tick));

        waterMat.SetFloat("_EdgeFoamLightIntensity", morningFoamIntensitty.Evaluate(tick));
        probe.intensity = morningProbeIntensity.Evaluate(tick);
    }

    private void UpdateAfternoonWater()
    {
        afternoonUpdating = true;
        float tick = Mathf.InverseLerp(afternoonStart, afternoonEnd, timeHour);

        waterMat.SetFloat("_LightIntensity", afternoonSurfaceLight.Evaluate(tick));

        waterMat.SetFloat("_LightRIntensity", afternoonRIntensity.Evaluate(tick));
        waterMat.SetFloat("_LightGIntensity", afternoonGIntensity.Evaluate(tick));
        waterMat.SetFloat("_LightBTint", afternoonBTint.Evaluate(tick));

        waterMat.SetFloat("_EdgeFoamLightIntensity", afternoonFoamIntensity.Evaluate(tick));
        probe.intensity = afternoonProbeIntensity.Evaluate(tick);
    }

    private void SetDayWater()
    {
        waterMat.SetFloat("_DepthColorStrength", morningDepthStrength.Evaluate(1));
        waterMat.SetFloat("_LightIntensity", morningSurfaceLight.Evaluate(1));

        waterMat.SetFloat("_LightRIntensity", morningRIntensity.Evaluate(1));
        waterMat.SetFloat("_LightGIntensity", morningGIntensity.Evaluate(1));
        waterMat.SetFloat("_LightBTint", morningBTint.Evaluate(1));

        waterMat.SetFloat("_EdgeFoamLightIntensity", morningFoamIntensitty.Evaluate(1));
        probe.intensity = morningProbeIntensity.Evaluate(1);
    }

    private void SetNightWater()
    {
        // There is no afternoon curve for _DepthColorStrength, so that property keeps its last
        // value at night.
        waterMat.SetFloat("_LightIntensity", afternoonSurfaceLight.Evaluate(1));

        waterMat.SetFloat("_LightRIntensity", afternoonRIntensity.Evaluate(1));
        waterMat.SetFloat("_LightGIntensity", afternoonGIntensity.Evaluate(1));
        waterMat.SetFloat("_LightBTint", afternoonBTint.Evaluate(1));

        waterMat.SetFloat("_EdgeFoamLightIntensity", afternoonFoamIntensity.Evaluate(1));
        probe.intensity = afternoonProbeIntensity.Evaluate(1);
    }

    //visible optimisation --

    private void OnBecameVisible()
    {
        enabled = true;
    }

    private void OnBecameInvisible()
    {
        // Disabling stops Update. Cancelling every invoke and clearing both flags lets Update
        // restart the window invokes once the renderer is visible again.
        enabled = false;
        CancelInvoke();
        morningUpdating = false;
        afternoonUpdating = false;
    }

}
