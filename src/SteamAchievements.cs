using UnityEngine;
using Steamworks;

public class SteamAchievements : MonoBehaviour
{
    /// <summary>
    /// Only platform 0 unlocks anything, and other values return silently.
    /// </summary>
    public static int platform;
    static bool isAchiUnlocked = false;
        
    /// <summary>Use this to unlock an achievement by it's index in the stat manager's array</summary>
    /// <param name="_index">The index of the achievement in the stat manager's main array</param>
    public static void UnlockAchi(int _index)
    {
        if (!SteamManager.Initialized)
        {
        return;
        }

        // Reset on each call so an earlier result cannot block this one. It stays false if Steam
        // is not initialized.
        isAchiUnlocked = false;

        if (platform == 0)
        {
            // Reads the current state first, so an achievement that is already unlocked is neither
            // set nor stored again.
            TestSteamAchi(StatsManager._instance.AchievementDatabase.m_AchievementDatabase[_index].SteamID);
            if (!isAchiUnlocked)
            {
                SteamUserStats.SetAchievement(StatsManager._instance.AchievementDatabase.m_AchievementDatabase[_index].SteamID);
                SteamUserStats.StoreStats();
            }
        }
    }

    /// <summary>Sets isAchiUnlocked to true if the achievement is already unlocked</summary>
    /// <param name="_id">The string name in Steamworks for the achievement</param>
    private static void TestSteamAchi(string _id)
    {
    	if (!SteamManager.Initialized)
    	{
            return;
    	}

        bool tempBool;
        SteamUserStats.GetAchievement(_id, out tempBool);
        isAchiUnlocked = tempBool;
    }
}
