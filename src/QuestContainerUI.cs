/*
 * Holds the UI references a quest entry uses to show its name, giver, description and two tasks.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class QuestContainerUI : MonoBehaviour
{
    public string quest;
    public GameObject m_UIParent;
    public TextMeshProUGUI questName;
    public TextMeshProUGUI npcName;
    public Image npcIcon;
    public TextMeshProUGUI description;
    public Image task1Parent;
    public TextMeshProUGUI task1Txt;
    public Image task1Icon;
    public Image task2Parent;
    public TextMeshProUGUI task2Txt;
    public Image task2Icon;
}
