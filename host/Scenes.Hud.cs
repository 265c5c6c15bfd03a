using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>The level's main camera with the HUD under it, and the HUD's parts that read the camera or the pouch.</summary>
public static partial class Scenes
{
    /// <summary>
    /// Makes the level's main camera the "Main Camera New" of its prefab: the post-processing profile that the screenshot
    /// mode, HealthFX and the level's effects tune and swap, the depth of field the screenshot mode drives, and the
    /// NamedSingleton that keeps it across levels with the HUD under it (a later level's copy goes, HUD and all). Returns
    /// the HUD's object under it, where LoadLevel looks for the InventoryUI.
    /// </summary>
    private static Transform MainCameraNew()
    {
        GameObject cam = GameObject.Find("Main Camera");
        cam.name = "Main Camera New";
        cam.AddComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        cam.AddComponent<DepthOfFieldEffect>();
        cam.AddComponent<NamedSingleton>();
        Transform hud = new GameObject("HUD").transform;
        hud.SetParent(cam.transform, false);
        return hud;
    }

    /// <summary>
    /// The HUD's low-health effects: a red overlay that deepens, and the main camera's colour that drains and splits, as
    /// health falls through its low range.
    /// </summary>
    private static HealthFX HealthEffects(Transform hud)
    {
        HealthFX fx = Add<HealthFX>("HealthFX", hud);
        fx.redOverlayImage = Ui<Image>("RedOverlay", fx.transform);
        fx.redOverlayColor = new Gradient();
        fx.redOverlayColor.SetKeys(new[] { new GradientColorKey(Color.red, 0f) }, new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.5f, 1f) });
        fx.profile = hud.parent.GetComponent<PostProcessingBehaviour>().profile;
        fx.abberationAmount = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        fx.saturationAmount = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        return fx;
    }
}
