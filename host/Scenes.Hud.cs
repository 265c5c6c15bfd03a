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
}
