/*
 * Stores a boolean under a string key in SaveManager.activeSave itself rather than in the
 * per-level data, so objects with equal keys share one entry. Save and Load are tied to the static
 * EventHandler events from Awake until OnDestroy. Load only reads the stored value when the state
 * is still false. It then fires Activate or Deactivate through TriggerEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class InterSceneSaveObject : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Dictionary key; every object using the same key reads and writes the same value.
    /// </summary>
    public string key;

    public bool state;

    //These events are created in the inspector
    public UnityEvent Activate;
    public UnityEvent Deactivate;

    //Debugging
    public bool debugInfo;
    #endregion Variables
    
    #region Debugging

    private void ConditionalDebug(string s)
    {
        if (debugInfo)
            Debug.LogFormat("{0} - {1}", name, s);
    }
    #endregion Debugging

    #region Settup
    private void Awake()
    {
        ConditionalDebug("Awake");
        EventHandler.SaveMiscLevelInfo += Save;
        EventHandler.LoadMiscLevelInfo += Load;
    }

    private void OnDestroy()
    {
        ConditionalDebug("Destroy");
        EventHandler.SaveMiscLevelInfo -= Save;
        EventHandler.LoadMiscLevelInfo -= Load;
    }
    #endregion Settup

    

    #region Methods

    public void SetState(bool b)
    {
        ConditionalDebug("Set State to = " + b);
        state = b;

        TriggerEvents();
    }

    /// <summary>
    /// Public, so the events can be replayed without changing state.
    /// </summary>
    public void TriggerEvents()
    {
        if (state)
        {
            Activate.Invoke();
        } else {
            Deactivate.Invoke();
        }
    }

    private void Save()
    {
        // Overwrites the entry when the key exists, otherwise adds it, since Add throws on a
        // duplicate key.
        if (SaveManager.activeSave.interSceneObjects.Count > 0 && SaveManager.activeSave.interSceneObjects.ContainsKey(key))
        {
            SaveManager.activeSave.interSceneObjects[key] = state;
        }
        else //Create new entry
        {
            SaveManager.activeSave.interSceneObjects.Add(key, state);
        }
        ConditionalDebug(string.Format("Saving key: {0} as {1}", key, state));
    }

    private void Load()
    {
        // An object already true keeps its state and fires no events here.
        if (state)
        {
            //It's possible OnEnable occurs before load. This will just ensure that everything is how it should be
            ConditionalDebug(string.Format("{0} state is true BEFORE load. Ensure this is okay", name));
            return;
        }
        // This branch is reached only when the state is false. If the key is absent, the state
        // stays false, so Deactivate fires.
        if (SaveManager.activeSave.interSceneObjects.ContainsKey(key))
        {
            state = SaveManager.activeSave.interSceneObjects[key];
            ConditionalDebug(string.Format("Loading key: '{0}' as {1}", key, state));
        }

        TriggerEvents();
    }
    #endregion



}
