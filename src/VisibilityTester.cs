/*
 * Logs a message whenever this renderer becomes visible or invisible.
 */
using UnityEngine;

public class VisibilityTester : MonoBehaviour
{
	public void OnBecameVisible()
	{
		Debug.Log("u c me");
	}

	public void OnBecameInvisible()
	{
		Debug.Log("now u don't. cunt");
	}
}
