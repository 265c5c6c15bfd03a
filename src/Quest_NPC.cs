/*
 * Collects the TalkTo tasks aimed at this NPC and shows the first one through its behaviour tree
 * blackboard and quest marker. OnBecameVisible scans the current step of every active quest in
 * Quest_Manager. It then subscribes once to EventHandler.TrackQuestTalkTo, so tasks raised later
 * arrive through TrackTalkTo. m_Tasks works as a queue: index 0 supplies the dialogue, and
 * CompleteTalkToTask reports it to Quest_System and moves on to the next.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Component to be added to NPC's that will be part of quests.</summary>
[System.Serializable]
[AddComponentMenu("Quest Components/Quest NPC")]
[RequireComponent(typeof(InteractableObject))]
[RequireComponent(typeof(NPC))]
[RequireComponent(typeof(NPCUI))]
[RequireComponent(typeof(BehaviourTreeOwner))]
[DisallowMultipleComponent]
public class Quest_NPC : MonoBehaviour
{
    #region Private Fields

    [SerializeField]
    private Blackboard blackboard;

    [SerializeField]
    private List<Quest_Task> m_Tasks = new List<Quest_Task>();

    [SerializeField]
    private NPCUI npcui;

    [SerializeField]
    private bool subscribed;

    #endregion Private Fields

    #region Private Methods

    private void Start()
    {
        // Unity calls OnBecameVisible only when visibility changes, so an NPC already on screen at
        // Start runs the scan here instead.
        if (GetComponent<MeshRenderer>().isVisible)
        {
            OnBecameVisible();
        }
    }

    private void OnBecameVisible()
    {
        Quest_Manager questmanager = Quest_Manager._instance;

        for (int i = 0; i < questmanager.m_ActiveQuests.Count; i++)
        {
            Quest_Template quest = questmanager.m_ActiveQuests[i];

            for (int j = 0; j < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; j++)
            {
                Quest_Task task = quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[j];

                if (task.m_TypeOfTask == Quest_Task.TypeOfTask.TalkTo)
                {
                    // Matching is by substring, so a scene object named "Baker (1)" takes tasks
                    // for an NPC named "Baker". The Contains check below keeps repeated scans from
                    // queuing a task twice.
                    if (name.Contains(task.m_NPC.name))
                    {
                        if (!m_Tasks.Contains(task))
                        {
                            m_Tasks.Add(task);
                        }
                    }
                }
            }
        }

        if (m_Tasks.Count > 0)
        {
            blackboard.SetVariableValue("In Quest", true);
            blackboard.SetVariableValue("Quest Dialogue", m_Tasks[0].m_Dialogue);
            npcui.questMarker.SetActive(true);

        }

        // Keeps later visibility events from adding the handler a second time, which would run
        // TrackTalkTo several times per event.
        if (!subscribed)
        {
            subscribed = true;
            EventHandler.TrackQuestTalkTo += TrackTalkTo;
        }
    }

    private void TrackTalkTo(Quest_Task task)
    {
        if (name.Contains(task.m_NPC.name))
        {
            if (!m_Tasks.Contains(task))
            {
                m_Tasks.Add(task);
            }

            if (!blackboard.GetVariableValue<bool>("In Quest"))
            {
                blackboard.SetVariableValue("In Quest", true);
            }

            // Only fills an empty dialogue slot, so the dialogue already shown for the head task
            // is not replaced by a newly tracked one.
            if (blackboard.GetVariableValue<BehaviourTree>("Quest Dialogue") == null)
            {
                blackboard.SetVariableValue("Quest Dialogue", m_Tasks[0].m_Dialogue);
            }
            npcui.questMarker.SetActive(true);
        }
    }

    /// <summary>
    /// Needs at least one tracked task. The head task is the one completed, and the blackboard and
    /// marker are then set from whatever remains.
    /// </summary>
    public void CompleteTalkToTask()
    {
        //set talk to task complete
        Quest_System.UpdateTaskTalkTo(m_Tasks[0]);

        //remove it from it's own list
        m_Tasks.Remove(m_Tasks[0]);
        m_Tasks.TrimExcess();

        //mark NPC as having a Quest
        if (m_Tasks.Count > 0)
        {
            blackboard.SetVariableValue("In Quest", true);
            blackboard.SetVariableValue("Quest Dialogue", m_Tasks[0].m_Dialogue);
            npcui.questMarker.SetActive(true);
        }
        else
        {
            // Clearing the dialogue lets TrackTalkTo's null check assign the dialogue of the next
            // tracked task.
            blackboard.SetVariableValue("In Quest", false);
            blackboard.SetVariableValue("Quest Dialogue", null);
            npcui.questMarker.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        EventHandler.TrackQuestTalkTo -= TrackTalkTo;
    }

    #endregion Private Methods
}
