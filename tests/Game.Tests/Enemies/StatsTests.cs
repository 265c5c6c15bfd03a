using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests.EnemiesJobs
{
    /// <summary>Enemy death feeding stats, and stats unlocking Steam achievements by their steps (J21 death, J33, area4 J6).</summary>
    public class StatsTests : EngineTest
    {
        /// <summary>
        /// Each step is a stat threshold on the way to the achievement's own value.
        /// </summary>
        private static Achievement MakeAchievement(string id, string tag, int value, params uint[] steps)
        {
            var list = new List<StatStep>();
            foreach (uint s in steps)
            {
                var step = new StatStep();
                step.BuildStatStep(s, false);
                list.Add(step);
            }
            var a = new Achievement();
            a.BuildAchievement(false, tag, value, list, id);
            return a;
        }

        [Fact]
        public void KillingEnemiesCountsTheStatAndUnlocksTheAchievementAtItsValue()
        {
            var db = ScriptableObject.CreateInstance<StatsDatabase>();
            db.m_Stats.Add(new GameStat { statTag = "Enemies Killed" });
            db.m_Stats.Add(new GameStat { statTag = "Enemy Killed: Crab" });
            var achievements = ScriptableObject.CreateInstance<AchievementDatabase>();
            // Steps at 1 and 2 with a value of 3, so two kills reach every step but do not unlock.
            var slayer = MakeAchievement("SLAYER", "Enemies Killed", 3, 1, 2);
            achievements.m_AchievementDatabase = new List<Achievement> { slayer };
            Engine.Build(() =>
            {
                var stats = new GameObject("Stats").AddComponent<StatsManager>();
                EngineTest.Set(stats, "m_StatsDB", db);
                EngineTest.Set(stats, "achievementDatabase", achievements);
            });
            // One frame so the StatsManager starts before any kill.
            Engine.Step(1f / 30f);

            for (int kill = 1; kill <= 3; kill++)
            {
                var enemy = EnemyRig.Enemy(Vector3.zero);
                enemy.enemyType = "Crab";
                // One frame so the enemy starts before it is killed.
                Engine.Step(1f / 30f);
                enemy.Kill();
                if (kill == 2)
                {
                    Assert.True(slayer.StatSteps[0].Reached && slayer.StatSteps[1].Reached);
                    Assert.False(slayer.Unlocked);
                }
            }

            Assert.Equal(3, db.m_Stats[0].statAmount);
            // The per-type stat is keyed by the enemyType set above.
            Assert.Equal(3, db.m_Stats[1].statAmount);
            Assert.True(slayer.Unlocked);
            // The unlock and the stat both reach Steam, not just the local database.
            Assert.True(SteamUserStats.GetAchievement("SLAYER", out bool unlocked) && unlocked);
            Assert.True(SteamUserStats.GetStat("Enemies Killed", out int steam) && steam == 3);
        }
    }
}
