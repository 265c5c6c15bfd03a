/*
 * UI references for one quest log entry, filled by Quest_Manager.InstantiateLogContaier, which
 * also hides task2Parent when the current step has fewer than two tasks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Log_Container : MonoBehaviour
{    
    public Quest_Template quest;

    public GameObject m_UIParent;

    public TextMeshProUGUI questTitle;
    public TextMeshProUGUI npcName;
    public Image npcIcon;
    public TextMeshProUGUI description;
    public GameObject task1Parent;
    public TextMeshProUGUI task1Txt;
    public Image task1Icon;
    public GameObject task2Parent;
    public TextMeshProUGUI task2Txt;
    public Image task2Icon;
}
