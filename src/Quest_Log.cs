/*
 * Holds the quest log UI as a single instance. Quest_Manager writes the active-quest count to
 * logSizeTxt and parents new log entries under containersParent, and later copies destroy their
 * GameObject.
 */
using UnityEngine;
using TMPro;

[AddComponentMenu("")]
[DisallowMultipleComponent]
public class Quest_Log : MonoBehaviour
{
    public TextMeshProUGUI logSizeTxt;
    public GameObject containersParent;
    
    public static Quest_Log _instance { get; private set; }


    private void Awake()
    {
        HandleSingleton();
    }

    private void HandleSingleton()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }

        if (_instance != this)
            Destroy(this.gameObject);
    }
}
