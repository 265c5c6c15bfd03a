/*
 * In builds only, activates each listed GameObject in Awake; in the editor they keep their saved
 * state.
 */
using UnityEngine;

public class RuntimeEnabler : MonoBehaviour
{
    public GameObject[] runtimeActiveObjects = new GameObject[0];
    
    private void Awake()
    {
        if (!Application.isEditor)
        {
            foreach (var go in runtimeActiveObjects)
            {
                go.SetActive(true);
            }
        }
    }
}
