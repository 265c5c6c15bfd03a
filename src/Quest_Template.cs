using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


#region //Quest
// This Quest script contains collections of sequences, requirements and rewards
// Reset and UnlockQuest happens in Quest_System


[CreateAssetMenu(fileName = "New Quest", menuName = "Quest Templates/Quest")]
public class Quest_Template : ScriptableObject
{
    #region 

    /// <summary>
    /// Holds the agent object for this quest; nothing in this file reads it.
    /// </summary>
    [SerializeField] public GameObject m_QuestAgent;

    [SerializeField] public int m_IDNr = 0;

    public string m_PlaceHolder;

    [SerializeField] public string m_Title = "Quest Title";

    [TextArea(3,3)]
    [SerializeField] public string m_QuestDescription = "Describe the quest here.";

    // m_Ready for quests that are complete and ready to be activated - do not activate if intent for link with another
    [SerializeField] public bool m_Ready = false;

    // m_Immediate is used for sequences, to set the first quest as immediately available at the start
    [SerializeField] public bool m_Immediate = false;

    // Unless you get a specific need for Event, stick with another choice
    public enum QuestType
    {
        Standalone,
        Sequenced,
        Event
    }
    [SerializeField] public QuestType m_QuestType;

    // Board Slot is for Linear Quests to follow soon after another was complete - dealt with by Quest_System
    [SerializeField] public int m_BoardSlot = 0;
    int _questState;

    public enum QuestState
    {
        None,
        Available,
        Active,
        Completed
    }

    [SerializeField] public QuestState m_QuestState;

    // Current will update to determine where in sequence the player is
    [SerializeField] public int m_CurrentStep = 0;

    // When a quest activates, set the QuestLog it should use
    [SerializeField] public GameObject m_LogContainer;

    public string m_PlaceHolder2;

    public string m_PlaceHolder3;

    public void AssignContainer (GameObject container)
    {
        m_LogContainer = container;
    }
    #endregion

    #region //Requirements
    // Requirements are requisites to starting a mission - weapons, resources, things like that
    [SerializeField] public List<Quest_Requirement> m_QuestRequirements = new List<Quest_Requirement>();

    #endregion

    #region //Steps
    // Steps contain multiple tasks, the player only moves to the next step when all tasks are complete
    // Good for 'follow on' quests, seperate GatherResource and GatherWeapon into different tasks
    [SerializeField] public List<Quest_Step> m_QuestSteps = new List<Quest_Step>();

    /// <summary>
    /// Rewrites each step's owner and index, and each task's owner and step index, to match the
    /// current list order. After steps are reordered or inserted, m_StepNr and m_TaskStepOwner are
    /// stale until this runs.
    /// </summary>
    void UpdateStepsOwner()
    {
        for (int i = 0; i < m_QuestSteps.Count; i++)
        {
            var step = m_QuestSteps[i];
            step.m_StepQuestOwner = this;
            step.m_StepNr = i;
            foreach(var task in step.m_QuestStepTasks)
            {
                task.m_TaskQuestOwner = step.m_StepQuestOwner;
                // The task's step index must equal the step's list position, because
                // OnUpdateTaskTalkTo indexes m_QuestSteps with it.
                task.m_TaskStepOwner = i;
            }
        }
    }
    #endregion

    #region //Functions
    /// <summary>
    /// Stored as given, with no range check against m_QuestSteps.Count.
    /// </summary>
    public void UpdateCurrentStep(int step)
    {
        m_CurrentStep = step;
    }

    public void InstantlyAddToBoard()
    {
        // Only a Sequenced quest that is ready, immediate and never started goes to the board.
        // Once its state leaves None, further calls do nothing.
        if (m_QuestType == QuestType.Sequenced && m_Ready && m_Immediate && m_QuestState == QuestState.None)
        {
            EventHandler.OnInstantlyAddQuestToBoard(this);
        }
    }
    #endregion
}
#endregion

#region //Requirements
/// <summary>
/// One class holds the fields for every RequirementType, and only the group matching m_Type is
/// meaningful.
/// </summary>
[System.Serializable]
public class Quest_Requirement
{
    public enum RequirementType
    {
        Weapon,
        Resource,
        Time
    }

