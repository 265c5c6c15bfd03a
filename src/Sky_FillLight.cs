/*
 * Tints and dims a fill light through the day. Every 0.2 seconds the sky's hour becomes a fraction
 * of a day, which selects a colour from the gradient and an intensity from the curve.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Sky_FillLight : MonoBehaviour
{
    private Light fillLight;
    public TOD_Sky skyDome;
    private float curDecimalTime;

    public Gradient lightColor;
    public AnimationCurve lightLevel;

    private void Awake()
    {
        SceneManager.sceneLoaded += LevelLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= LevelLoaded;
    }

    private void LevelLoaded(Scene s, LoadSceneMode mode)
    {
        // Refetches the sky from the parent after each scene load, in case the parent's component
        // changed.
        skyDome = transform.parent.gameObject.GetComponent<TOD_Sky>();
    }

    private void Start()
    {
        fillLight = gameObject.GetComponent<Light>();
        skyDome = transform.parent.gameObject.GetComponent<TOD_Sky>();
        InvokeRepeating("UpdateFillLight", 0, 0.2f);
    }

    private void UpdateFillLight()
    {
        // The hour divided by 24 gives 0 to 1; for example, hour 18 gives 0.75.
        curDecimalTime = skyDome.Cycle.Hour / 24f;
        fillLight.color = lightColor.Evaluate(curDecimalTime);
        fillLight.intensity = lightLevel.Evaluate(curDecimalTime);
    }
}
