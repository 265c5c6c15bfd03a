/*
 * Collects every active DontDestoryLoadScript in the loaded scenes into singletons when Start
 * runs.
 */
using UnityEngine;

public class ComponentFinder : MonoBehaviour
{
    public DontDestoryLoadScript[] singletons = new DontDestoryLoadScript[0];
    private void Start()
    {
        singletons = FindObjectsOfType<DontDestoryLoadScript>();
    }
}