    [SerializeField] public RequirementType m_Type;

    // Weapon
    [SerializeField] public ItemProfile m_Weapon;
    /// <summary>
    /// Uses the task's WeaponState enum, so requirements and tasks are checked against the same
    /// states.
    /// </summary>
    [SerializeField] public Quest_Task.WeaponState m_WeaponState;

    // Resource
    [SerializeField] public Scriptable_Resource m_Resource;
    [SerializeField] public int m_Amount;

    // Time
    [SerializeField] public int m_Year;
    [SerializeField] public int m_Month;
    [SerializeField] public int m_Day;
}
#endregion

#region //Steps
// Each quest contains a Quest Log, this shows the tasks that need to be completed


[System.Serializable]
public class Quest_Step // Each list within this list is singular task, should complete one objective of the quest
{
    public Quest_Template m_StepQuestOwner;

    public int m_StepNr;

    public bool m_QuestStepCompleted = false;

    /// <summary>
    /// Copies this step's owner and number onto each task. It relies on m_StepQuestOwner and
    /// m_StepNr already being set, as UpdateStepsOwner does.
    /// </summary>
    void UpdateTasksOwner()
    {
        for (int i = 0; i < m_QuestStepTasks.Count; i++)
        {
            var task = m_QuestStepTasks[i];
                task.m_TaskQuestOwner = m_StepQuestOwner;
                task.m_TaskStepOwner = m_StepNr;
        }
    }

    public List<Quest_Task> m_QuestStepTasks = new List<Quest_Task>();
}

#endregion

#region //Tasks
// Each Quest_Task is a singular task to complete - i.e. 'Find X Resource' counts as one
[System.Serializable]
public class Quest_Task
{
    public enum TypeOfTask
    {
        GatherResource,
        GatherWeapon,
        GatherItem,
        ReachLocation,
        Repair,
        TalkTo,
        Interact,
        Kill
    }

    /// <summary>
    /// Typed as Object so it can hold either a resource or weapon icon or a GameObject (NPC,
    /// interactable, enemy).
    /// </summary>
    [SerializeField] Object m_Tex;

    public Quest_Template m_TaskQuestOwner;
    /// <summary>
    /// Index into m_TaskQuestOwner.m_QuestSteps, not into this step's task list.
    /// </summary>
    public int m_TaskStepOwner;

    [SerializeField] public string m_TaskTitle;


    // What type of task is this?
    [SerializeField] public TypeOfTask m_TypeOfTask;

    // Is the type GatherResource, what resource? How much? Also, should this be stored, or moved into inventory?
    [SerializeField] public Scriptable_Resource m_Resource;
    [SerializeField] public int m_ResAmount = 1;
    [SerializeField] public bool m_StoreRes;

    // Custom string for storing the resource - embed custom notifications
    [SerializeField] public string m_StorageNotification = "[Amount] [Resource] stored";

    // Is this a weapon? Which one, what state are we looking for?
    public enum WeaponState
    {
        Unlocked,
        Recipe
    }

    [SerializeField] public WeaponState m_WeaponState;
    [SerializeField] public ItemProfile m_Weapon;

    // Is this the location we seek? Need to set the tag on the object this first
    [SerializeField] public string m_LocationName;

    // Is this a repair task, what is the name of it?
    [SerializeField] public string m_ReparableObjName;

    #region Not Set Up Yet!
    // Talk To
    [SerializeField] public GameObject m_NPC;
    [SerializeField] public NodeCanvas.BehaviourTrees.BehaviourTree m_Dialogue;

    // Interact
    [SerializeField] public GameObject m_Interactable;

    // Kill
    [SerializeField] public GameObject m_Enemy;

    // GatherItem
    [SerializeField] public string m_Item;

    [SerializeField] public bool m_TaskCompleted = false;
    #endregion

