using System.Linq;
using UnityEngine;
using Stem;

/// <summary>
/// Static entry points that move quests between the board, the active list and the completed list.
/// Most of them read Quest_Manager._instance, so a manager must exist before any of them runs.
/// </summary>
public static class Quest_System
{
    /// <summary>
    /// Puts the given quest straight onto the board and skips the chance rolls, readiness flags and
    /// requirements. It does nothing once the board already holds m_MaxNrOfAvailableQuests quests.
    /// </summary>
    public static void InstantlyAddToBoard(Quest_Template quest, Quest_Manager questmanager)
    {
        Quest_Template[] questBoard = questmanager.m_BoardQuests;
        int nrOfQuests = 0;

        // The loop returns as soon as the count reaches the cap. With a cap of 3 and slots [A,
        // null, B, C], it returns at C and never reaches the slot search.
        foreach (Quest_Template bq in questBoard)
        {
            if (bq != null)
            {
                nrOfQuests++;
            }

            // With a cap of 0 or less, this check fires on the first element and the method always
            // returns. With an empty board array the loop never runs.
            if (nrOfQuests >= questmanager.m_MaxNrOfAvailableQuests)
            {
                return;
            }
        }
        
        //find all questboard spots without a reference quest
        var validSlots = new System.Collections.Generic.List<int>();
        for (int i = 0; i < questBoard.Length; i++)
        {
            if (questBoard[i] == null)
            {
                validSlots.Add(i);
            }
        }
        //put the quest in a random valid slot to display it on the board
        int questIndex = validSlots[Random.Range(0, validSlots.Count)];
        questBoard.SetValue(quest, questIndex);
        // m_BoardSlot mirrors the array index, so the two must always be written together.
        quest.m_BoardSlot = questIndex;
        quest.m_QuestState = Quest_Template.QuestState.Available;

        EventHandler.OnUpdateQuestBoard(questmanager.m_BoardQuests);
    }

