using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A basic singleton that allows for one instance of a script to exist in any given
/// scene.
/// </summary>
/// <typeparam name="T">type of singleton</typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : Component
{
    /// <summary>
    /// Set only by the first Awake of this type; later copies are destroyed in their own Awake and
    /// never replace it.
    /// </summary>
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        //first occurance of a new singleton
        if (Instance == null)
        {
            // Instance is set before Subscribe, so only the surviving copy listens for scene
            // loads.
            Instance = this as T;
            DontDestroyOnLoad(this);

            Subscribe();
            return;
        }

        //if we already have a singleton of this type, and its not this one
        if (Instance.gameObject != gameObject)
            Destroy(gameObject);
    }

    /// <summary>
    /// Loading a scene with build index 0 or 1 destroys the persistent instance; it survives only
    /// loads of index 2 and above.
    /// </summary>
    protected virtual void OnSceneLoaded(Scene s, LoadSceneMode mode)
    {
        //if doesnt exist in the scene flow, kill it
        if (s.buildIndex < 2)
            Destroy(gameObject);
    }

    protected virtual void Subscribe()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected virtual void Unsubscribe()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    protected virtual void OnDestroy()
    {
        Unsubscribe();

        // Cleared only when the destroyed object owns Instance, so destroying a duplicate leaves
        // the first in place.
        if (Instance && Instance.gameObject == gameObject)
            Instance = null;
    }
}
