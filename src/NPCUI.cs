/*
 * Holds the dialogue and remark panels, text fields and buttons that NPC toggles and fills in; NPC
 * only switches these references on or off and sets their text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NPCUI : MonoBehaviour
{
    // ui elements
    public GameObject uiDialogueGroup;
    public GameObject uiRemarkGroup;

    public TextMeshProUGUI npcName;
    public TextMeshProUGUI remarkName;
    public GameObject questMarker;

    public TextMeshProUGUI dialogueSentence;
    public TextMeshProUGUI remarkSentence;

    public Button nextButton;
    public Button endButton;
    public Button questButton;
    /// <summary>
    /// TurnOffButtons skips finishButton and rewardButton when they are unassigned.
    /// </summary>
    public Button finishButton;
    public Button rewardButton;

    /// <summary>
    /// PopulateAnswers indexes this array by answer position, so it needs at least as many entries
    /// as answers shown.
    /// </summary>
    public Answer[] answerButtons;
}

[System.Serializable]
public class Answer
{
    public Button answerButton;
    public TextMeshProUGUI answerText;
}

[System.Serializable]
public class TimeOfReplacement : UnitySerializedDictionary<TimeOfDay,string>{};
