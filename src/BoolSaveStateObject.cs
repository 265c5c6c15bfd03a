/*
 * Keeps one boolean per object in the current level's save data, keyed by the object's world
 * position, and replays it through UnityEvents. Save and Load are hooked to the static
 * EventHandler events for the object's whole lifetime. SetState fires OnActive or OnInactive. Load
 * fires those too, plus OnActiveLoad or OnInactiveLoad. When the value is true and the object is
 * running, a coroutine waits startDelay seconds and then fires OnDelayActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BoolSaveStateObject : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Seconds WaitForEvent waits before invoking OnDelayActive.
    /// </summary>
    public float startDelay = 0.5f;
    public bool debugInfo;

    public bool state;
    public UnityEvent OnActive;
    public UnityEvent OnInactive;


    public UnityEvent OnDelayActive;

    /// <summary>
    /// Fired only by Load: OnActiveLoad runs before OnActive, and OnInactiveLoad runs after
    /// OnInactive.
    /// </summary>
    public UnityEvent OnActiveLoad;
    public UnityEvent OnInactiveLoad;
    #endregion Variables

    #region Debugging

    private void ConditionalDebug(string s)
    {
        if (debugInfo)
            Debug.Log(s);
    }
    #endregion Debugging

    #region Settup
    private void Awake()
    {
        ConditionalDebug("Awake");
        // Subscribing in Awake rather than OnEnable keeps the object saving and loading while it
        // is disabled. The removal in OnDestroy stops the static events from calling into a
        // destroyed component.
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

    public void SetState(bool s)
    {
        ConditionalDebug("Setting state to " + s);
        state = s;

        if (s) //==true
        {
            OnActive.Invoke();  

            // Unity does not start coroutines on an inactive GameObject, so OnDelayActive is
            // skipped when the object is inactive or disabled.
            if (gameObject.activeSelf && isActiveAndEnabled)
                StartCoroutine("WaitForEvent");
        }
        else //== false
            OnInactive.Invoke();
    }

    public void Save()
    {
        if (SaveManager.activeSave != null)
        {
            ConditionalDebug("Saving as " + state);
            // The position is the key, so two objects at the same spot share one entry, and an
            // object that moves between save and load looks up a different key.
            SerializableVector3 pos = new SerializableVector3(transform.position);

            // Add throws on an existing key, so an existing entry is overwritten through the
            // indexer instead.
            if (!SaveManager.activeLevelData.boolSaveStateObjects.ContainsKey(pos))
                SaveManager.activeLevelData.boolSaveStateObjects.Add(pos, state);
            else
                SaveManager.activeLevelData.boolSaveStateObjects[pos] = state;
        }
    }

    

    public void Load()
    {
        if (SaveManager.activeSave != null)
        {
            SerializableVector3 pos = new SerializableVector3(transform.position);
            // An object with no stored entry loads as false.
            if (SaveManager.activeLevelData.boolSaveStateObjects.ContainsKey(pos))
                state = SaveManager.activeLevelData.boolSaveStateObjects[pos];
            else
                state = false;

            ConditionalDebug("Loading as " + state);
            if (state) //==true
            {
                OnActiveLoad.Invoke();
                OnActive.Invoke();

                if (gameObject.activeSelf && isActiveAndEnabled)
                    StartCoroutine("WaitForEvent");
            }
            else //== false 
            {
                OnInactive.Invoke();
                OnInactiveLoad.Invoke();
            }

        }
        else
        {
            // Without an active save, the object is reset to false and the inactive events still
            // fire.
            state = false;
            OnInactive.Invoke();
            OnInactiveLoad.Invoke();
        }
    }

    /// <summary>
    /// Started by its string name, so renaming this method silently stops OnDelayActive from
    /// firing.
    /// </summary>
    private IEnumerator WaitForEvent()
    {
        yield return new WaitForSeconds(startDelay);
        OnDelayActive.Invoke();
    }
    #endregion


}
