using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Component to be added to Quest Note Prefab.</summary>
[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Note : MonoBehaviour
{
    /// <summary>
    /// Filled in by whoever creates the note from the quest data.
    /// </summary>
    public TMP_Text m_NPCName;

    public Image m_NPCImage;

    public TMP_Text m_QuestDescription;

    public Quest_Template m_Quest;
}