    /// <summary>
    /// Picks the preview object for the current task type. Types with no source clear it, and so
    /// does a missing reference, so a changed type keeps no stale preview.
    /// </summary>
    private void UpdateSprite()
    {
        if (m_TypeOfTask == TypeOfTask.GatherItem)
        {
            m_Tex = null;
        }

        if (m_TypeOfTask == TypeOfTask.GatherResource)
        {
            if (m_Resource != null)
            {
                m_Tex = m_Resource.icon;
            }

            else
            {
                m_Tex = null;
            }
        }

        if (m_TypeOfTask == TypeOfTask.GatherWeapon)
        {
            if (m_Weapon != null)
            {
                m_Tex = m_Weapon.icon;
            }

            else
            {
                m_Tex = null;
            }
        }

        if (m_TypeOfTask == TypeOfTask.Repair)
        {
            m_Tex = null;
        }

        if (m_TypeOfTask == TypeOfTask.TalkTo)
        {
            if (m_NPC != null)
            {
                m_Tex = m_NPC;
            }

            else
            {
                m_Tex = null;
            }
        }

        if (m_TypeOfTask == TypeOfTask.Interact)
        {
            if (m_Interactable != null)
            {
                m_Tex = m_Interactable;
            }

            else
            {
                m_Tex = null;
            }
        }

        if (m_TypeOfTask == TypeOfTask.ReachLocation)
        {
            m_Tex = null;
        }

        if (m_TypeOfTask == TypeOfTask.Kill)
        {
            if (m_Enemy != null)
            {
                m_Tex = m_Enemy;
            }

            else
            {
                m_Tex = null;
            }
        }
    }

    /// <summary>
    /// Each event-driven type subscribes and then runs its handler once, so progress made before
    /// activation is counted straight away. GatherItem, ReachLocation and TalkTo get a single check
    /// only.
    /// </summary>
    public void SubscribeToMatchingEvent()
    {
        if (m_TypeOfTask == TypeOfTask.GatherResource)
        {
            EventHandler.ResourceUpdate += OnUpdateTaskResource;
            OnUpdateTaskResource();
        }

        if (m_TypeOfTask == TypeOfTask.GatherWeapon)
        {
            EventHandler.UnlockItem += OnUpdateTaskWeapon;
            // The handler ignores the item, so null just triggers a recheck.
            OnUpdateTaskWeapon(null);
        }

        if (m_TypeOfTask == TypeOfTask.GatherItem)
        {
            OnActivateTaskItem();
        }

        if (m_TypeOfTask == TypeOfTask.ReachLocation)
        {
            OnActivateTaskReachLocation();
        }

        if (m_TypeOfTask == TypeOfTask.Repair)
        {
            EventHandler.UpgradeObject += OnUpdateTaskRepair;
            OnUpdateTaskRepair(null, false);
        }

        if (m_TypeOfTask == TypeOfTask.TalkTo)
        {
            OnUpdateTaskTalkTo();
        }

        if (m_TypeOfTask == TypeOfTask.Interact)
        {
            EventHandler.BeginInteraction += OnUpdateTaskInteract;
            OnUpdateTaskInteract(null);
        }

        if (m_TypeOfTask == TypeOfTask.Kill)
        {
            EventHandler.EnemyKilled += OnUpdateTaskKill;
            OnUpdateTaskKill(null);
        }
    }

    /// <summary>
    /// Removal is chosen by the current m_TypeOfTask. If the type changes between subscribe and
    /// unsubscribe, the old handler stays on the static event and keeps this task referenced.
    /// </summary>
    public void UnSubscribeToMatchingEvent()
    {
        if (m_TypeOfTask == TypeOfTask.GatherResource)
        {
            EventHandler.ResourceUpdate -= OnUpdateTaskResource;
        }

        if (m_TypeOfTask == TypeOfTask.GatherWeapon)
        {
            EventHandler.UnlockItem -= OnUpdateTaskWeapon;
        }

        if (m_TypeOfTask == TypeOfTask.Repair)
        {
            EventHandler.UpgradeObject -= OnUpdateTaskRepair;
        }

        if (m_TypeOfTask == TypeOfTask.Interact)
        {
            EventHandler.BeginInteraction -= OnUpdateTaskInteract;
        }

        if (m_TypeOfTask == TypeOfTask.Kill)
        {
            EventHandler.EnemyKilled -= OnUpdateTaskKill;
        }
    }

