using UnityEngine;
/// <summary>
/// Special type of item that is not equipable and used as a requirement or reward of quests.
/// </summary>
[CreateAssetMenu(fileName = "New Item", menuName = "Quest Item")]
public class Scriptable_QuestItem : ScriptableObject
{
    [Header("Generic Variables")]
    public string name; // item name
    public Sprite icon; // item icon
    public bool collected;
}
