/*
 * Shows each tutorial prompt at most once. ShowPrompt skips keys the tutorial database already
 * marks as shown; otherwise it pauses time, activates the matching object and marks the key as
 * shown.
 */
using UnityEngine;

[System.Serializable]
public class TutorialPromptDict : UnitySerializedDictionary<string, bool> { }

[System.Serializable]
public class TutorialObjectDict : UnitySerializedDictionary<string, GameObject> { }

public class TutorialPromptManager : MonoBehaviour
{
	public TutorialObjectDict tutorialPrompts = new TutorialObjectDict();


	private void OnEnable()
	{
		EventHandler.PromptActivated += ShowPrompt;
	}

	private void OnDisable()
	{
		EventHandler.PromptActivated -= ShowPrompt;
	}

	public void ShowPrompt(string s) {

		if (DataBase_Manager.TutorialDataBase.prompts[s])
			return;

		if (tutorialPrompts.ContainsKey(s)) {
			// Pauses the game; ClosePrompt sets the time scale back to 1, and SetAnimatorTime lets
			// child animators keep playing while paused.
			Time.timeScale = 0;
			tutorialPrompts[s].SetActive(true);
			DataBase_Manager.TutorialDataBase.prompts[s] = true;
		}
		else
			Debug.LogErrorFormat("{0} is not a key in the dictionary", s);
    }

	public void ClosePrompt()
	{
		Time.timeScale = 1;
	}

	public void SetAnimatorTime() {
		Animator[] animators = GetComponentsInChildren<Animator>(true);

        foreach (Animator a in animators) {
			a.updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}
}
