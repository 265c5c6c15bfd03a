/*
 * Drives the low-health screen effects: chromatic aberration, color-grading saturation and a red
 * overlay, all evaluated from one smoothed intensity. The first instance copies the profile asset
 * onto the main camera's post-processing behaviour and re-initialises after each valid scene load.
 * Update eases the intensity toward the value mapped from the player's HP and reapplies the
 * effects when it moves. The copied profile is static, and the owning instance destroys it in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HealthFX : MonoBehaviour
{
    public Image redOverlayImage;
    public Gradient redOverlayColor;
    public PostProcessingProfile profile;
    public AnimationCurve abberationAmount;
    public AnimationCurve saturationAmount;
    public Vector2 lowHealthRange = new Vector2(0f, 40f);

    static HealthFX instance;
    static PostProcessingProfile postProcessingProfile;
    
    public float animSpeed = 1f;

    float hpFloat;
    float hpTarget;

    void Awake()
    {
        // Later instances return here and never subscribe, so scene loads are handled by the first
        // instance alone.
        if (instance)
            return;

        instance = this;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    void OnDestroy()
    {
        // Only the owning instance releases the shared profile and unsubscribes.
        if (instance != this)
            return;

        if (postProcessingProfile)
        {
            Destroy(postProcessingProfile);
            postProcessingProfile = null;
        }

        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        instance = null;
    }

    void Start()
    {
        Initialise();
    }

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (SaveManager.SceneIsValid(arg0.buildIndex, true))
        {
            Initialise();
        }
    }

    void Initialise()
    {
        if (!postProcessingProfile)
        {
            var mainCamera = NamedSingleton.namedSingletons["Main Camera New"].Item1;
            var postProcessingBehaviour = mainCamera.GetComponent<PostProcessingBehaviour>();
            // Instantiate makes a runtime copy, so the changes below do not alter the profile
            // asset.
            postProcessingBehaviour.profile = postProcessingProfile = Instantiate(profile);
        }

        hpTarget = 0f;
        UpdateTarget();
        // Snapping to the computed value skips the easing, so the effects start at the current
        // health level.
        hpTarget = hpFloat;

        UpdateEffects();
    }

    void UpdateTarget()
    {
        // The range is reversed, so intensity rises as HP falls. With the default 0 to 40, HP 40
        // or more gives 0, HP 20 gives 0.5 and HP 0 gives 1, clamped.
        hpFloat = Mathf.InverseLerp(lowHealthRange.y, lowHealthRange.x, Singleton<Player>.Instance.health.HP);
        // The smoothed intensity moves by at most animSpeed per second toward hpFloat.
        hpTarget = Mathf.MoveTowards(hpTarget, hpFloat, animSpeed * Time.deltaTime);
    }

    private void Update()
    {
        float last = hpTarget;
        UpdateTarget();
        // Effects are reapplied whenever the smoothed value moved, the step that reaches it too.
        if (hpTarget != last)
        {
            UpdateEffects();
        }
    }

    void UpdateEffects()
    {
        // Each settings block is read, changed and assigned back so that the model receives the
        // change.
        var aberrationSettings = postProcessingProfile.chromaticAberration.settings;
        aberrationSettings.intensity = abberationAmount.Evaluate(hpTarget);
        postProcessingProfile.chromaticAberration.settings = aberrationSettings;

        var colorGrading = postProcessingProfile.colorGrading.settings;
        colorGrading.basic.saturation = saturationAmount.Evaluate(hpTarget);
        postProcessingProfile.colorGrading.settings = colorGrading;

        redOverlayImage.color = redOverlayColor.Evaluate(hpTarget);
    }
}
