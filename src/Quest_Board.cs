/*
 * Shows the quests from the array that the UpdateQuestBoard event delivers, one note per board
 * slot, and lets the player open a note and accept its quest. The first instance becomes _instance
 * and subscribes to that event, and later copies destroy their GameObject. OpenNote stores the
 * chosen quest and fills the detail panel. AcceptQuest then hides the panel, requests activation
 * of that quest and clears the selection, so OpenNote has to run first.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Board : MonoBehaviour
{
    [SerializeField]
    private Quest_Template m_SelectedQuest;

    [SerializeField]
    private GameObject m_EmptyBoardNote = null;

    [SerializeField]
    private List<Quest_Note> m_Notes = new List<Quest_Note>();

    [SerializeField]
    private GameObject m_QuestContentUI;

    [SerializeField]
    private TMP_Text m_QuestTitle;

    [SerializeField]
    private TMP_Text m_QuestDescription;

    public static Quest_Board _instance { get; private set; }


    private void Awake()
    {
        HandleSingleton();
    }

    private void HandleSingleton()
    {
        if (_instance == null)
        {
            _instance = this;
            EventHandler.UpdateQuestBoard += new EventHandler.UpdateQuestBoardHandler(UpdateQuestBoard);
            return;
        }

        if (_instance != this)
            Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        EventHandler.UpdateQuestBoard -= new EventHandler.UpdateQuestBoardHandler(UpdateQuestBoard);
    }

    /// <summary>
    /// Slot i of the array drives note i, so m_Notes needs at least as many entries as the array is
    /// long. Example: [A, null, B] shows notes 0 and 2, hides note 1, and hides the empty-board
    /// note because at least one slot was filled.
    /// </summary>
    private void UpdateQuestBoard(Quest_Template[] boardquests)
    {
        bool shownote = false;
        for (int i = 0; i < boardquests.Length; i++)
        {
            if (boardquests[i] == null)
            {
                m_Notes[i].gameObject.SetActive(false);
                continue;
            }
            else
            {
                shownote = true;

                Quest_Note questnote = m_Notes[i];
                Quest_Template quest = boardquests[i];
                questnote.m_Quest = quest;
                // The quest agent must carry an NPC component, and its profile supplies the name
                // and icon.
                questnote.m_NPCName.text = quest.m_QuestAgent.GetComponent<NPC>().npcProfile.m_NPCName;
                questnote.m_QuestDescription.text = quest.m_Title;
                questnote.m_NPCImage.sprite = quest.m_QuestAgent.GetComponent<NPC>().npcProfile.icon;
                questnote.gameObject.SetActive(true);
            }
        }

        if (shownote)
        {
            m_EmptyBoardNote.SetActive(false);
        }
        else
        {
            m_EmptyBoardNote.SetActive(true);
        }
    }

    public void OpenNote(Quest_Note note)
    {
        m_SelectedQuest = note.m_Quest;

        m_QuestTitle.text = note.m_Quest.m_Title;
        m_QuestDescription.text = note.m_Quest.m_QuestDescription;


        m_QuestContentUI.SetActive(true);
    }

    public void AcceptQuest()
    {
        m_QuestContentUI.SetActive(false);
        // Passes step index 0 with the quest that OpenNote stored.
        EventHandler.OnActivateQuest(m_SelectedQuest, 0);
        m_SelectedQuest = null;
    }
}
