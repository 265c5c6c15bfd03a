/*
 * Spawns the Shack prefab from Resources at Start; DestroyShack removes it and unloads unused
 * assets.
 */
using UnityEngine;

public class SceneObjectManager : MonoBehaviour
{
    public GameObject shackInstance;
    void Start() { shackInstance = Instantiate(Resources.Load<GameObject>("Shack")); }
    public void DestroyShack() { Destroy(shackInstance); Resources.UnloadUnusedAssets(); }
}
