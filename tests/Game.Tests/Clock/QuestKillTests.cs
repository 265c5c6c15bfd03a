/*
 * Checks that a kill task completes only for its own enemy. A quest whose first step is to kill a
 * crab and whose second step is to talk to the agent is activated. Then a gull and a crab each
 * take the same 200-damage slash.
 */
using Game.Tests.EnemiesJobs;
using UnityEngine;
using Xunit;
using static Quest_Task;

namespace Game.Tests.ClockJobs
{
    public class QuestKillTests : ClockTest
    {
        [Fact]
        public void KillingTheTasksEnemyCompletesTheKillTaskAndAdvancesTheQuest()
        {
            Quest_Task hunt = new Quest_Task { m_TypeOfTask = TypeOfTask.Kill, m_Enemy = EnemyRig.Prefab("Crab"), m_TaskTitle = "Beat a crab" };
            Quest_Task talk = new Quest_Task { m_TypeOfTask = TypeOfTask.TalkTo, m_TaskTitle = "Report back" };
            Quest_Template quest = null;
            QuestWorld.Load(12f, q =>
            {
                talk.m_NPC = q.Agent.gameObject;
                quest = q.Quest("Crab hunt", new[] { hunt }, new[] { talk });
            });
            Enemy_Navmesh gull = EnemyRig.Enemy(Vector3.zero);
            // Both enemies come from the same EnemyRig.Enemy call and differ only in these
            // prefab-style names, so the name is what tells the crab apart from the gull.
            gull.name = "Gull(Clone)";
            Enemy_Navmesh crab = EnemyRig.Enemy(Vector3.zero);
            crab.name = "Crab(Clone)";
            Engine.Step(0.02f);
            EventHandler.OnActivateQuest(quest, 0);
            HitInformation blow = new HitInformation { DMG = 200, self = new GameObject("Sword"), ratios = new DamageRatios { slash = 1 } };

            gull.health.TakeDamage(blow);
            Assert.Equal((0, false), (quest.m_CurrentStep, hunt.m_TaskCompleted));
            crab.health.TakeDamage(blow);
            Assert.Equal((1, true), (quest.m_CurrentStep, hunt.m_TaskCompleted));
        }
    }
}
