/*
 * Makes a trigger volume complete a ReachLocation task of its assigned quest when the player
 * enters it, and matches tasks through m_LocationName rather than through the object name. Start
 * logs an error and destroys the object when the quest or the name is missing, and destroys it
 * without logging when the quest is completed. When the object becomes visible it follows the same
 * decision order as Quest_Item. It binds to an open matching task in the current step, waits on
 * the ActivateQuestLocation event, or destroys itself on the last step. Binding enables the box
 * collider so that entry can be detected.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
[AddComponentMenu("Quest Components/Quest Location")]
[RequireComponent(typeof(BoxCollider), typeof(MeshRenderer))]
[DisallowMultipleComponent]
public class Quest_Location : MonoBehaviour
{
    [SerializeField]
    private string m_LocationName;

    [SerializeField]
    private Quest_Template m_Quest;

    /// <summary>
    /// ActivateLocation enables this collider in the same step that stores m_Task, so a trigger
    /// entry reports the bound task.
    /// </summary>
    [SerializeField]
    private BoxCollider boxcollider;

    private Quest_Task m_Task;

    [SerializeField]
    private bool isActive;

    [SerializeField]
    private MeshRenderer meshrend;

    [SerializeField]
    private bool subscribed = false;


    // Verify values
    private void Start()
    {
        if (m_Quest == null)
        {
            Debug.LogError("Quest Location '" + this.gameObject.name + "' has no reference to a quest.");
            Destroy(this.gameObject);
            return;
        }

        if (string.IsNullOrEmpty(m_LocationName))
        {
            Debug.LogError("Quest Location '" + this.gameObject.name + "' has no name.");
            Destroy(this.gameObject);
            return;
        }

        if (m_Quest.m_QuestState == Quest_Template.QuestState.Completed)
        {
            Destroy(this.gameObject);
            return;
        }

        // Unity raises OnBecameVisible only on a visibility change, so this covers a location that
        // is already on screen when Start runs.
        if (meshrend.isVisible)
        {
            OnBecameVisible();
        }
    }

    // Check availablility based on when it becomes visible
    private void OnBecameVisible()
    {
        if (isActive)
            return;

        if (m_Quest.m_QuestState == Quest_Template.QuestState.Available || m_Quest.m_QuestState == Quest_Template.QuestState.None)
        {
            if(!subscribed)
            {
                subscribed = true;
                EventHandler.ActivateQuestLocation += new EventHandler.ActivateQuestLocationHandler(ActivateLocation);
            }
            return;
        }
        if (m_Quest.m_QuestState == Quest_Template.QuestState.Active)
        {
            foreach(Quest_Task t in m_Quest.m_QuestSteps[m_Quest.m_CurrentStep].m_QuestStepTasks)
            {
                if(t.m_TaskCompleted == false && t.m_TypeOfTask == Quest_Task.TypeOfTask.ReachLocation)
                {
                    ActivateLocation(t);
                    if (isActive)
                        return;
                }
            }

            if (m_Quest.m_CurrentStep == m_Quest.m_QuestSteps.Count - 1)
            {
                Destroy(this.gameObject);
                return;
            }

            // Later steps are searched without checking whether their tasks are complete. A match
            // here only subscribes, and binding waits until an ActivateQuestLocation event names
            // this location.
            for (int i = m_Quest.m_CurrentStep + 1; i < m_Quest.m_QuestSteps.Count; i++)
            {
                foreach (Quest_Task t in m_Quest.m_QuestSteps[i].m_QuestStepTasks)
                {
                    if (t.m_TypeOfTask == Quest_Task.TypeOfTask.ReachLocation && t.m_LocationName.Equals(m_LocationName))
                    {
                        if (!subscribed)
                        {
                            subscribed = true;
                            EventHandler.ActivateQuestLocation += new EventHandler.ActivateQuestLocationHandler(ActivateLocation);
                        }
                        return;
                    }
                }
            }
        }
    }

    // Activate quest location
    private void ActivateLocation(Quest_Task task)
    {
        // Every subscribed location receives each event. Only the one whose name matches the task
        // binds, and it stops listening.
        if (task.m_LocationName.Equals(m_LocationName))
        {
            isActive = true;
            EventHandler.ActivateQuestLocation -= new EventHandler.ActivateQuestLocationHandler(ActivateLocation);
            m_Task = task;
            boxcollider.enabled = true;
        }
    }

    // Trigger update to quest when visited
    private void OnTriggerEnter(Collider other)
    {
        // Compares the other collider's tag. Any object tagged Player completes the task, and the
        // location is then removed.
        if(other.tag == "Player")
        {
            Quest_System.UpdateTaskReachLocation(m_Task, true);
            Destroy(this.gameObject);
        }
    }
    
    // Unsubscribe before deleting
    private void OnDestroy()
    {
        EventHandler.ActivateQuestLocation -= new EventHandler.ActivateQuestLocationHandler(ActivateLocation);
    }
}
