/*
 * Collects values chosen per entry into a key-value dictionary and sends them as one Unity
 * Analytics custom event named eventName when SendEvent is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public enum EventDataType { custom, timeHour, timeDay, timeMonth, timeYear, playerPosition, playerHealth, levelName }

[System.Serializable]
public class EventData
{
    public EventDataType sendData;
    public string customString;
}
public class CustomAnalyticsEvent : MonoBehaviour
{
    public string eventName;
    public EventData[] eventData;

    /// <summary>
    /// Each type writes a fixed key. Two entries of the same type, including two custom strings,
    /// make Dictionary.Add throw before anything is sent. Time values come from GameManager, and
    /// position and HP come from the Player instance.
    /// </summary>
    public void SendEvent()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        for (int j = 0; j < eventData.Length; j++)
        {
            if (eventData[j].sendData != EventDataType.custom)
            {
                switch (eventData[j].sendData)
                {
                    case EventDataType.timeHour: data.Add("Time Hour", GameManager.Instance.timeHour); break;
                    case EventDataType.timeDay: data.Add("Time Day", GameManager.Instance.timeDay); break;
                    case EventDataType.timeMonth: data.Add("Time Month", GameManager.Instance.timeMonth); break;
                    case EventDataType.timeYear: data.Add("Time Year", GameManager.Instance.timeYear); break;
                    case EventDataType.playerPosition: data.Add("Player Pos", Player.Instance.transform.position); break;
                    case EventDataType.playerHealth: data.Add("Player HP", Player.Instance.GetComponent<Health>().HP); break;
                    case EventDataType.levelName: data.Add("Level Name", SceneManager.GetActiveScene().name); break;
                }
            }
            else if(eventData[j].sendData == EventDataType.custom)
            {
                data.Add("Custom String", eventData[j].customString);
            }
        }

        Analytics.CustomEvent(eventName, data);
    }
}
