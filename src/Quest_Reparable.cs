/*
 * Keeps a repairable object non-interactable until a quest Repair task naming it becomes active,
 * where m_ReparableObjName must equal the upgrade object's m_UpgradeObjName. Start rejects objects
 * without a quest and runs the visibility check for objects already on screen. OnBecameVisible
 * skips objects that are upgraded, already active or tied to a completed quest. Otherwise it
 * switches interaction off, then either activates at once from a pending repair task in the
 * current step or subscribes to EventHandler.ActivateQuestRepair while such a task can still
 * arrive.
 */
using UnityEngine;

/// <summary>Component to be used with objects that are reparable via quests.</summary>
[System.Serializable]
[AddComponentMenu("Quest Components/Quest Reparable")]
[RequireComponent(typeof(InteractableObject))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Interactable_UpgradeObject))]
[DisallowMultipleComponent]
public class Quest_Reparable : MonoBehaviour
{
    [SerializeField]
    private Quest_Template m_Quest;

    [SerializeField]
    private bool isActive;

    private Quest_Task m_Task;

    [SerializeField]
    private Interactable_UpgradeObject upgradeObjectComponent;

    [SerializeField]
    private InteractableObject interactableObjectComponent;

    [SerializeField]
    private MeshRenderer meshrend;

    [SerializeField]
    private bool subscribed;

    private void Start()
    {
        // A quest reference is required; returning after Destroy keeps OnBecameVisible from
        // reading a null quest in this frame.
        if (m_Quest == null)
        {
            UnityEngine.Debug.LogError("Quest Reparable '" + name + "' has no reference to a quest.");
            Destroy(gameObject);
            return;
        }

        if (meshrend.isVisible)
        {
            OnBecameVisible();
        }
    }

    private void OnBecameVisible()
    {
        if (upgradeObjectComponent.isUpgraded)
        {
            return;
        }
        if (isActive)
        {
            return;
        }

        if (m_Quest.m_QuestState == Quest_Template.QuestState.Completed)
        {
            return;
        }
        //quest isn't active
        else if (m_Quest.m_QuestState == Quest_Template.QuestState.Available || m_Quest.m_QuestState == 0)
        {

            interactableObjectComponent.forceOff = true;
            interactableObjectComponent.SetInteractibility(States.Grounded, States.Grounded);
            if (!subscribed)
            {
                subscribed = true;

                EventHandler.ActivateQuestRepair += ActivateQuestReparable;
            }
        }
        //quest is active
        else if (m_Quest.m_QuestState == Quest_Template.QuestState.Active)
        {
            //a repair task is already active, so this repair should also be active
            foreach (Quest_Task task in m_Quest.m_QuestSteps[m_Quest.m_CurrentStep].m_QuestStepTasks)
            {
                // Each pending repair task is passed to ActivateQuestReparable, which ignores
                // tasks for other objects. isActive shows whether this one matched, so the loop
                // ends at the first match.
                if (!task.m_TaskCompleted)
                {
                    if (task.m_TypeOfTask == Quest_Task.TypeOfTask.Repair)
                    {
                        ActivateQuestReparable(task);
                        if (isActive)
                            return;
                    }
                }
            }

            //no repair task is active in the current quest step so set it inactive until we reach a step that has a repair task
            interactableObjectComponent.forceOff = true;
            // Reached when no pending repair task in the current step names this object.
            interactableObjectComponent.SetInteractibility(States.Grounded, States.Grounded);
            //if this is the last step in the quest, stop here
            if (m_Quest.m_CurrentStep == m_Quest.m_QuestSteps.Count - 1)
                return;
            //look forward in the quest steps for a qualifying repair task
            for (int i = m_Quest.m_CurrentStep + 1; i < m_Quest.m_QuestSteps.Count; i++)
            {
                // Scans only the later steps: with four steps and current step 1, steps 2 and 3
                // are checked. Without a match no handler is added, so the object stays off.
                foreach (Quest_Task task in m_Quest.m_QuestSteps[i].m_QuestStepTasks)
                {
                    if (task.m_TypeOfTask == Quest_Task.TypeOfTask.Repair && upgradeObjectComponent.m_UpgradeObjName.Equals(task.m_ReparableObjName))
                    {
                        if (!subscribed)
                        {
                            subscribed = true;

                            EventHandler.ActivateQuestRepair += ActivateQuestReparable;
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches by exact, case-sensitive string equality. Setting isActive makes later
    /// OnBecameVisible calls return early.
    /// </summary>
    private void ActivateQuestReparable(Quest_Task task)
    {
        if (upgradeObjectComponent.m_UpgradeObjName.Equals(task.m_ReparableObjName))
        {
            isActive = true;
            // A handler may be removed while the event is being raised; the invocation already
            // under way still finishes.
            EventHandler.ActivateQuestRepair -= ActivateQuestReparable;

            m_Task = task;
            //make it interactable
            interactableObjectComponent.forceOff = false;
            interactableObjectComponent.SetInteractibility(States.Grounded, States.Grounded);
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this also runs cleanly when no
        // subscription was made.
        EventHandler.ActivateQuestRepair -= ActivateQuestReparable;
    }
}
