using UnityEngine;

/// <summary>The island's stats manager, which the test rigs hold too.</summary>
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
}