    /// <summary>
    /// Fills at most one board slot per call, except in the immediate pass. The priority order is:
    /// every ready immediate sequenced quest, then one sequenced quest if its chance roll passes,
    /// then one standalone quest if its own roll passes.
    /// </summary>
    public static void AddQuestToBoard(Quest_Manager questManager)
    {
        Quest_Template[] questBoard = questManager.m_BoardQuests;
        int nrOfQuests = 0;

        foreach (Quest_Template bq in questBoard)
        {
            if (bq != null)
            {
                nrOfQuests++;
            }

            if (nrOfQuests >= questManager.m_MaxNrOfAvailableQuests)
            {
                return;
            }
        }

        bool isQuestAdded = false;

        // Immediate quests ignore both chance rolls and TestRequirement. Each match takes a fresh
        // random free slot, and nrOfQuests is incremented so the loop stops at the cap.
        foreach (Quest_Template squencedquest in questManager.m_SequencedQuests)
        {
            if (nrOfQuests >= questManager.m_MaxNrOfAvailableQuests)
            {
                break;
            }

            // Only a None quest qualifies. Once it is set to Available, a later call will not
            // place it a second time.
            if (squencedquest.m_Immediate && squencedquest.m_Ready && squencedquest.m_QuestState == Quest_Template.QuestState.None)
            {
                //find all questboard spots without a reference quest
                var validSlots = new System.Collections.Generic.List<int>();
                for (int i = 0; i < questBoard.Length; i++)
                {
                    if (questBoard[i] == null)
                    {
                        validSlots.Add(i);
                    }
                }
                int questboardslot = validSlots[Random.Range(0, validSlots.Count)];
                questBoard.SetValue(squencedquest, questboardslot);
                squencedquest.m_BoardSlot = questboardslot;
                squencedquest.m_QuestState = Quest_Template.QuestState.Available;
                nrOfQuests += 1;
                isQuestAdded = true;
            }
        }

        // After an immediate quest is placed, the sequenced and standalone passes are skipped for
        // this call, so the board update event fires only once.
        if (isQuestAdded)
        {
            EventHandler.OnUpdateQuestBoard(questManager.m_BoardQuests);
            return;
        }

        //prep a list of questboard sequenced quests
        var sequencedQuests = new System.Collections.Generic.List<Quest_Template>();
        // When the board is empty there is nothing to scan, and the list starts out empty.
        if (nrOfQuests > 0)
        {
            foreach (Quest_Template bq in questBoard)
            {
                if (bq != null && bq.m_QuestType == Quest_Template.QuestType.Sequenced)
                {
                    sequencedQuests.Add(bq);
                }
            }
        }

        //If we're below the max number of sequenced quests on the quest board, and the chance roll passes, add another sequenced quest
        if (sequencedQuests.Count < questManager.m_MaxNrOfSequencedQuests && UnityEngine.Random.value <= questManager.m_SequencedQuestChance * 0.01f)
        {
            System.Collections.Generic.List<Quest_Template> activeQuests = questManager.m_ActiveQuests;

            //get the active sequenced quests and add them to the list
            if (activeQuests.Count > 0)
            {
                // Active sequenced quests are added to the same list only after the cap check.
                // They count toward the title duplicate test below, but not toward
                // m_MaxNrOfSequencedQuests.
                sequencedQuests.AddRange(activeQuests.FindAll(aq => aq.m_QuestType == Quest_Template.QuestType.Sequenced));                
            }

            System.Collections.Generic.List<Quest_Template> sequencedquestList = questManager.m_SequencedQuests;

            //go through the list of available sequenced quests, activate the one that's ready, check its requirement and find a valid spot on the quest board
            if (sequencedquestList.Count > 0)
            {
                for (int i = 0; i < sequencedquestList.Count; i++)
                {
                    Quest_Template squencedquest = sequencedquestList[i];

                    // A quest is skipped when a quest with the same m_Title is already on the
                    // board or active. The comparison uses titles rather than references, so two
                    // templates sharing a title block each other.
                    if ((squencedquest.m_QuestType == Quest_Template.QuestType.Sequenced) && squencedquest.m_QuestState == Quest_Template.QuestState.None
                        && squencedquest.m_Ready && !sequencedQuests.Any(gsq => gsq.m_Title.Equals(squencedquest.m_Title)) && TestRequirement(squencedquest))
                    {
                        // The state is set before a slot is chosen. If validSlots is empty, the
                        // indexing below throws and the quest stays Available without being on the
                        // board.
                        squencedquest.m_QuestState = Quest_Template.QuestState.Available;
                        //find all questboard spots without a reference quest
                        var validSlots = new System.Collections.Generic.List<int>();
                        for (int j = 0; j < questBoard.Length; j++)
                        {
                            if (questBoard[j] == null)
                            {
                                validSlots.Add(j);
                            }
                        }
                        //put the quest in a random valid slot to display it on the board
                        int questIndex = validSlots[Random.Range(0, validSlots.Count)];
                        questBoard.SetValue(squencedquest, questIndex);
                        squencedquest.m_BoardSlot = questIndex;
                        EventHandler.OnUpdateQuestBoard(questManager.m_BoardQuests);
                        isQuestAdded = true;
                        // Only the first qualifying sequenced quest is placed per call.
                        break;
                    }
                }
            }
        }

        //If no quest was added yet, try to add a standalone quest
        if (!isQuestAdded)
        {
            System.Collections.Generic.List<Quest_Template> standalonequests = questManager.m_StandaloneQuests;

            // An empty list returns before the chance roll, so no random value is drawn.
            if (standalonequests.Count == 0)
            {
                return;
            }

            // This roll uses the same percentage scale as the sequenced chance.
            if (UnityEngine.Random.value > questManager.m_StandaloneQuestChance * 0.01f)
            {
                return;
            }

            //go through the list of available quests
            for (int i = 0; i < standalonequests.Count; i++)
            {
                Quest_Template standalonequest = standalonequests[i];

                //activate the one that's ready, check its requirement and find a valid spot on the quest board
                if ((standalonequest.m_QuestType == Quest_Template.QuestType.Standalone)
                    && standalonequest.m_QuestState == Quest_Template.QuestState.None && standalonequest.m_Ready && TestRequirement(standalonequest))
                {
                    standalonequest.m_QuestState = Quest_Template.QuestState.Available;
                    //find all questboard spots without a reference quest
                    var validSlots = new System.Collections.Generic.List<int>();
                    for (int j = 0; j < questBoard.Length; j++)
                    {
                        if (questBoard[j] == null)
                        {
                            validSlots.Add(j);
                        }
                    }
                    //put the quest in a random valid slot to display it on the board
                    int questIndex = validSlots[Random.Range(0, validSlots.Count)];
                    questBoard.SetValue(standalonequest, questIndex);
                    standalonequest.m_BoardSlot = questIndex;
                    EventHandler.OnUpdateQuestBoard(questManager.m_BoardQuests);
                    isQuestAdded = true;
                    // Only the first ready standalone quest that passes its requirements is
                    // placed. Later entries wait for another call.
                    return;
                }
            }
        }
    }

