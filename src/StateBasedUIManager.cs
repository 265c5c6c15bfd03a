using System;
using UnityEngine;

public class StateBasedUIManager : MonoBehaviour
{
    //Public Variables
    public StateBasedUI[] stateUI;

    //Unity Methods
	void OnEnable() {
		EventHandler.StateChange += ActivateStateUI;
		// Applies the grounded layout at once rather than waiting for the first state change.
		ActivateStateUI(States.Grounded, States.Grounded);
	}


	void OnDisable() {
		EventHandler.StateChange -= ActivateStateUI;

	}

	//Custom Methods
	void ActivateStateUI(States from, States to) {
        foreach (StateBasedUI ui in stateUI) {
            ui.UI.SetActive(ui.ActiveForState(to));
        }
    }

    public void ChangeStateThroughUI(int state)
    {
        // The int is cast straight to States, so it must match the enum's underlying values.
        PlayerInfo.player.ChangeState((States)state);
    }
}

[Serializable]
public class StateBasedUI {
    //Public Variables
    public GameObject UI;         //UI Object you want to toggle
    public States[] activeStates; //Place all states you want the UI active for here

    /// <summary>
    /// True if currentState appears anywhere in activeStates; an empty array never activates the
    /// UI.
    /// </summary>
    public bool ActiveForState(States currentState) {
        foreach (States state in activeStates) {
            if(state == currentState) {
                return true;
            }
        }
        return false;
    }
}
