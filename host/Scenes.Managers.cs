using UnityEngine;

/// <summary>The island's managers, as the gameplay scenes hold them.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The GameManager's object, kept across loads with it: the music player it hands to the ambience zones, the
    /// EnemyManager the zones and the garbage collection read, and the GarbageManager that collects when the player asks.
    /// </summary>
    private static void Managers(GameManager manager)
    {
        manager.carryOverPlayer = Add<TrackPlayer>("Carry Over Music", manager.transform);
        manager.carryOverPlayer.Reset();
        manager.gameObject.AddComponent<EnemyManager>();
        manager.gameObject.AddComponent<GarbageManager>();
    }

    /// <summary>The Quest_Manager with its log entry prefab, which each accepted quest copies into the quest log.</summary>
    private static void Quests()
    {
        GameObject entry = new GameObject("Quest Log Container");
        entry.SetActive(false);
        Quest_Manager quests = Add<Quest_Manager>("Quest_Manager");
        quests.m_QuestLogContainer = Wire(entry.AddComponent<Quest_Log_Container>()).gameObject;
        Wire(quests);
    }
}
