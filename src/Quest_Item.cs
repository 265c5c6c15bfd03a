/*
 * Makes a scene object collectible for a GatherItem task of the quest linked through the sibling
 * Quest_Item_Component, and matches tasks to it by GameObject name. Start discards the object when
 * there is no quest, when the quest is completed, or when a matching gather task is already done.
 * When the object becomes visible it does one of three things. It binds at once to an open
 * matching task in the current step, or it waits on the ActivateQuestItem event while the quest is
 * unaccepted or a later step needs it, or it destroys itself on the last step. TakeItem reports
 * the bound task to Quest_System and removes the object.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Item : MonoBehaviour
{
    public Quest_Item_Values m_QuestItemValues = new Quest_Item_Values();

    private Quest_Template m_Quest;

    [SerializeField]
    private bool isActive = false;

    private Quest_Task m_Task;

    [SerializeField]
    private bool subscribed = false;


    /// <summary>
    /// m_Task is assigned only by ActivateQuestItem, so this relies on the item having been
    /// activated first.
    /// </summary>
    public void TakeItem()
    {
        Quest_System.UpdateTaskItem(m_Task, true);
        Destroy(this.gameObject);
    }

    // Verify values
    private void Start()
    {
        m_Quest = this.gameObject.GetComponent<Quest_Item_Component>().m_Quest;

        if (m_Quest == null)
        {
            Destroy(this.gameObject);
            return;
        }

        if (m_Quest.m_QuestState == Quest_Template.QuestState.Completed)
        {
            Destroy(this.gameObject);
            return;
        }

        for (int i = 0; i < m_Quest.m_QuestSteps.Count; i++)
        {
            for (int k = 0; k < m_Quest.m_QuestSteps[i].m_QuestStepTasks.Count; k++)
            {
                // The match is an exact string comparison with the GameObject name. A task item of
                // "Key" matches an object named "Key" but not one named "Key (1)".
                if (m_Quest.m_QuestSteps[i].m_QuestStepTasks[k].m_TypeOfTask == Quest_Task.TypeOfTask.GatherItem && m_Quest.m_QuestSteps[i].m_QuestStepTasks[k].m_Item.Equals(this.gameObject.name) && m_Quest.m_QuestSteps[i].m_QuestStepTasks[k].m_TaskCompleted == true)
                {
                    Destroy(this.gameObject);
                    return;
                }
            }
        }
        // Unity raises OnBecameVisible only when visibility changes, so an object already on
        // screen at Start would otherwise never be checked.
        if (this.gameObject.GetComponent<MeshRenderer>().isVisible)
            OnBecameVisible();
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
                EventHandler.ActivateQuestItem += new EventHandler.ActivateQuestItemHandler(ActivateQuestItem);
            }
            return;
        }
        if (m_Quest.m_QuestState == Quest_Template.QuestState.Active)
        {
            // ActivateQuestItem ignores tasks that name other items, so the loop keeps trying each
            // open gather task until isActive turns true.
            foreach (Quest_Task t in m_Quest.m_QuestSteps[m_Quest.m_CurrentStep].m_QuestStepTasks)
            {
                if (t.m_TaskCompleted == false && t.m_TypeOfTask == Quest_Task.TypeOfTask.GatherItem)
                {
                    ActivateQuestItem(t);
                    if (isActive)
                        return;
                }
            }
            // No open task in the last step matched and no later step exists, so nothing can need
            // this item. For example, with 3 steps and m_CurrentStep 2 the item is destroyed.
            if (m_Quest.m_CurrentStep == m_Quest.m_QuestSteps.Count - 1)
            {
                Destroy(this.gameObject);
                return;
            }

            for (int i = m_Quest.m_CurrentStep + 1; i < m_Quest.m_QuestSteps.Count; i++)
            {
                foreach (Quest_Task t in m_Quest.m_QuestSteps[i].m_QuestStepTasks)
                {
                    if (t.m_TypeOfTask == Quest_Task.TypeOfTask.GatherItem && t.m_Item.Equals(this.gameObject.name))
                    {
                        if (!subscribed)
                        {
                            subscribed = true;
                            EventHandler.ActivateQuestItem += new EventHandler.ActivateQuestItemHandler(ActivateQuestItem);
                        }
                        return;
                    }
                }
            }
        }
    }

    // Activate quest item
    private void ActivateQuestItem(Quest_Task task)
    {
        // Every subscribed item receives each ActivateQuestItem event. Only the one whose name
        // equals the task's m_Item binds, and it unsubscribes so that no later task rebinds it.
        if (task.m_Item.Equals(this.gameObject.name))
        {
            isActive = true;
            EventHandler.ActivateQuestItem -= new EventHandler.ActivateQuestItemHandler(ActivateQuestItem);
            m_Task = task;
            InteractableObject interactableObject = this.GetComponent<InteractableObject>();
            interactableObject.forceOff = false;
            interactableObject.SetInteractibility(States.Grounded, States.Grounded);
        }
    }

    // Unsubscribe before deleting
    private void OnDestroy()
    {
        EventHandler.ActivateQuestItem -= new EventHandler.ActivateQuestItemHandler(ActivateQuestItem);
    }
}
