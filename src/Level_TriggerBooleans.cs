/*
 * Fires per-state UnityEvents when the player's state changes. While enabled, PlayerStateTrigger
 * listens to EventHandler.StateChange and hands each transition to every PlayerStateEvent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class PlayerStateTrigger : MonoBehaviour
{
    public List<PlayerStateEvent> stateEvents = new List<PlayerStateEvent>();

    private void OnEnable()
    {
        EventHandler.StateChange += OnStateChange;
    }

    private void OnDisable()
    {
        EventHandler.StateChange -= OnStateChange;
    }


    private void OnStateChange(States from, States to)
    {
        foreach (PlayerStateEvent p_event in stateEvents)
        {
            p_event.ProccessTrigger(from, to);
        }
    }
}

[System.Serializable]
public class PlayerStateEvent
{
    public States    state;
    public UnityEvent OnStateEnter;
    public UnityEvent OnStateExit;

    public void ProccessTrigger(States from, States to)
    {
        // Enter is checked before exit, so a transition from a state to itself fires OnStateEnter
        // and then OnStateExit.
        if (to == state)
        {
            OnStateEnter.Invoke();
        }
        
        if (from == state)
        {
            OnStateExit.Invoke();
        }
    }
}
