/*
 * ScriptableObject asset, created from the DataBases menu, that holds the list of Achievement
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "DataBases/AchievementsDB", fileName = "Achievements Database")]
public class AchievementDatabase : ScriptableObject
{
    public List<Achievement> m_AchievementDatabase;
}
