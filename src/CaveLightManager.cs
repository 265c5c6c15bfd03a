/*
 * Fades the main directional light toward a target intensity each frame; UpdateLighting picks the
 * target from three named presets, with the default captured from the light in Awake.
 */
using UnityEngine;

public class CaveLightManager : MonoBehaviour
{
    public Light mainDirectionalLight;

    public float fadeSpeed;

    /// <summary>
    /// lightDefault is read from the light; Dark and Bright are set in the inspector.
    /// </summary>
    private float lightDefault;
    public float lightBright, lightDark;

    public float targetLight;

    private void Awake()
    {
        lightDefault = mainDirectionalLight.intensity;
        targetLight = lightDefault;
    }

    private void Update()
    {
        if (mainDirectionalLight.intensity != targetLight)
        {
            // Lerp by fadeSpeed × deltaTime closes a fixed share of the gap each frame: fadeSpeed
            // 2 at 0.016 s closes about 3%.
            mainDirectionalLight.intensity = Mathf.Lerp(mainDirectionalLight.intensity, targetLight, fadeSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Any other string leaves the target unchanged.
    /// </summary>
    public void UpdateLighting(string s)
    {
        if (s == "LightDefault")
        {
            targetLight = lightDefault;
        }
        else if (s == "LightDark")
        {
            targetLight = lightDark;
        }
        else if (s == "LightBright")
        {
            targetLight = lightBright;
        }
    }
}
