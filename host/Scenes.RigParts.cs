using TMPro;
using UnityEngine;

/// <summary>The island's stats manager, inventory HUD, location title and damage numbers, which the test rigs hold too.</summary>
public static partial class Scenes
{
    /// <summary>The StatsManager with the stats and achievement databases (Resources/DataBases).</summary>
    public static StatsManager Stats()
    {
        StatsManager stats = Add<StatsManager>("StatsManager");
        Set(stats, "m_StatsDB", Resources.Load<StatsDatabase>("DataBases/Stats"));
        Set(stats, "achievementDatabase", Resources.Load<AchievementDatabase>("DataBases/Achievements"));
        return stats;
    }

    /// <summary>The HUD's InventoryUI under the given parent, scaled by the UI scale, with its notice prefab (an inactive template beside it).</summary>
    public static InventoryUI Inventory(Transform hud)
    {
        InventoryUI inventory = Wire(Ui<InventoryUI>("InventoryUI", hud));
        inventory.gameObject.AddComponent<UIScaler>();
        GameObject notice = new GameObject("Notification");
        notice.SetActive(false);
        notice.transform.SetParent(hud, false);
        notice.AddComponent<Animator>();
        inventory.notificationPrefab = Wire(notice.AddComponent<NotificationController>());
        return inventory;
    }

    /// <summary>The HUD's location title under the given parent: the text an area's title zone writes, animated in.</summary>
    public static TextMeshProUGUI LocationTitle(Transform canvas)
    {
        TextMeshProUGUI title = Ui<TextMeshProUGUI>("LocationTitle", canvas);
        LocationTitleController titles = title.gameObject.AddComponent<LocationTitleController>();
        titles.textMesh = title;
        titles.textAnimator = title.gameObject.AddComponent<Febucci.UI.TextAnimatorPlayer>();
        return title;
    }

    /// <summary>The damage numbers on the main canvas, with the number prefab (an inactive template) for hits and blocks.</summary>
    public static UI_HitDamageDisplay DamageNumbers()
    {
        UI_HitDamageDisplay numbers = Ui<UI_HitDamageDisplay>("UI_HitDamageDisplay", GameObject.Find("MainCanvas").transform);
        Transform prefabs = Prefabs(null);
        GameObject number = Ui<UI_DamageNumberDisplay>("DamageNumber", prefabs).gameObject;
        Ui<TextMeshProUGUI>("Text", number.transform);
        numbers.numberPrefab = numbers.blockPrefab = number;
        return numbers;
    }
}
