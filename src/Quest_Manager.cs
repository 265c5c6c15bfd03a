/*
 * Owns quest state across scene loads as a single instance: the quest lists by category, a
 * ten-slot board array and the log entries. The first instance survives scene loads and subscribes
 * to the daily TOD_Time.OnDay tick and to the activate and instant-board events. It forwards each
 * of these to a Quest_System static method together with itself. SaveQuests flattens every
 * sequenced, standalone and event quest into QuestInfo records on SaveManager. LoadQuests matches
 * those records back by title and ID to rebuild states, the board, and the active and completed
 * lists. Start then reactivates each active quest, publishes the board and clears
 * m_IsInitializing, which Awake set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Stem;
using RSA;
using UnityEngine.SceneManagement;
using StarterAssets;
using Valve.VR.Extras;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Manager : MonoBehaviour
{
    [SerializeField]
    public bool m_IsInitializing = false;

    [SerializeField]
    public int m_MaxNrOfSequencedQuests = 2;

    [SerializeField, Range(1, 100)]
    public int m_SequencedQuestChance = 20;

    [SerializeField, Range(1, 100)]
    public int m_StandaloneQuestChance = 20;

    [SerializeField]
    public int m_MaxNrOfAvailableQuests = 5;

    /// <summary>
    /// Ten slots, indexed by each quest's m_BoardSlot. LoadQuests writes through SetValue, which
    /// throws IndexOutOfRangeException for a saved slot outside 0–9. Quest_Board needs at least ten
    /// notes because it walks the whole array.
    /// </summary>
    public Quest_Template[] m_BoardQuests = new Quest_Template[10];

    /// <summary>
    /// Prefab for one log entry. Its root must carry Quest_Log_Container, which
    /// InstantiateLogContaier reads.
    /// </summary>
    [SerializeField]
    public GameObject m_QuestLogContainer;

    [SerializeField]
    public Quest_Task_Icons m_QuestLogTaskIcons = new Quest_Task_Icons();

    /// <summary>
    /// Holds one item per created log entry, and its Count is the number shown as active quests.
    /// </summary>
    [SerializeField]
    public List<Quest_Log_Container> m_ContainersList = new List<Quest_Log_Container>();

    /// <summary>
    /// Rebuilt by LoadQuests from saved states and pruned in Start of quests that are no longer
    /// Active. This list is not saved directly.
    /// </summary>
    public List<Quest_Template> m_ActiveQuests = new List<Quest_Template>();
    public List<Quest_Template> m_SequencedQuests = new List<Quest_Template>();
    public List<Quest_Template> m_StandaloneQuests = new List<Quest_Template>();
    public List<Quest_Template> m_EventQuests = new List<Quest_Template>();
    /// <summary>
    /// Filled by LoadQuests for quests saved as Completed. This list is not saved directly.
    /// </summary>
    public List<Quest_Template> m_CompletedQuests = new List<Quest_Template>();

    [SerializeField, SoundID]
    public Stem.ID m_AcceptSFX;
    [SerializeField, SoundID]
    public Stem.ID m_UpdateSFX;
    [SerializeField, SoundID]
    public Stem.ID m_RewardSFX;
    [SerializeField, SoundID]
    public Stem.ID m_FinishSFX;

    private static string questitemname;
    public static Quest_Item_Database QuestItemDatabaseDisplay;

    public static Quest_Manager _instance { get; private set; }


    private void CheckSequencedQuests()
    {
    }

    private void CheckStandaloneQuests()
    {
    }

    private void CheckEventQuests()
    {

    }

    private static void RemoveFrom()
    {
    }

    private void Awake()
    {
        HandleSingleton();
        m_IsInitializing = true;
    }

    private void HandleSingleton()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            TOD_Time.OnDay += OnAddQuestToBoard;
            EventHandler.ActivateQuest += new EventHandler.ActivateQuestHandler(OnActivateQuest);
            EventHandler.InstantlyAddQuestToBoard += new EventHandler.InstantlyAddQuestToBoardHandler(OnInstantlyAddToBoard);
            return;
        }

        if (_instance != this)
            Destroy(this.gameObject);
    }

    /// <summary>
    /// Builds a new QuestData from the three category lists. The active, completed and board
    /// collections are not written, because LoadQuests derives them from each quest's state and
    /// slot. Only the current step's task flags are kept. For example, a quest on step 1 whose two
    /// tasks are done and not done saves currentstep 1 and taskstates [1, 0]. Each quest's
    /// m_CurrentStep must index an existing step, and this holds for completed quests too.
    /// </summary>
    public void SaveQuests()
	{
		QuestData questdata = new QuestData();

		for (int i = 0; i < m_SequencedQuests.Count; i++)
		{
			Quest_Template quest = m_SequencedQuests[i];
			QuestInfo questinfo = new QuestInfo();
			questinfo.questtitle = quest.m_Title;
			questinfo.iD = quest.m_IDNr;
			// The state is stored as its enum number, so reordering the QuestState members changes
			// what existing saves mean.
			questinfo.queststate = (int)quest.m_QuestState;
			questinfo.boardslot = quest.m_BoardSlot;
			questinfo.currentstep = quest.m_CurrentStep;
			for (int j = 0; j < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; j++)
			{
				if (quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[j].m_TaskCompleted)
					questinfo.taskstates.Add(1);
				else
					questinfo.taskstates.Add(0);
			}
			questdata.sequencedquests.Add(questinfo);
		}
		for (int i = 0; i < m_StandaloneQuests.Count; i++)
		{
			Quest_Template quest = m_StandaloneQuests[i];
			QuestInfo questinfo = new QuestInfo();
			questinfo.questtitle = quest.m_Title;
			questinfo.iD = quest.m_IDNr;
			questinfo.queststate = (int)quest.m_QuestState;
			questinfo.boardslot = quest.m_BoardSlot;
			questinfo.currentstep = quest.m_CurrentStep;
			for (int j = 0; j < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; j++)
			{
				if (quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[j].m_TaskCompleted)
					questinfo.taskstates.Add(1);
				else
					questinfo.taskstates.Add(0);
			}
			questdata.standalonequests.Add(questinfo);
		}
		for (int i = 0; i < m_EventQuests.Count; i++)
		{
			Quest_Template quest = m_EventQuests[i];
			QuestInfo questinfo = new QuestInfo();
			questinfo.questtitle = quest.m_Title;
			questinfo.iD = quest.m_IDNr;
			questinfo.queststate = (int)quest.m_QuestState;
			questinfo.boardslot = quest.m_BoardSlot;
			questinfo.currentstep = quest.m_CurrentStep;
			for (int j = 0; j < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; j++)
			{
				if (quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[j].m_TaskCompleted)
					questinfo.taskstates.Add(1);
				else
					questinfo.taskstates.Add(0);
			}
			questdata.eventquests.Add(questinfo);
		}

		SaveManager.questData = questdata;
		// The same QuestData object becomes both SaveManager.questData and the active save's
		// questdata.
		SaveManager.activeSave.questdata = SaveManager.questData;
	}
	/// <summary>
	/// For each quest in a category, the saved record with the same title and ID restores slot,
	/// step and state, and the state then picks how the quest is rebuilt. Completed marks every
	/// task and step done. Active marks all earlier steps done and sets the current-step tasks
	/// whose saved flag is 1. Available puts the quest in its board slot. Example: currentstep 2
	/// with taskstates [1, 0] leaves steps 0 and 1 complete and only task 0 of step 2 done. Flags
	/// are only set to true here, so tasks already done in memory stay done.
	/// </summary>
	public void LoadQuests()
	{
		SaveManager.questData = SaveManager.activeSave.questdata;
		QuestData questdata = SaveManager.questData;
		foreach (Quest_Template quest in m_SequencedQuests)
		{
			foreach (QuestInfo questinfo in questdata.sequencedquests)
			{
				if (questinfo.questtitle == quest.m_Title && questinfo.iD == quest.m_IDNr)
				{
					quest.m_BoardSlot = questinfo.boardslot;
					quest.m_CurrentStep = questinfo.currentstep;
					quest.m_QuestState = (Quest_Template.QuestState)questinfo.queststate;
					// A None quest restores only its slot, step and state.
					if (quest.m_QuestState == Quest_Template.QuestState.None)
						break;
					if (quest.m_QuestState == Quest_Template.QuestState.Completed)
					{
						foreach (Quest_Step step in quest.m_QuestSteps)
						{
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						m_CompletedQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Active)
					{
						for (int i = 0; i < quest.m_CurrentStep; i++)
						{
							Quest_Step step = quest.m_QuestSteps[i];
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						for(int k = 0; k < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; k++)
						{
							Quest_Task task = quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[k];
							// Indexes the saved list by task position, so taskstates needs at
							// least as many entries as the current step has tasks. Otherwise an
							// ArgumentOutOfRangeException is thrown, for example when a step has
							// gained tasks since the save.
							if (questinfo.taskstates[k] == 1)
								task.m_TaskCompleted = true;
						}

						// The Contains check keeps a quest from being listed twice when it is
						// already active in memory.
						if (!m_ActiveQuests.Contains(quest))
							m_ActiveQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Available)
					{
						m_BoardQuests.SetValue(quest, quest.m_BoardSlot);
						break;
					}
				}
			}
		}
		// Standalone quests are restored by the same rules as sequenced ones.
		foreach (Quest_Template quest in m_StandaloneQuests)
		{
			foreach (QuestInfo questinfo in questdata.standalonequests)
			{
				if (questinfo.questtitle == quest.m_Title && questinfo.iD == quest.m_IDNr)
				{
					quest.m_BoardSlot = questinfo.boardslot;
					quest.m_CurrentStep = questinfo.currentstep;
					quest.m_QuestState = (Quest_Template.QuestState)questinfo.queststate;
					if (quest.m_QuestState == Quest_Template.QuestState.None)
						break;
					if (quest.m_QuestState == Quest_Template.QuestState.Completed)
					{
						foreach (Quest_Step step in quest.m_QuestSteps)
						{
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						m_CompletedQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Active)
					{
						for (int i = 0; i < quest.m_CurrentStep; i++)
						{
							Quest_Step step = quest.m_QuestSteps[i];
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						for(int k = 0; k < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; k++)
						{
							Quest_Task task = quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[k];
							if (questinfo.taskstates[k] == 1)
								task.m_TaskCompleted = true;
						}

						if (!m_ActiveQuests.Contains(quest))
							m_ActiveQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Available)
					{
						m_BoardQuests.SetValue(quest, quest.m_BoardSlot);
						break;
					}
				}
			}
		}
		// Event quests are restored by the same rules as well.
		foreach (Quest_Template quest in m_EventQuests)
		{
			foreach (QuestInfo questinfo in questdata.eventquests)
			{
				if (questinfo.questtitle == quest.m_Title && questinfo.iD == quest.m_IDNr)
				{
					quest.m_BoardSlot = questinfo.boardslot;
					quest.m_CurrentStep = questinfo.currentstep;
					quest.m_QuestState = (Quest_Template.QuestState)questinfo.queststate;
					if (quest.m_QuestState == Quest_Template.QuestState.None)
						break;
					if (quest.m_QuestState == Quest_Template.QuestState.Completed)
					{
						foreach (Quest_Step step in quest.m_QuestSteps)
						{
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						m_CompletedQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Active)
					{
						for (int i = 0; i < quest.m_CurrentStep; i++)
						{
							Quest_Step step = quest.m_QuestSteps[i];
							foreach (Quest_Task task in step.m_QuestStepTasks)
							{
								task.m_TaskCompleted = true;
							}
							step.m_QuestStepCompleted = true;
						}
						for(int k = 0; k < quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count; k++)
						{
							Quest_Task task = quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks[k];
							if (questinfo.taskstates[k] == 1)
								task.m_TaskCompleted = true;
						}

						if (!m_ActiveQuests.Contains(quest))
							m_ActiveQuests.Add(quest);
						break;
					}
					if (quest.m_QuestState == Quest_Template.QuestState.Available)
					{
						m_BoardQuests.SetValue(quest, quest.m_BoardSlot);
						break;
					}
				}
			}
		}
        // Raises the board update with the rebuilt array, so the board shows the restored
        // Available quests.
        EventHandler.OnUpdateQuestBoard(m_BoardQuests);
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Iterates over a copy because removing from m_ActiveQuests while enumerating it would
        // throw InvalidOperationException.
        if (m_ActiveQuests.Count > 0)
        {
            foreach(Quest_Template quest in new List<Quest_Template>(m_ActiveQuests))
            {
                if(quest.m_QuestState != Quest_Template.QuestState.Active)
                {
                    m_ActiveQuests.Remove(quest);
                    continue;
                }
                // Reactivates the quest at its stored step through Quest_System.ActivateQuest,
                // which receives this manager.
                OnActivateQuest(quest, quest.m_CurrentStep);
            }
            m_ActiveQuests.TrimExcess();
        }

        EventHandler.OnUpdateQuestBoard(m_BoardQuests);
        // Quest_Log._instance must already be set. Unity runs every Awake of a scene's objects
        // before their Start, which covers a log object present in the same scene.
        Quest_Log._instance.logSizeTxt.text = m_ContainersList.Count.ToString() + " active quests";

        m_IsInitializing = false;
    }

    // Unsubscribe before deleting
    private void OnDestroy()
    {
        // Only the instance that subscribed in HandleSingleton unsubscribes, because a destroyed
        // duplicate never added handlers.
        if (_instance == this)
        {
            TOD_Time.OnDay -= OnAddQuestToBoard;
            EventHandler.ActivateQuest -= new EventHandler.ActivateQuestHandler(OnActivateQuest);
            EventHandler.InstantlyAddQuestToBoard -= new EventHandler.InstantlyAddQuestToBoardHandler(OnInstantlyAddToBoard);
        }
    }


    /// <summary>
    /// Forwards the daily tick to Quest_System and passes this manager so it can work on these
    /// lists.
    /// </summary>
    private void OnAddQuestToBoard()
    {
        Quest_System.AddQuestToBoard(this);
    }

    private void OnInstantlyAddToBoard(Quest_Template quest)
    {
        Quest_System.InstantlyAddToBoard(quest, this);
    }

    private void OnActivateQuest(Quest_Template quest, int step)
    {
        Quest_System.ActivateQuest(quest, step, this);
    }

    /// <summary>
    /// Creates an inactive log entry under the quest log's parent, registers it and updates the
    /// count. It then links quest and entry both ways and fills the title, the description, and the
    /// quest agent's NPC name and icon. The task-slot check reads quest.m_CurrentStep.
    /// </summary>
    public void InstantiateLogContaier(Quest_Template quest, int step)
    {
        //Instantiate the container
        GameObject questcontainer = Instantiate(m_QuestLogContainer, Quest_Log._instance.containersParent.transform);
        questcontainer.SetActive(false);
        Quest_Log_Container containerinfo = questcontainer.GetComponent<Quest_Log_Container>();

        //Add to list
        m_ContainersList.Add(containerinfo);
        Quest_Log._instance.logSizeTxt.text = m_ContainersList.Count.ToString() + " active quests";

        //Set up quest container properties
        containerinfo.quest = quest;
        quest.AssignContainer(questcontainer);

        //Set up quest info properties
        containerinfo.questTitle.text = quest.m_Title;
        containerinfo.description.text = quest.m_QuestDescription;

        //Set up npc properties
        NPC npc = quest.m_QuestAgent.GetComponent<NPC>();
        containerinfo.npcName.text = npc.npcProfile.m_NPCName;
        containerinfo.npcIcon.sprite = npc.npcProfile.icon;

        //Hide the second task slot when the current step has a single task
        if(quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count < 2)
            containerinfo.task2Parent.SetActive(false);
    }

    /// <summary>
    /// Destroys only the given GameObject. m_ContainersList and the count text stay as they are.
    /// </summary>
    public void DestroyContainer(GameObject container)
    {
        Destroy(container);
    }
}
