// Stand-in for Steamworks.NET (Steamworks): a signed-in local user whose stats and achievements live in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>A Steam user id.</summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    /// <summary>The signed-in user.</summary>
    public static class SteamUser
    {
        /// <summary>The fixed id of the local test user (an individual account id in the public universe).</summary>
        private const ulong LocalUserId = 76561197960287930UL;

        public static CSteamID GetSteamID()
        {
            return new CSteamID(LocalUserId);
        }
    }

    /// <summary>
    /// The user's stats and achievements, kept in memory: a stat never set reads 0 and an achievement
    /// never set reads locked. Nothing changes unless the game sets it.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        static SteamUserStats()
        {
            Engine.RegisterReset(() =>
            {
                intStats.Clear();
                floatStats.Clear();
                achievements.Clear();
            });
        }

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            intStats.TryGetValue(pchName, out pData);
            return pchName != null;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            floatStats.TryGetValue(pchName, out pData);
            return pchName != null;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (pchName == null)
            {
                return false;
            }
            intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (pchName == null)
            {
                return false;
            }
            floatStats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = pchName != null && achievements.Contains(pchName);
            return pchName != null;
        }

        public static bool SetAchievement(string pchName)
        {
            if (pchName == null)
            {
                return false;
            }
            achievements.Add(pchName);
            return true;
        }

        /// <summary>Shows progress; as Steam answers, false once unlocked or when the progress is already full.</summary>
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            return pchName != null && !achievements.Contains(pchName) && nCurProgress < nMaxProgress;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }

    /// <summary>The Steam overlay's screenshots; none is taken here.</summary>
    public static class SteamScreenshots
    {
        public static void TriggerScreenshot()
        {
        }
    }
}
