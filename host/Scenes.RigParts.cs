using UnityEngine;

/// <summary>The island's stats manager and inventory HUD, which the test rigs hold too.</summary>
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

    /// <summary>The HUD's InventoryUI under the given parent, with its notice prefab (an inactive template beside it).</summary>
    public static InventoryUI Inventory(Transform hud)
    {
        InventoryUI inventory = Wire(Add<InventoryUI>("InventoryUI", hud));
        GameObject notice = new GameObject("Notification");
        notice.SetActive(false);
        notice.transform.SetParent(hud, false);
        notice.AddComponent<Animator>();
        inventory.notificationPrefab = Wire(notice.AddComponent<NotificationController>());
        return inventory;
    }
}
