/*
 * Keeps this object alive across scene loads, and its methods load build index 0 or 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene_Mananger : MonoBehaviour
{
    public GameObject player;

    /// <summary>
    /// If Find returns a different object with this name, that one is destroyed and this newer copy
    /// survives; Find returns only one match.
    /// </summary>
    void Awake() { DontDestroyOnLoad(this.gameObject); if (GameObject.Find(this.gameObject.name) && GameObject.Find(this.gameObject.name) != this.gameObject) { Destroy(GameObject.Find(this.gameObject.name)); } }
    public void LoadScene0(Transform spawnPoint) { SceneManager.LoadScene(0); }
    public void LoadScene1(Transform spawnPoint) { SceneManager.LoadScene(1); }
}
