/*
 * Keeps one persistent GameObject per name across scene loads. The static namedSingletons map
 * stores the first object registered under a name, together with a count. Later objects with the
 * same name raise the count and destroy themselves. Each OnDestroy lowers the count again and
 * removes the entry once it is at one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

[Serializable]
public class StringGameObjDict : UnitySerializedDictionary<string, Tuple<GameObject, int>> { }

public class NamedSingleton : MonoBehaviour
{
    public static StringGameObjDict namedSingletons = new();

    private void Awake()
    {
        if (namedSingletons.ContainsKey(gameObject.name) &&
            namedSingletons[gameObject.name].Item1 != gameObject)
        {
            var tuple = namedSingletons[gameObject.name];
            // Tuple is immutable, so a new one replaces the entry; the duplicate's own OnDestroy
            // then brings the count back down.
            tuple                                     = new Tuple<GameObject, int>(tuple.Item1, tuple.Item2 + 1);
            namedSingletons[gameObject.name]          = tuple;
            Destroy(gameObject);
        }
        else
        {
            Subscribe();
            DontDestroyOnLoad(gameObject);
            namedSingletons.Add(gameObject.name, new Tuple<GameObject, int>(gameObject, 1));
        }
    }

    private void OnSceneLoaded(Scene s, LoadSceneMode mode)
    {
        // Loading any scene with build index 0 or 1 destroys the kept object.
        if (s.buildIndex < 2)
        {
            Destroy(gameObject);
        }
    }

    private void Subscribe()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Unsubscribe()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnDestroy()
    {
        if (namedSingletons.ContainsKey(gameObject.name))
        {
            Unsubscribe();
            var tuple = namedSingletons[gameObject.name];
            // Removing the entry at count 1 lets a later object with this name register as the new
            // singleton.
            if (tuple.Item2 <= 1)
            {
                namedSingletons.Remove(gameObject.name);
            }
            else
            {
                tuple                                     = new Tuple<GameObject, int>(tuple.Item1, tuple.Item2 - 1);
                namedSingletons[gameObject.name]          = tuple;
            }
        }
    }
}
