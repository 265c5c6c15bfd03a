/*
 * Keeps a weapon reward item locked until the quest task that lists it as an item reward is done,
 * then unlocks it. Start removes the item if DataBase_Manager already marks its weapon unlocked;
 * otherwise it forces interaction off and runs the visibility check. OnBecameVisible finds the
 * first task, across all quest steps, with a matching item reward. A completed task makes the item
 * available at once; a pending one is cached, and the component subscribes to
 * EventHandler.ActivateQuestRewardItem. ActivateRewardItem then enables interaction, spawns the
 * optional effect, unlocks the weapon and starts the interaction.
 */
using UnityEngine;

/// <summary>Component to be used with items that will be part of a quest reward.</summary>
[System.Serializable]
[AddComponentMenu("Quest Components/Quest Reward Item")]
[RequireComponent(typeof(InteractableObject))]
[RequireComponent(typeof(DiscoverItem))]
[RequireComponent(typeof(MeshRenderer))]
[DisallowMultipleComponent]
public class Quest_Reward_Item : MonoBehaviour
{
    [SerializeField]
    private Quest_Template m_Quest;

    private Quest_Task m_QuestTask;

    [SerializeField]
    private DiscoverItem m_DiscoverItem;

    [SerializeField]
    private InteractableObject m_InteractableObject;

    [SerializeField]
    private bool isAvailable;

    [SerializeField]
    private MeshRenderer m_MeshRenderer;

    [SerializeField]
    private GameObject m_UnlockedEffect;

    [SerializeField]
    private bool subscribed;

    /// <summary>
    /// Runs in the editor when the component is added or reset. It fills the references and starts
    /// the item forced off.
    /// </summary>
    private void Reset()
    {
        m_DiscoverItem = GetComponent<DiscoverItem>();
        m_InteractableObject = GetComponent<InteractableObject>();
        m_InteractableObject.forceOff = true;
        m_MeshRenderer = GetComponent<MeshRenderer>();
    }

    private void Awake()
    {
        if (m_Quest == null)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // If this item's weapon is already unlocked, the object is removed and no further setup
        // runs.
        if (DataBase_Manager.WeaponDataBase[m_DiscoverItem.thisItem].unlocked)
        {
            Destroy(gameObject);
            return;
        }

        m_InteractableObject.forceOff = true;
        m_InteractableObject.SetInteractibility(States.Grounded, States.Grounded);

        if (m_MeshRenderer.isVisible)
        {
            OnBecameVisible();
        }
    }

    private void OnBecameVisible()
    {
        if (isAvailable)
        {
            return;
        }

        // A task cached by an earlier scan is checked first, so an item whose task has since
        // completed becomes available without a rescan.
        if (m_QuestTask != null)
        {
            if (m_QuestTask.m_TaskCompleted)
            {
                isAvailable = true;

                m_InteractableObject.forceOff = false;
                m_InteractableObject.SetInteractibility(States.Grounded, States.Grounded);

                return;
            }
        }

        foreach(Quest_Step step in m_Quest.m_QuestSteps)
        {
            foreach (Quest_Task task in step.m_QuestStepTasks)
            {
                if(task.m_TaskRewards.Count != 0)
                {
                    foreach(Quest_Reward reward in task.m_TaskRewards)
                    {
                        if (reward.m_TypeOfReward == Quest_Reward.TypeOfReward.Item)
                        {
                            // Substring match: an object named "Sword_Reward" matches a reward
                            // item named "Sword". The return below stops at the first matching
                            // reward, in step order.
                            if (name.Contains(reward.m_RewardItem.name))
                            {
                                if (!task.m_TaskCompleted)
                                {
                                    m_QuestTask = task;

                                    if (!subscribed)
                                    {
                                        subscribed = true;

                                        EventHandler.ActivateQuestRewardItem += ActivateRewardItem;
                                    }
                                }
                                else 
                                {
                                    isAvailable = true;

                                    m_InteractableObject.forceOff = false;
                                    m_InteractableObject.SetInteractibility(States.Grounded, States.Grounded);
                                }

                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts to any name contained in this object's name, using the same substring rule as
    /// OnBecameVisible.
    /// </summary>
    private void ActivateRewardItem(string rewarditemname)
    {
        if (name.Contains(rewarditemname))
        {
            isAvailable = true;

            m_InteractableObject.forceOff = false;
            m_InteractableObject.SetInteractibility(States.Grounded, States.Grounded);

            if (m_UnlockedEffect != null)
            {
                // The effect is spawned at the item's position as a child of the item.
                Instantiate(m_UnlockedEffect, transform.position, new Quaternion(0,0,0,0), transform);
            }

            DataBase_Manager.UnlockWeapon(m_DiscoverItem.thisItem);
            m_InteractableObject.BeginInteraction();
        }
    }

    private void OnDestroy()
    {
        EventHandler.ActivateQuestRewardItem -= ActivateRewardItem;
    }
}