    //make the quest active, remove it from the quest board, add it to the questmanager activeQuests list, and create a questlogcontainer in the quest log
    public static void ActivateQuest(Quest_Template quest, int step, Quest_Manager questmanager)
    {
        if (quest.m_QuestState != Quest_Template.QuestState.Active)
        {
            quest.m_QuestState = Quest_Template.QuestState.Active;
        }

        //find the reference on the board and remove it from the questboard and update the questboard
        if (questmanager.m_BoardQuests.Contains(quest))
        {
            for (int i = 0; i < questmanager.m_BoardQuests.Length; i++)
            {
                if (questmanager.m_BoardQuests[i] == quest)
                {
                    questmanager.m_BoardQuests[i] = null;
                    EventHandler.OnUpdateQuestBoard(questmanager.m_BoardQuests);
                    break;
                }
            }
        }

        //add it to the quest manager quest list
        if (!questmanager.m_ActiveQuests.Contains(quest))
        {
            questmanager.m_ActiveQuests.Add(quest);
        }
        
        // The log container is created before tasks subscribe. Task handlers write into
        // m_LogContainer, so reversing this order would leave them without a log to update.
        questmanager.InstantiateLogContaier(quest, step);
        quest.m_QuestSteps[step].m_QuestStepTasks.ForEach((Quest_Task task) => task.SubscribeToMatchingEvent());

        quest.m_LogContainer.SetActive(true);

        //play SFX and notification to player
        if (!questmanager.m_IsInitializing)
        {
            SoundManager.Play(Quest_Manager._instance.m_AcceptSFX);
            InventoryUI.Instance.CreateNotification("New Quest Unlocked");
        }
    }