    public List<Quest_Reward> m_TaskRewards = new List<Quest_Reward>();

    void OnUpdateTaskResource()
    {
        Quest_System.UpdateTaskResource(this);
    }

    void OnUpdateTaskWeapon(ItemProfile item)
    {
        Quest_System.UpdateTaskWeapon(this);
    }

    void OnActivateTaskItem()
    {
        Quest_System.UpdateTaskItem(this, false);
    }

    void OnActivateTaskReachLocation()
    {
        Quest_System.UpdateTaskReachLocation(this, false);
    }

    void OnUpdateTaskRepair(string objname, bool isupgraded)
    {
        Quest_System.UpdateTaskRepair(this, objname, isupgraded);
    }

    void OnUpdateTaskTalkTo()
    {
        // Presume you're doing this at quest start if task starts 'completed'
        if (m_TaskCompleted && Quest_Manager._instance.m_IsInitializing)
        {
            Quest_System.UpdateTaskTalkTo(this);
        }
        // Else the player has gone to complete this task, update UI
        else
        {         
            // Needs the owner quest, its m_LogContainer and a Quest_Log_Container on it. If any of
            // these is missing, this throws.
            var container = m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
            // IndexOf compares references here, since Quest_Task does not override Equals, and
            // gives -1 if the task is not in its step.
            var taskId = m_TaskQuestOwner.m_QuestSteps[m_TaskStepOwner].m_QuestStepTasks.IndexOf(this);
            
            // The log container has two task slots. A task at index 2 or more, or at -1, updates
            // no text or icon.
            if (taskId == 0)
            {
                container.task1Txt.text = m_TaskTitle;
                container.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_TalkToIcon;
            }

            if (taskId == 1)
            {
                container.task2Txt.text = m_TaskTitle;
                container.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_TalkToIcon;
            }

            // Raised whatever the task's index, even when no slot was updated.
            EventHandler.OnTrackQuestTalkTo(this);
        }
    }

    void OnUpdateTaskInteract(Transform interactable)
    {
        Quest_System.UpdateTaskInteract(this);
    }
    
    void OnUpdateTaskKill(Transform interactable)
    {
        Quest_System.UpdateTaskKil(this, interactable);
    }

}

/// <summary>
/// Like tasks, one field group per reward type, and only the group matching m_TypeOfReward is
/// meaningful.
/// </summary>
[System.Serializable]
public class Quest_Reward
{
    public enum TypeOfReward
    {
        Resource,
        Item,
    }

    [SerializeField] Object m_RewardTex;

    [SerializeField] public TypeOfReward m_TypeOfReward;
    [SerializeField] public Scriptable_Resource m_RewardResource;
    [SerializeField] public int m_RewardResAmount = 1;
    [SerializeField] public GameObject m_RewardItem; 

    /// <summary>
    /// Same pattern as the task preview: a missing reference clears the preview.
    /// </summary>
    private void UpdateSprite()
    {
        if (m_TypeOfReward == TypeOfReward.Resource)
        {
            if (m_RewardResource != null)
            {
                m_RewardTex = m_RewardResource.icon;
            }

            else
            {
                m_RewardTex = null;
            }
        }

        if (m_TypeOfReward == TypeOfReward.Item)
        {
            if (m_RewardItem != null)
            {
                m_RewardTex = m_RewardItem;
            }

            else
            {
                m_RewardTex = null;
            }
        }
    }
}

/// <summary>
/// One sprite per TypeOfTask plus a completed icon. A new TypeOfTask needs a field here too.
/// </summary>
[System.Serializable]
public class Quest_Task_Icons
{
    public Sprite m_CompletedIcon;
    public Sprite m_GatherResourceIcon;
    public Sprite m_GatherWeaponIcon;
    public Sprite m_GatherItemIcon;
    public Sprite m_ReachLocationIcon;
    public Sprite m_RepairIcon;
    public Sprite m_TalkToIcon;
    public Sprite m_InteractIcon;
    public Sprite m_KillIcon;
}
#endregion
