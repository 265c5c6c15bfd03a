/*
 * Destroys its GameObject selfdestruct_in seconds after Start, raising onDestroy with it first;
 * ResetTime restarts the wait.
 */
using MackySoft.SerializeReferenceExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelfDestruct : MonoBehaviour
{
	public float selfdestruct_in = 4f;
    bool destroyCalled = false;
	public UnityEvent<GameObject> onDestroy;
	void Start()
	{
		if (this.selfdestruct_in != 0)
		{
            coroutine = StartCoroutine(DestroyCoroutine());
        }
	}

    private void OnEnable()
    {
        // Set once the countdown starts, so re-enabling after an interruption destroys at once,
        // skipping onDestroy.
        if (destroyCalled)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator DestroyCoroutine()
    {
        destroyCalled = true;
		yield return new WaitForSeconds(this.selfdestruct_in);
        onDestroy?.Invoke(this.gameObject);
		Destroy(this.gameObject);
	}

    Coroutine coroutine;
    public void ResetTime()
    {
        // With a zero delay no countdown exists, so nothing restarts.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = StartCoroutine(DestroyCoroutine());
        }
    }
}
