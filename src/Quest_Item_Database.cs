/*
 * A ScriptableObject asset holding a serializable dictionary from string keys to
 * Quest_Item_Values, each of which stores an m_Scene string.
 */
using System;


using UnityToolbagExtensions;
using UnityEngine;

[CreateAssetMenu(fileName = "New Quest Item Database", menuName = "Quest Templates/Quest Item Database")]
public class Quest_Item_Database : ScriptableObject
{
	public QuestItemsDictionary m_QuestItems = new QuestItemsDictionary();
}

[Serializable]
public class Quest_Item_Values
{
	public string m_Scene;
}

[Serializable]
public class QuestItemsDictionary : UnitySerializedDictionary<string, Quest_Item_Values>
{ }
