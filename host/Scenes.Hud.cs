using TMPro;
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
    public static Transform MainCameraNew()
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
    public static HealthFX HealthEffects(Transform hud)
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

    /// <summary>
    /// The inventory's counter and notice for each resource of the pouch, in the pouch's own order, which the pouch binds
    /// to by index when it starts: a count with its fill bar, and an inactive notice that shows "+n", "-n" and "Full of".
    /// </summary>
    private static void Counts(InventoryUI inventory, Player_ResourceManager pouch)
    {
        Transform counts = Ui<RectTransform>("Resources", inventory.transform).transform;
        Transform notices = Ui<RectTransform>("Resource Notices", inventory.transform).transform;
        inventory.resources = new Cost[pouch.resources.Length];
        inventory.notifications = new NotificationController[pouch.resources.Length];
        for (int i = 0; i < pouch.resources.Length; i++)
        {
            Scriptable_Resource resource = pouch.resources[i].resource;
            Image bar = Ui<Image>(resource.itemName.ToString(), counts);
            inventory.resources[i] = new Cost { resource = resource, container = bar, text = Ui<TextMeshProUGUI>("Count", bar.transform) };
            GameObject notice = new GameObject(resource.itemName.ToString(), typeof(RectTransform));
            notice.SetActive(false);
            notice.transform.SetParent(notices, false);
            notice.AddComponent<Animator>();
            inventory.notifications[i] = Wire(notice.AddComponent<NotificationController>());
            inventory.notifications[i].thisResource = resource.itemName;
        }
    }
}
