/*
 * Takes manual control of garbage collection and pools destructible objects. On Start it disables
 * the collector and subscribes to three collection events and to scene unloads. Each collection
 * briefly re-enables the collector, stores Steam stats, collects and disables it again. Each gate
 * is a threshold on lasttimecollected. The static pool keeps deactivated objects in queues keyed
 * by name without "(Clone)" suffixes: CacheDestructible fills the queues, and
 * InstantiateDestructible drains them before falling back to Instantiate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

using UnityEngine.SceneManagement;
using System.Linq;
using Steamworks;

public class GarbageManager : MonoBehaviour
{
    /// <summary>
    /// Each queue holds inactive objects sharing one base name. A queue is removed as soon as it
    /// empties, so every stored queue has at least one item.
    /// </summary>
    public static List<Queue<GameObject>> m_ListOfDestructibleObjs = new List<Queue<GameObject>>();
    static GameObject foundobj;
    static Queue<GameObject> newqueue;

    public static float timeforGC = 30;
    /// <summary>
    /// Seconds-style counter compared with the 30, 240 and 360 thresholds below; it is reset to 0
    /// after each collection.
    /// </summary>
    public static float lasttimecollected;
    public static float lasttimecalled;
    EnemyManager enemyManager;

    private void Start()
    {
        // With the collector disabled, the heap grows until one of the collection events runs.
        GarbageCollector.GCMode = GarbageCollector.Mode.Disabled;
        EventHandler.CollectGarbage += CollectGarbage;
        EventHandler.TryCollectGarbage += TryCollectGarbage;
        EventHandler.ForceCollectGarbage += ForceCollectGarbage;
        SceneManager.sceneUnloaded += GConSceneUnloaded;

        enemyManager = Singleton<GameManager>.Instance.gameObject.GetComponent<EnemyManager>();
    }

    void GConSceneUnloaded(Scene previousscene)
    {
        ClearPool();
        CollectGarbage();
    }

    /// <summary>
    /// Collects only after the counter passes 240.
    /// </summary>
    void TryCollectGarbage()
    {
        if (lasttimecollected > 240f)
        {
            CollectGarbage();
        }
    }

    void CollectGarbage()
    {
        // Below 30 every request is ignored, including those from TryCollectGarbage and
        // ForceCollectGarbage.
        if (lasttimecollected < 30f)
            return;

        GarbageCollector.GCMode = GarbageCollector.Mode.Enabled;

        // Stats are stored before each collection, and only when Steam has been initialized.
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
        System.GC.Collect();
        GarbageCollector.GCMode = GarbageCollector.Mode.Disabled;
        lasttimecollected = 0;
    }

    /// <summary>
    /// At 360 or more it collects unconditionally. Otherwise it collects only if the player is in
    /// one of the listed states, nearly still (animator Speed no more than 0.1), and no enemies are
    /// in combat. lasttimecalled is reset on both paths.
    /// </summary>
    void ForceCollectGarbage()
    {
        if (lasttimecollected >= 360f)
        {
            CollectGarbage();
            lasttimecalled = 0;
            return;
        }

        if (Singleton<Player>.Instance.currentState.state == States.Grounded || 
            Singleton<Player>.Instance.currentState.state == States.Dead || 
            Singleton<Player>.Instance.currentState.state == States.Building ||
            Singleton<Player>.Instance.currentState.state == States.Edit || 
            Singleton<Player>.Instance.currentState.state == States.Swimming || 
            Singleton<Player>.Instance.currentState.state == States.Watering ||
            Singleton<Player>.Instance.currentState.state == States.Screenshot || 
            Singleton<Player>.Instance.currentState.state == States.InMenu)
        {
            if (Singleton<Player>.Instance.animator.GetFloat("Speed") <= 0.1f
                && enemyManager != null && enemyManager.enemiesInCombat.Count == 0)
            {
                CollectGarbage();
            }
        }
        lasttimecalled = 0;
    }

    /// <summary>
    /// Drops every pooled reference; the pooled objects are not destroyed here.
    /// </summary>
    void ClearPool()
    {
        newqueue = null;
        foundobj = null;
        m_ListOfDestructibleObjs.Clear();
        m_ListOfDestructibleObjs.TrimExcess();
    }

    /// <summary>
    /// Finds the queue whose front object shares the given object's base name. Peek relies on every
    /// stored queue holding at least one item.
    /// </summary>
    static bool CheckForAvailableDestructibles(GameObject destructibleobj, out Queue<GameObject> foundqueue)
    {
        //Check if list empty
        if (m_ListOfDestructibleObjs.Count == 0)
        {
            foundqueue = null;
            return false;
        }

        //Else check if list contains the object
        foreach (Queue<GameObject> q in m_ListOfDestructibleObjs)
        {
            foundobj = q.Peek();
            // Matches by name with any "(Clone)" suffix ignored, so a clone named "Rock(Clone)"
            // matches the prefab "Rock" but not a prefab named "RockLarge".
            if (foundobj != null && BaseName(foundobj.name) == BaseName(destructibleobj.name))
            {
                foundqueue = q;
                return true;
            }
        }
        foundqueue = null;
        return false;
    }

    /// <summary>
    /// Strips repeated suffixes, so "Rock(Clone)(Clone)" becomes "Rock".
    /// </summary>
    private static string BaseName(string name)
    {
        while (name.EndsWith("(Clone)"))
            name = name.Substring(0, name.Length - "(Clone)".Length);
        return name;
    }

    /// <summary>
    /// Reuses a pooled object by moving and activating it. A queue emptied this way is removed so
    /// later Peek calls never meet an empty queue.
    /// </summary>
    public static GameObject InstantiateDestructible(GameObject obj, Vector3 pos, Quaternion rot)
    {
        if (CheckForAvailableDestructibles(obj, out Queue<GameObject> q) == true)
        {
            foundobj = q.Dequeue();
            foundobj.transform.position = pos;
            foundobj.transform.rotation = rot;
            foundobj.SetActive(true);

            if (q.Count == 0)
            {
                m_ListOfDestructibleObjs.Remove(q);
                m_ListOfDestructibleObjs.TrimExcess();
            }
            return foundobj;
        }
        else
        {
            return Instantiate(obj, pos, rot);
        }
    }

    /// <summary>
    /// Deactivates the object and reloads its pickup, if one is given, before pooling it in the
    /// queue for its base name or in a new queue.
    /// </summary>
    public static void CacheDestructible(GameObject obj, Item_Pickup itempickup)
    {
        obj.SetActive(false);

        if (itempickup)
            itempickup.Reload();

        if (CheckForAvailableDestructibles(obj, out Queue<GameObject> q) == true)
        {
            q.Enqueue(obj);
        }
        else
        {
            newqueue = new Queue<GameObject>();
            newqueue.Enqueue(obj);
            m_ListOfDestructibleObjs.Add(newqueue);
        }
    }

    /// <summary>
    /// Turns automatic collection back on and removes every subscription made in Start.
    /// </summary>
    private void OnDisable()
    {
        GarbageCollector.GCMode = GarbageCollector.Mode.Enabled;
        EventHandler.CollectGarbage -= CollectGarbage;
        EventHandler.ForceCollectGarbage -= ForceCollectGarbage;
        SceneManager.sceneUnloaded -= GConSceneUnloaded;
        EventHandler.TryCollectGarbage -= TryCollectGarbage;
    }
}
