/*
 * Keeps named integer stats in a ScriptableObject asset, mirrors them to Steam user stats, and
 * unlocks achievements or reports their progress as values grow. Game code raises
 * EventHandler.AddStat. AddStat uses the given name, or derives name and amount from a prefix
 * (swimming time, play time, all fish caught), and joins prefix and name into a tag. StatAdded
 * then writes the new total to Steam before updating the local copy and calling TestAchievements.
 * Start loads stats from Steam before achievements, because step progress is rebuilt from the
 * local stat amounts, and the static current achievement fields carry state from TestAchievements
 * into UnlockAchievement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using Steamworks;
using System.Linq;


/// <summary>
/// One stat: the tag is the exact name passed to Steam's GetStat and SetStat, and the amount is the
/// local running total.
/// </summary>
[Serializable]
public class GameStat
{
    public string statTag;
    public int statAmount;
}


/// <summary>
/// StatAdded ignores any tag not already listed in m_Stats, so a new stat has to be added to this
/// asset first.
/// </summary>
[CreateAssetMenu(fileName = "Stats Database", menuName = "DataBases/StatsDB")]
public class StatsDatabase : ScriptableObject
{
    public List<GameStat> m_Stats = new List<GameStat>();
}


    [DisallowMultipleComponent]
    public class StatsManager : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set by the first instance to wake. HandleSingleton never replaces or destroys it, and later
    /// copies only skip event subscription.
    /// </summary>
    public static StatsManager _instance;
    /// <summary>
    /// Prefixes are matched with Contains when filtering and are joined to a name with a space in
    /// FullValue, so with the default value a resource named Wood is stored under "Resource: Wood".
    /// </summary>
    [SerializeField] private string resourcePrefix = "Resource:";
    public string ResourcePrefix { get { return resourcePrefix; } }
    /// <summary>
    /// Swimming, play time and each fish caught are whole tags rather than prefixes: SetValue
    /// returns them unchanged, and FullValue keeps a name that equals its prefix as it is.
    /// </summary>
    [SerializeField] private string swimmingPrefix = "Swimming";
    public string SwimmingPrefix { get { return swimmingPrefix; } }
    [SerializeField] private string foodPrefix = "Food:";
    public string FoodPrefix { get { return foodPrefix; } }
    [SerializeField] private string cropPrefix = "Crop:";
    public string CropPrefix { get { return cropPrefix; } }
    [SerializeField] private string enemyKilledPrefix = "Enemy Killed:";
    public string EnemyKilledPrefix { get { return enemyKilledPrefix; } }
    [SerializeField] private string playTimePrefix = "Play Time";
    public string PlayTimePrefix { get { return playTimePrefix; } }
    [SerializeField] private string eachFishCaughtPrefix = "Each Fish Caught";
    public string EachFishCaughtPrefix { get { return eachFishCaughtPrefix; } }
    [SerializeField] private string fishPrefix = "Fish:";
    public string FishPrefix { get { return fishPrefix; } }

    /// <summary>
    /// Reused result buffer for SortedStatsList. Each call clears it, so a list returned earlier
    /// changes under the caller.
    /// </summary>
    [SerializeField]
    private List<GameStat> sortedStat = new List<GameStat>();

    string space = " ";
    /// <summary>
    /// Time.time when the current swim began; zero means no swim is being timed.
    /// </summary>
    float starttimeswimming;
    float currentTime;
    float timeDif;
    string fullvalue;

    /// <summary>
    /// Time.time of the last play time write that added at least one minute. Shorter spans leave it
    /// unchanged, so their seconds keep accumulating.
    /// </summary>
    [SerializeField] float timeSinceLastSave;

    [SerializeField] private StatsDatabase m_StatsDB;


    #endregion

    /// <summary>
    /// Returns copies of the stats whose tag contains objname. For "Other" it returns those
    /// carrying none of the resource, food, crop, enemy killed or fish prefixes, which with the
    /// default values includes swimming and play time. A null or empty name gives an empty list.
    /// </summary>
    public List<GameStat> SortedStatsList(string objname)
    {
        sortedStat.Clear();
        sortedStat.TrimExcess();

        if (!string.IsNullOrEmpty(objname))
        {
            foreach (var stat in m_StatsDB.m_Stats)
            {
                if (objname.Equals("Other"))
                {
                    if (!stat.statTag.Contains(resourcePrefix) && !stat.statTag.Contains(foodPrefix) && !stat.statTag.Contains(cropPrefix) && !stat.statTag.Contains(enemyKilledPrefix) && !stat.statTag.Contains(fishPrefix))
                    {
                        // Copies are added, so editing the result does not change the database.
                        sortedStat.Add(NewStat(stat.statTag, stat.statAmount));
                    }
                }
                else if (stat.statTag.Contains(objname))
                {
                    sortedStat.Add(NewStat(stat.statTag, stat.statAmount));
                }
            }
        }

        return sortedStat;
    }

    public GameStat NewStat(string newStatTag, int newStatAmount)
    {
        return new GameStat { statTag = newStatTag, statAmount = newStatAmount };
    }

    #region Achievements Variables
    /// <summary>
    /// The position of an achievement in this list is the index passed to
    /// SteamAchievements.UnlockAchi.
    /// </summary>
    [SerializeField] private AchievementDatabase achievementDatabase;
    public AchievementDatabase AchievementDatabase { get { return achievementDatabase; } }
    #endregion

    #region Load/Save

    /// <summary>
    /// Only the instance that became _instance hooks AddStat and scene changes, so a duplicate
    /// manager does not count stats twice.
    /// </summary>
    void Awake()
    {
        HandleSingleton();

        if (_instance == this)
        {
            EventHandler.AddStat += AddStat;
            SceneManager.activeSceneChanged += StoreStats;
        }
    }

    /// <summary>
    /// Flushes pending Steam stat changes every time the active scene changes.
    /// </summary>
    void StoreStats(Scene s1, Scene s2)
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
    }

    void HandleSingleton()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Replaces each local amount with Steam's value when Steam is running, the stats request
    /// succeeds and the tag exists there. Otherwise the amount from the asset stays.
    /// </summary>
    public void LoadStats()
    {
        // save any outstanding stuff (I don't believe the play time needs this, but it's harmless)
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }

        // reload all the stats
        foreach (var stat in m_StatsDB.m_Stats)
        {
            int newValue;
            if (SteamManager.Initialized && SteamUserStats.RequestCurrentStats() && SteamUserStats.GetStat(stat.statTag, out newValue))
            {
                stat.statAmount = newValue;
            }
        }
    }

    /// <summary>
    /// Rebuilds local unlock and step flags from Steam. An unlocked achievement marks every step
    /// reached. A locked one compares each step with the local amount of its stat, so LoadStats has
    /// to run first; for example, steps 10, 50 and 100 with a stat of 60 leave the first two
    /// reached.
    /// </summary>
    public void LoadAchievements()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }

        // load all the achievements
        foreach (var achievementReplaceMe in achievementDatabase.m_AchievementDatabase)
        {
            bool unlocked;
            if (SteamManager.Initialized && SteamUserStats.RequestCurrentStats() && SteamUserStats.GetAchievement(achievementReplaceMe.SteamID, out unlocked))
            { 
                // unlock the achievement if steam says it's unlocked
                if (unlocked)
                {
                    achievementReplaceMe.SetUnlocked();

                    // as we count steps separately, unlock all of them as well
                    if (achievementReplaceMe.StatSteps.Count > 0)
                    {
                        foreach (var step in achievementReplaceMe.StatSteps)
                        {
                            step.SetReached(true);
                        }
                    }
                }
                else if (achievementReplaceMe.StatSteps.Count > 0) // the achievement isn't unlocked, so we check which steps are complete
                {
                    foreach (var stat in StatsManager._instance.m_StatsDB.m_Stats)
                    {
                        if (stat.statTag.Equals(achievementReplaceMe.StatTag))
                        {
                            foreach (var step in achievementReplaceMe.StatSteps)
                            {
                                if (step.StepValue <= stat.statAmount)
                                    step.SetReached(true);
                                else
                                    step.SetReached(false);
                            }
                            // Only the first stat with a matching tag is used.
                            break;
                        }
                    }
                }
            }
        }

        // flush the achievement unlocks to Steam's servers
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// Folds elapsed play time in first through AddStat, then writes every local amount to Steam
    /// and stores them once.
    /// </summary>
    public void SaveStats()
    {
        // A null name with the play time prefix takes AddStat down the derived path, where
        // SetAmount performs the play time update itself.
        AddStat(null, 0, PlayTimePrefix);

        foreach (var stat in m_StatsDB.m_Stats)
        {
            if (SteamManager.Initialized)
            {
                if (SteamUserStats.RequestCurrentStats())
                {
                    SteamUserStats.SetStat(stat.statTag, stat.statAmount);
                }
            }
        }



        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
    }
    #endregion

    /// <summary>
    /// Stats must load before achievements, because step flags are rebuilt from the local amounts.
    /// </summary>
    void Start()
    {
        if (SteamManager.Initialized)
        {
            // verify that we have the latest unlock data from Steam servers
            SteamUserStats.RequestCurrentStats();
        }

        LoadStats();
        LoadAchievements();

        // Covers bonus items that were all unlocked before this achievement was recorded.
        foreach (var achi in achievementDatabase.m_AchievementDatabase)
        {
            if (achi.StatTag.Equals("All Bonus Items Unlocked") && !achi.Unlocked)
            {
                CheckAllBonusItems();
            }
        }
    }

    /// <summary>
    /// With a name, the tag is the prefix, a space and the name, or just the name when the prefix
    /// is null or empty, and amount is added as given. With a null or empty name, SetValue and
    /// SetAmount derive both values from the prefix, and a null tag or a zero amount ends the call.
    /// The prefix must then be non-null, because SetValue calls Equals on it.
    /// </summary>
    void AddStat(string objname, int amount, string prefix)
    {
        if (string.IsNullOrEmpty(objname))
        {
            // For swimming, the first call only starts the timer and gets null back here.
            objname = SetValue(prefix);

            if (string.IsNullOrEmpty(objname))
            {
                return;
            }

            amount = SetAmount(prefix);

            // Play time always ends here, because SetAmount has already written that stat and
            // returns zero.
            if (amount == 0)
            {
                return;
            }
        }

        if (!string.IsNullOrEmpty(prefix))
        {
            fullvalue = FullValue(objname, prefix);
            StatAdded(fullvalue, amount);
        }

        else
        {
            StatAdded(objname, amount);
        }
    }

    /// <summary>
    /// Maps each whole-tag prefix to itself, and any other prefix to null. Swimming works in pairs:
    /// the first call records the start time and returns null, and the second returns the tag.
    /// </summary>
    string SetValue(string prefix)
    {
        if (prefix.Equals(swimmingPrefix))
        {
            if (starttimeswimming == 0)
            {
                starttimeswimming = Time.time;
                return null;
            }
            else
            {
                return swimmingPrefix;
            }
        }
        else if (prefix.Equals(playTimePrefix))
        {

            return playTimePrefix;
        }
        else if (prefix.Equals(eachFishCaughtPrefix))
        {
            return eachFishCaughtPrefix;
        }


        return null;
    }

    /// <summary>
    /// Each fish caught gives 1 only when no stat with the fish prefix is zero or less, which also
    /// holds when there are no fish stats, so each call after that adds one. Swimming gives whole
    /// seconds since the timer started (a start of 12.4 and a current time of 47.9 give 35) and
    /// clears the timer.
    /// </summary>
    int SetAmount(string prefix)
    {
        if (prefix.Equals(eachFishCaughtPrefix))
        {
            if (m_StatsDB == null)
            {
                return 0;
            }

            bool returnOne = true;

            foreach (var stat in m_StatsDB.m_Stats)
            {
                if (stat.statTag.Contains(fishPrefix))
                {
                    if (stat.statAmount <= 0)
                    {
                        returnOne = false;
                        break;
                    }
                }
            }

            if (returnOne)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }


        currentTime = Time.time;

        if (prefix.Equals(swimmingPrefix))
        {
            timeDif = currentTime - starttimeswimming;
            starttimeswimming = 0;
            currentTime = 0;
            return (int)timeDif;
        }

        else if (prefix.Equals(playTimePrefix))
        {
        // Adds whole minutes since timeSinceLastSave to Steam's stored value. Example: last save
        // at 30.2, now 215.8, previous value 40: (215 - 30) / 60 is 3, so 43 is written, the local
        // amount follows and the mark moves to 215.8. Less than a minute changes nothing.
        if (m_StatsDB.m_Stats.Count > 0U)
            {
                foreach (GameStat stat in m_StatsDB.m_Stats)
                {
                    if (stat.statTag.Equals(playTimePrefix))
                    {
                        int previousValue;

                            if (SteamManager.Initialized && SteamUserStats.GetStat(playTimePrefix, out previousValue))
                        {
                            currentTime = Time.time;

                            int timeDif = (int)currentTime - (int)timeSinceLastSave;
                                int newValue = previousValue + (timeDif / 60);

                                if (newValue > previousValue)
                            {
                                if (SteamManager.Initialized && SteamUserStats.RequestCurrentStats() && SteamUserStats.SetStat(stat.statTag, newValue))
                                {
                                    stat.statAmount = newValue;
                                    timeSinceLastSave = currentTime;
                                        TestAchievements(stat);
                                }
                            }
                        }

                        currentTime = 0;
                        // Zero tells AddStat to stop, since any write has already happened.
                        return 0;
                    }
                }
            }

            currentTime = 0;
            return 0;
        }

        else
            return 0;
    }

    /// <summary>
    /// A name of Wood with the prefix "Resource:" gives "Resource: Wood", while a name equal to its
    /// prefix, such as "Play Time", stays alone.
    /// </summary>
    string FullValue(string objname, string prefix)
    {
        if (objname.Equals(prefix))
        {
            return objname;
        }
        else
        {
            return prefix
                + space
                + objname;
        }
    }



    /// <summary>
    /// Finds the stat whose tag equals objname exactly. Steam must accept the new total before the
    /// local amount changes, so without Steam the local totals stay put. Returns true whenever the
    /// tag exists, even if the write failed, and false for an unknown tag.
    /// </summary>
    bool StatAdded(string objname, int amount)
    {
        if (m_StatsDB.m_Stats.Count > 0U)
        {
            foreach (GameStat stat in m_StatsDB.m_Stats)
            {
                if (objname == stat.statTag)
                {
                    if (SteamManager.Initialized && SteamUserStats.RequestCurrentStats() && SteamUserStats.SetStat(stat.statTag, stat.statAmount + amount))
                    {
                        stat.statAmount += amount;

                        TestAchievements(stat);
                    }

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Shared with UnlockAchievement, which reads currentAchievement instead of taking it as a
    /// parameter.
    /// </summary>
    static Achievement currentAchievement;
    static StatStep currentStatStep;

    /// <summary>
    /// For each locked achievement tied to this stat: reaching StatValue unlocks it. Otherwise it
    /// walks the steps in order, skips reached ones and stops at the first step still above the
    /// amount. A newly met step shows Steam progress and marks it and every earlier step reached.
    /// If that step is the first, the walk ends there. Example: steps 10, 50 and 100, amount 60,
    /// step 10 already reached: step 50 is reported and marked, and step 100 stops the walk.
    /// </summary>
    static void TestAchievements(GameStat stat)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        for (int i = 0; i < _instance.achievementDatabase.m_AchievementDatabase.Count; i++)
        {
            // UnlockAchievement relies on this being set before it is called.
            currentAchievement = _instance.achievementDatabase.m_AchievementDatabase[i];

            if (!currentAchievement.Unlocked)
            {
                if (currentAchievement.StatTag.Equals(stat.statTag))
                {
                    if (currentAchievement.StatValue <= stat.statAmount)
                    {
                        UnlockAchievement(i);

                        if (SteamManager.Initialized)
                        {
                            SteamUserStats.StoreStats();
                        }
                        continue;
                    }
                    else if (currentAchievement.StatSteps.Count > 0)
                    {
                        for (int j = 0; j < currentAchievement.StatSteps.Count; j++)
                        {
                            currentStatStep = currentAchievement.StatSteps[j];

                            if (!currentStatStep.Reached)
                            {
                                if (stat.statAmount < currentStatStep.StepValue)
                                {
                                    break;
                                }

                                if (SteamManager.Initialized && SteamUserStats.RequestCurrentStats())
                                {
                                    // Steam shows progress as StepValue out of StatValue; local
                                    // flags change only if Steam accepts the call.
                                    if (SteamUserStats.IndicateAchievementProgress(currentAchievement.SteamID, currentStatStep.StepValue, (uint)currentAchievement.StatValue))
                                    {
                                        if (j == 0)
                                        {
                                            currentStatStep.SetReached(true);
                                            if (SteamManager.Initialized)
                                            {
                                                SteamUserStats.StoreStats();
                                            }
                                            break;
                                        }

                                        for (int k = 0; k <= j; k++)
                                        {
                                            currentAchievement.StatSteps[k].SetReached(true);
                                        }

                                        if (SteamManager.Initialized)
                                        {
                                            SteamUserStats.StoreStats();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                currentStatStep = null;
                currentAchievement = null;
            }
        }

    }
    #region Gambit
    /// <summary>
    /// Stops at the first bonus weapon that is still locked. When none is locked, it adds 1 to the
    /// "All Bonus Items Unlocked" tag directly, with no prefix.
    /// </summary>
    public void CheckAllBonusItems()
    {
        foreach (var item in DataBase_Manager.WeaponDB.weapons.Keys)
        {
            if (item.BonusItem && !DataBase_Manager.WeaponDataBase[item].unlocked)
            {
                return;
            }
        }
        AddStat("All Bonus Items Unlocked", 1, null);
    }
#endregion
    /// <summary>
    /// Expects currentAchievement to be the entry at index. It unlocks on Steam by position,
    /// stores, then marks the achievement and all its steps locally. Without Steam nothing changes,
    /// local flags included.
    /// </summary>
    static void UnlockAchievement(int index)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }


        SteamAchievements.UnlockAchi(index);


        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }


        currentAchievement.SetUnlocked();

        if (currentAchievement.StatSteps.Count > 0)
        {
            foreach (var step in currentAchievement.StatSteps)
            {
                step.SetReached(true);
            }
        }
    }



    /// <summary>
    /// Unhooks what Awake hooked, so a disabled manager receives no more stat or scene events.
    /// </summary>
    void OnDisable()
    {
        EventHandler.AddStat -= AddStat;
        SceneManager.activeSceneChanged -= StoreStats;

    }
}
