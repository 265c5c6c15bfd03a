using UnityEngine;
/// <summary>
/// Quest objects that can be read by the quest manager to generate quests for the player.
/// </summary>
[CreateAssetMenu(fileName = "New Quest", menuName = "Quest")]
public class ScriptableQuest_Base : ScriptableObject
{
    /// <summary>
    /// Quest asset read by the quest manager; the activated and completed flags are stored on the
    /// asset itself.
    /// </summary>
    [ParadoxNotion.Design.Header("Quest Variables")]

    public string name;

    /// <summary>
    /// Free-form type string; nothing here checks its value.
    /// </summary>
    public string type;

    public bool collectItem;
    public bool collectResource;

    /// <summary>
    /// Changes to these flags at runtime are made on the shared asset.
    /// </summary>
    public bool questActivated = false;
    public bool questCompleted = false;

    [TextArea(3, 10)]
    public string startInstructions;

    [TextArea(3, 10)]
    public string endInstructions;

    [ParadoxNotion.Design.Header("Quest Requirements")]
    public Cost[] resourceRequirements;

    public Scriptable_QuestItem[] itemRequirements;

    [ParadoxNotion.Design.Header("Quest Rewards")]
    public EquipItem_Base[] itemRewards;

    public Cost[] resourceRewards;
}
