/*
 * Cycle finds the first active toggle and activates the next one, wrapping from the last to the
 * first. It does nothing if no toggle is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleElementGroup : MonoBehaviour
{
    public KeyCode cycleKey;
	public Toggle_Elements[] toggles;

	bool firstActivation;

	private void OnEnable()
	{
		firstActivation = true;
	}

	public void Cycle()
	{
		for (int i = 0; i < toggles.Length; i++)
		{
			if(toggles[i].isActive)
			{
				int next = i + 1;
				if (next >= toggles.Length)
					next = 0;
				toggles[next].Activate();
				return;
			}
		}
	}
}