    //when we start a quest with a resource task we search for that resource in the playerresourcemanager
    //then test if we have enough of that resource to complete our task, or update the amount of that resource we have
    public static void UpdateTaskResource(Quest_Task task)
    {
        // targetRes is null when the player has no entry for the resource. In that case none of
        // the branches below change the log or the task.
        Cost targetRes = Player_ResourceManager.Instance.FindMatchingResource(task.m_Resource);
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        // Only task indices 0 and 1 have text and icon fields in the log, so a third task in a
        // step is tracked but never shown.
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        //if the task is completed and the resource was stored, only restore the log while the game is initializing
        if (task.m_TaskCompleted && task.m_StoreRes)
        {
            if (Quest_Manager._instance.m_IsInitializing)
            {
                string title = task.m_TaskTitle;

                // [Have] is filled with the required amount because the resource is gone from the
                // inventory. A title "[Have]/[Need] [Resource]" with 10 wood becomes "10/10 wood".
                if (title.Contains("[Have]"))
                {
                    title = title.Replace("[Have]", task.m_ResAmount.ToString());
                }

                if (title.Contains("[Need]"))
                {
                    title = title.Replace("[Need]", task.m_ResAmount.ToString());
                }

                if (title.Contains("[Resource]"))
                {
                    title = title.Replace("[Resource]", task.m_Resource.itemName.ToString());
                }

                if (currenttask == 0)
                {
                    log.task1Txt.text = title;
                    log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
                }

                if (currenttask == 1)
                {
                    log.task2Txt.text = title;
                    log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
                }

                TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            }

            return;
        }

        //if the res task is not completed, but the res amount is greater or equal to the required resource
        if (!task.m_TaskCompleted && targetRes != null && targetRes.amount >= task.m_ResAmount)
        {
            string title = task.m_TaskTitle;

            if (title.Contains("[Have]"))
            {
                title = title.Replace("[Have]", task.m_ResAmount.ToString());
            }

            if (title.Contains("[Need]"))
            {
                title = title.Replace("[Need]", task.m_ResAmount.ToString());
            }

            if (title.Contains("[Resource]"))
            {
                title = title.Replace("[Resource]", task.m_Resource.itemName.ToString());
            }

            if (currenttask == 0)
            {
                log.task1Txt.text = title;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = title;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            // The flag is set before RemoveResource. If that call raises resource events that lead
            // back here, the task then takes the completed branch and the amount is not removed
            // twice.
            task.m_TaskCompleted = true;

            //remove the amount from the inventory and send the notification to the player
            if (task.m_StoreRes)
            {
                Player_ResourceManager.Instance.RemoveResource(task.m_Resource, task.m_ResAmount, false, true);
                // A null or empty notification skips the message but still removes the resource.
                if (!string.IsNullOrEmpty(task.m_StorageNotification))
                {
                    string notification = task.m_StorageNotification;
                    if (notification.Contains("[Amount]"))
                    {
                        notification = notification.Replace("[Amount]", task.m_ResAmount.ToString());
                    }

                    if (notification.Contains("[Resource]"))
                    {
                        notification = notification.Replace("[Resource]", task.m_Resource.itemName.ToString());
                    }
                    InventoryUI.Instance.CreateNotification(notification);
                }
            }
            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        //if the task is marked as completed but we don't have the required resource anymore and we don't store the resource, we remove the complete here
        if (task.m_TaskCompleted && !task.m_StoreRes && targetRes != null && targetRes.amount < task.m_ResAmount)
        {
            string title = task.m_TaskTitle;
            if (title.Contains("[Have]"))
            {
                title = title.Replace("[Have]", targetRes.amount.ToString());
            }

            if (title.Contains("[Need]"))
            {
                title = title.Replace("[Need]", task.m_ResAmount.ToString());
            }

            if (title.Contains("[Resource]"))
            {
                title = title.Replace("[Resource]", task.m_Resource.itemName.ToString());
            }

            if (currenttask == 0)
            {
                log.task1Txt.text = title;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherResourceIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = title;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherResourceIcon;
            }

            // This check always holds here, because the branch condition already requires
            // m_TaskCompleted.
            if (task.m_TaskCompleted)
            {
                task.m_TaskCompleted = false;
            }
            return;
        }

        //if nothing is done, so we don't have the needed resource, just update the amount we have
        if (!task.m_TaskCompleted && targetRes != null)
        {
            string title = task.m_TaskTitle;
            if (title.Contains("[Have]"))
            {
                title = title.Replace("[Have]", targetRes.amount.ToString());
            }
            
            if (title.Contains("[Need]"))
            {
                title = title.Replace("[Need]", task.m_ResAmount.ToString());
            }

            if (title.Contains("[Resource]"))
            {
                title = title.Replace("[Resource]", task.m_Resource.itemName.ToString());
            }

            if (currenttask == 0)
            {
                log.task1Txt.text = title;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherResourceIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = title;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherResourceIcon;
            }
        }
    }

    //if the task is weapon complete or weapon blueprint, than it's considered done
    //once completed it isn't reverted, because the player isn't intended to lose weapons once they have them
    public static void UpdateTaskWeapon(Quest_Task task)
    {
        //the quest log container
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        bool wasCompleted = task.m_TaskCompleted;
        // m_Weapon is checked for null before the database lookup, so a task with no weapon never
        // completes through this method.
        if (task.m_WeaponState == Quest_Task.WeaponState.Unlocked &&
            task.m_Weapon != null && DataBase_Manager.WeaponDataBase[task.m_Weapon].unlocked)
        {
            task.m_TaskCompleted = true;
        }

        if (task.m_WeaponState == Quest_Task.WeaponState.Recipe &&
            task.m_Weapon != null && DataBase_Manager.WeaponDataBase[task.m_Weapon].blueprintUnlocked)
        {
            task.m_TaskCompleted = true;
        }

        // A task already marked complete passes here on every call, but is rewarded only on the
        // call that completes it.
        if (task.m_TaskCompleted)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (task.m_TaskRewards.Count > 0 && !wasCompleted)
            {
                Reward(task);
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        //if nothing is done, so you don't have the weapon/blueprint
        if (currenttask == 0)
        {
            log.task1Txt.text = task.m_TaskTitle;
            log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherWeaponIcon;
        }

        if (currenttask == 1)
        {
            log.task2Txt.text = task.m_TaskTitle;
            log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherWeaponIcon;
        }
        
    }

    //tasks that requires items are handled by the OnActivateQuestItem event
    public static void UpdateTaskItem(Quest_Task task, bool isactiveitem)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        //if the task is already completed while the game is initializing, just restore the log
        if (task.m_TaskCompleted && Quest_Manager._instance.m_IsInitializing)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        //if nothing has happened, set the active object
        if (!isactiveitem)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherItemIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_GatherItemIcon;
            }

            EventHandler.OnActivateQuestItem(task);
        }

        //when the item event triggers this, set the complete and the tracker icon
        if (isactiveitem)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            task.m_TaskCompleted = true;
            if (task.m_TaskRewards.Count > 0)
            {
                Reward(task);
            }
            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
        }
    }

    //tasks that goes to a location are handled like gather item events
    public static void UpdateTaskReachLocation(Quest_Task task, bool isactivelocation)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        // The same restore path as items: during initialization a completed task only redraws its
        // log line and re-tests the step.
        if (task.m_TaskCompleted && Quest_Manager._instance.m_IsInitializing)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        if (!isactivelocation)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_ReachLocationIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_ReachLocationIcon;
            }
            EventHandler.OnActivateQuestLocation(task);
        }

        if (isactivelocation)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            task.m_TaskCompleted = true;

            if (task.m_TaskRewards.Count > 0)
            {
                Reward(task);
            }
            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
        }
    }

    //tasks that needs repairing, handled by OnActivateQuestRepair
    public static void UpdateTaskRepair(Quest_Task task, string objname, bool isupgraded)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        if (task.m_TaskCompleted && Quest_Manager._instance.m_IsInitializing)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        if (objname == null && !isupgraded)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_RepairIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_RepairIcon;
            }
            EventHandler.OnActivateQuestRepair(task);
        }

        // The single & evaluates both sides, but objname.Equals runs only when the && chain before
        // it is true, and that already requires a non-empty name.
        if (!string.IsNullOrEmpty(objname) & isupgraded && objname.Equals(task.m_ReparableObjName))
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            task.m_TaskCompleted = true;

            if (task.m_TaskRewards.Count > 0)
            {
                Reward(task);
            }
            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
        }
    }

    //tasks that requires talking to an NPC are plain simple to handle, simply set complete and give reward
    public static void UpdateTaskTalkTo(Quest_Task task)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        if (currenttask == 0)
        {
            log.task1Txt.text = task.m_TaskTitle;
            log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
        }

        if (currenttask == 1)
        {
            log.task2Txt.text = task.m_TaskTitle;
            log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
        }

        if (!Quest_Manager._instance.m_IsInitializing)
        {
            task.m_TaskCompleted = true;
            if (task.m_TaskRewards.Count > 0)
            {
                Reward(task);
            }
        }
        TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
    }

    //task where you should interact with something, completed when the current interaction matches the task's interactable
    public static void UpdateTaskInteract(Quest_Task task)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        if (task.m_TaskCompleted && Quest_Manager._instance.m_IsInitializing)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        // This uses a substring match on names, so an interactable whose name is contained in the
        // current interaction's name also counts. For example, a task for "Lever" matches
        // "Lever_2". Nothing is current when the task is first checked at activation.
        bool wasCompleted = task.m_TaskCompleted;
        if (InteractionManager.currentInteraction && InteractionManager.currentInteraction.name.Contains(task.m_Interactable.name))
        {
            task.m_TaskCompleted = true;
        }

        if (task.m_TaskCompleted)
        {
            if (currenttask == 0)
            {
                log.task1Txt.text = task.m_TaskTitle;
                log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (currenttask == 1)
            {
                log.task2Txt.text = task.m_TaskTitle;
                log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon;
            }

            if (task.m_TaskRewards.Count > 0 && !wasCompleted)
            {
                Reward(task);
            }

            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
            return;
        }

        if (currenttask == 0)
        {
            log.task1Txt.text = task.m_TaskTitle;
            log.task1Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_InteractIcon;
        }

        if (currenttask == 1)
        {
            log.task2Txt.text = task.m_TaskTitle;
            log.task2Icon.sprite = Quest_Manager._instance.m_QuestLogTaskIcons.m_InteractIcon;
        }
    }

    //task where you should defeat an enemy, completed when the killed enemy matches the task's enemy by name
    public static void UpdateTaskKil(Quest_Task task, Transform killed)
    {
        Quest_Log_Container log = task.m_TaskQuestOwner.m_LogContainer.GetComponent<Quest_Log_Container>();
        int currenttask = task.m_TaskQuestOwner.m_QuestSteps[task.m_TaskStepOwner].m_QuestStepTasks.IndexOf(task);

        if (!task.m_TaskCompleted && killed && killed.name.Contains(task.m_Enemy.name))
        {
            task.m_TaskCompleted = true;

            if (task.m_TaskRewards.Count > 0)
            {
                Reward(task);
            }
        }

        Sprite icon = task.m_TaskCompleted ? Quest_Manager._instance.m_QuestLogTaskIcons.m_CompletedIcon : Quest_Manager._instance.m_QuestLogTaskIcons.m_KillIcon;
        if (currenttask == 0)
        {
            log.task1Txt.text = task.m_TaskTitle;
            log.task1Icon.sprite = icon;
        }

        if (currenttask == 1)
        {
            log.task2Txt.text = task.m_TaskTitle;
            log.task2Icon.sprite = icon;
        }

        if (task.m_TaskCompleted)
        {
            TestTasks(task.m_TaskQuestOwner, task.m_TaskStepOwner);
        }
    }

    //test if the tasks are completed and if so test if the steps are completed, and then move to the next step
    private static void TestTasks(Quest_Template quest, int step)
    {
        Quest_Step questStep = quest.m_QuestSteps[step];

        // Returning early for a completed step makes repeat calls harmless, so events after
        // completion cannot advance the quest twice.
        if (questStep.m_QuestStepCompleted)
        {
            return;
        }
        //if any task of the step is not completed yet, the step isn't completed either
        if (questStep.m_QuestStepTasks.Any((task) => !task.m_TaskCompleted))
        {
            return;
        }

        if (!questStep.m_QuestStepCompleted)
        {
            //mark the step as completed
            questStep.m_QuestStepCompleted = true;
            // Completed tasks unsubscribe before the next step subscribes, so old events stop
            // driving this step.
            questStep.m_QuestStepTasks.ForEach((task) => task.UnSubscribeToMatchingEvent());

            //move to the next step if there's one, if not test the quest for completion
            if (step < quest.m_QuestSteps.Count - 1)
            {
                TrackNewStep(quest, step + 1);
            }
            else
            {
                TestSteps(quest);
            }
        }
    }

    //move to track the next step, if the step has fewer than two tasks the second task line is hidden
    private static void TrackNewStep(Quest_Template quest, int newstep)
    {
        quest.UpdateCurrentStep(newstep);

        if (quest.m_QuestSteps[quest.m_CurrentStep].m_QuestStepTasks.Count < 2)
        {
            quest.m_LogContainer.GetComponent<Quest_Log_Container>().task2Parent.SetActive(false);
        }
        //subscribe to the events
        quest.m_QuestSteps[newstep].m_QuestStepTasks.ForEach((task) => task.SubscribeToMatchingEvent());

        //play a sound for moving to a new step and add a notification
        SoundManager.Play(Quest_Manager._instance.m_UpdateSFX);
        InventoryUI.Instance.CreateNotification("Quest Updated");
    }

    //test if there's more steps to complete (if the quest is ready to be completed)
    private static void TestSteps(Quest_Template quest)
    {
        // Completion requires every step to be completed, not just the last one.
        if (quest.m_QuestState == Quest_Template.QuestState.Completed)
        {
            return;
        }
        if (quest.m_QuestSteps.Any((step) => !step.m_QuestStepCompleted))
        {
            return;
        }
        else
        {
            SoundManager.Play(Quest_Manager._instance.m_FinishSFX);
            InventoryUI.Instance.CreateNotification("Quest Completed!");
            // This check always holds after the guard at the top of the method. The state, list
            // and container changes run once per quest.
            if (quest.m_QuestState != Quest_Template.QuestState.Completed)
            {
                quest.m_QuestState = Quest_Template.QuestState.Completed;
                Quest_Manager._instance.m_ActiveQuests.Remove(quest);
                GameObject log = quest.m_LogContainer;
                // The reference is cleared before the container is destroyed, so later handlers
                // see null instead of a destroyed object. Any handler still subscribed that reads
                // m_LogContainer would then fail.
                quest.m_LogContainer = null;
                Quest_Manager._instance.m_ContainersList.Remove(log.GetComponent<Quest_Log_Container>());
                Quest_Manager._instance.DestroyContainer(log);
                // The count text is taken from m_ContainersList after the removal, so it already
                // excludes this quest.
                Quest_Log._instance.logSizeTxt.text = Quest_Manager._instance.m_ContainersList.Count.ToString() + " active quests";
                Quest_Manager._instance.m_CompletedQuests.Add(quest);
            }
        }
    }

    //give the reward if there is one
    private static void Reward(Quest_Task task)
    {
        foreach (Quest_Reward reward in task.m_TaskRewards)
        {
            if (reward.m_TypeOfReward == Quest_Reward.TypeOfReward.Item)
            {
                if (reward.m_RewardItem != null)
                {
                    EventHandler.OnActivateQuestRewardItem(reward.m_RewardItem.name);
                }
            }
            if (reward.m_TypeOfReward == Quest_Reward.TypeOfReward.Resource)
            {
                if (reward.m_RewardResource != null)
                {
                    Player_ResourceManager.Instance.AddResource(reward.m_RewardResource, reward.m_RewardResAmount, true);
                }
            }
        }
        SoundManager.Play(Quest_Manager._instance.m_RewardSFX);
    }

    //check if requirement for the quest is fulfilled to activate the quest
    private static bool TestRequirement(Quest_Template quest)
    {
        foreach (Quest_Requirement req in quest.m_QuestRequirements)
        {
            if (req.m_Type == Quest_Requirement.RequirementType.Weapon)
            {
                if (req.m_WeaponState == Quest_Task.WeaponState.Unlocked
                    && req.m_Weapon != null && !DataBase_Manager.WeaponDataBase[req.m_Weapon].unlocked)
                {
                    return false;
                }

                if (req.m_WeaponState == Quest_Task.WeaponState.Recipe
                    && req.m_Weapon != null && !DataBase_Manager.WeaponDataBase[req.m_Weapon].blueprintUnlocked)
                {
                    return false;
                }
            }

            if (req.m_Type == Quest_Requirement.RequirementType.Resource)
            {
                // A missing resource entry fails the requirement, the same as having too little of
                // it.
                Cost targetRes = Player_ResourceManager.Instance.FindMatchingResource(req.m_Resource);
                if (targetRes != null && targetRes.amount >= req.m_Amount)
                {
                    continue;
                }
                else return false;
            }

            if (req.m_Type == Quest_Requirement.RequirementType.Time)
            {
                //if the date is earlier than the required one
                if (new TimeData(GameManager.Instance.timeYear, GameManager.Instance.timeMonth, GameManager.Instance.timeDay) <
                    new TimeData(req.m_Year, req.m_Month, req.m_Day))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private static void UpdateQuestLog(Quest_Template quest)
    {

    }
}
