// Stand-in for the Unity engine (UnityEngine): Engine, the host side that Unity's player would be (frames, scenes, reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host side of the engine: steps frames, holds the scene list, resets all state. Nothing in src calls it.</summary>
    public static class Engine
    {
        private const int WaitNone = 0;
        private const int WaitNextFrame = 1;
        private const int WaitSeconds = 2;
        private const int WaitEndOfFrame = 3;
        private const int WaitFixed = 4;
        private const int WaitCoroutine = 5;
        private const int WaitAsync = 6;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static MonoBehaviour[] orderedBehaviours;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<SceneLoad> pendingLoads = new List<SceneLoad>();
        private static readonly List<Action> resetActions = new List<Action>();
        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        private static readonly List<string> sceneNames = new List<string>();
        private static readonly List<int> loadedScenes = new List<int> { 1 };
        private static int activeScene = 1;
        private static bool inStep;
        private static bool inEndOfFrame;
        private static int fixedStepCount;
        private static int buildDepth;
        private static readonly List<Component> pendingActivation = new List<Component>();

        /// <summary>Every message logged through Debug, as "Type: message" (e.g. "Error: ...").</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Called by SceneManager when a scene loads, to create that scene's objects.</summary>
        public static Action<Scene> SceneBuilder;

        /// <summary>Raised after the FixedUpdate messages of each fixed step.</summary>
        public static event Action AfterFixedUpdate;

        /// <summary>Whether Debug messages are also written to the console.</summary>
        public static bool LogToConsole { get; set; } = true;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Folder that Resources.Load reads; default: the Resources folder beside Game.csproj, searched upward.</summary>
        public static string ResourcesRoot
        {
            get => Resources.Root;
            set => Resources.Root = value;
        }

        /// <summary>Application.persistentDataPath (PlayerPrefs live there).</summary>
        public static string PersistentDataPath
        {
            get => Application.persistentDataPath;
            set => Application.SetPersistentDataPath(value);
        }

        internal static bool BuildingAsset { get; set; }
        internal static int ActiveSceneHandle => activeScene;
        internal static Scene DontDestroyScene => new Scene(-1);
        internal static IReadOnlyList<string> SceneNames => sceneNames;
        internal static IReadOnlyList<int> LoadedScenes => loadedScenes;

        /// <summary>Sets the build's scene list (build index = position).</summary>
        public static void SetScenes(params string[] names)
        {
            sceneNames.Clear();
            sceneNames.AddRange(names);
        }

        /// <summary>Drops the handlers of a static event that belong to scene objects (Reset destroys them); static and plain-object handlers stay, as they would in a running program.</summary>
        public static T Prune<T>(T handlers) where T : Delegate
        {
            Delegate kept = null;
            if (handlers != null)
            {
                foreach (Delegate d in handlers.GetInvocationList())
                {
                    if (!(d.Target is Object))
                    {
                        kept = Delegate.Combine(kept, d);
                    }
                }
            }
            return (T)kept;
        }

        /// <summary>Lets a stand-in with static state clear it on Reset.</summary>
        public static void RegisterReset(Action action)
        {
            resetActions.Add(action);
        }

        /// <summary>Adds or renames a layer of the layer table.</summary>
        public static void SetLayerName(int layer, string name) => LayerMask.SetName(layer, name);

        /// <summary>Sends OnApplicationQuit to every script (the host calls it when it stops).</summary>
        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObjectRef.activeInHierarchy)
                {
                    Messages.Call(mb, "OnApplicationQuit");
                }
            }
        }

        /// <summary>Changes Application.isFocused and sends OnApplicationFocus and focusChanged.</summary>
        public static void SetFocus(bool focused)
        {
            Application.SetFocused(focused);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObjectRef.activeInHierarchy)
                {
                    Messages.CallWithValue(mb, "OnApplicationFocus", focused);
                }
            }
        }

        /// <summary>Calls the static [RuntimeInitializeOnLoadMethod] methods of that load type (no argument = AfterSceneLoad).</summary>
        public static void RunRuntimeInitializeMethods(Assembly asm, RuntimeInitializeLoadType when)
        {
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    RuntimeInitializeOnLoadMethodAttribute attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && attr.loadType == when && m.GetParameters().Length == 0)
                    {
                        try
                        {
                            m.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the action with Awake/OnEnable held back, then sends them to what it created or activated, as a scene
        /// load does (so fields set while building are in place when Awake runs). Scene loads use it around SceneBuilder.
        /// </summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                Component[] pending = pendingActivation.ToArray();
                pendingActivation.Clear();
                foreach (Component c in pending)
                {
                    if (!c.destroyed && c.gameObjectRef.activeInHierarchy)
                    {
                        c.EngineActiveChanged(true);
                    }
                }
            }
        }

        /// <summary>Runs one frame: pending scene loads (and what they destroyed), input, Start, fixed steps, Update, Invokes, coroutines, LateUpdate, OnRenderObject (the render), end of frame, deferred Destroy.</summary>
        public static void Step(float deltaTime)
        {
            inStep = true;
            try
            {
                if (ProcessSceneLoads())
                {
                    ProcessDestroys();
                }
                Time.frameCount++;
                UnityEngine.InputSystem.InputSystem.Update();
                // Unity clamps deltaTime to Time.maximumDeltaTime; here the given length is used
                // unclamped, so one long Step runs every fixed step it spans in the loop below.
                Time.unscaledDeltaTime = deltaTime;
                Time.scaledDelta = deltaTime * Time.timeScale;
                Time.timeValue += Time.scaledDelta;
                Time.unscaledTimeValue += deltaTime;
                Time.realtimeValue += deltaTime;
                Time.smoothDeltaTime = Time.frameCount == 1 ? Time.scaledDelta : Time.smoothDeltaTime + (Time.scaledDelta - Time.smoothDeltaTime) * 0.2f;

                RunStarts();
                while (Time.fixedDeltaTime > 0f && Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1E-6)
                {
                    Time.fixedTimeValue += Time.fixedDeltaTime;
                    fixedStepCount++;
                    Time.inFixedStep = true;
                    try
                    {
                        RunStarts();
                        Dispatch("FixedUpdate");
                        AfterFixedUpdate?.Invoke();
                        ResumeCoroutines(WaitFixed);
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                }
                RunStarts();
                RunInvokes();
                Dispatch("Update");
                ResumeCoroutines(WaitNextFrame);
                Dispatch("LateUpdate");
                // Unity sends OnRenderObject after each camera renders the scene; here it is
                // dispatched once per frame, with no camera and nothing rendered.
                Dispatch("OnRenderObject");
                inEndOfFrame = true;
                ResumeCoroutines(WaitEndOfFrame);
                inEndOfFrame = false;
                ProcessDestroys();
            }
            finally
            {
                inStep = false;
                inEndOfFrame = false;
                Time.inFixedStep = false;
            }
        }

        /// <summary>Runs frames of the given length until the given time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1E-6f; t += deltaTime)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Clears every object and all engine state, then calls the registered reset actions.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && !go.isAsset && go.transformRef.parentRef == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            orderedBehaviours = null;
            foreach (Coroutine co in coroutines)
            {
                co.finished = true;
            }
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            pendingLoads.Clear();
            pendingActivation.Clear();
            buildDepth = 0;
            sceneNames.Clear();
            loadedScenes.Clear();
            loadedScenes.Add(1);
            activeScene = 1;
            fixedStepCount = 0;
            SceneBuilder = null;
            QuitRequested = false;
            BuildingAsset = false;
            Log.Clear();
            Time.Clear();
            SceneManager.ClearEvents();
            Application.Clear();
            PlayerPrefs.Clear();
            Resources.Clear();
            LayerMask.Clear();
            // Random is reseeded with 0 on every Reset, so the same sequence comes back after each
            // Reset, unlike a Unity player, which seeds itself differently at startup.
            Random.InitState(0);
            foreach (Action action in resetActions.ToArray())
            {
                action();
            }
        }

        internal static void RegisterGameObject(GameObject go)
        {
            go.sceneHandle = activeScene;
            gameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                orderedBehaviours = null;
            }
        }

        internal static List<GameObject> LiveGameObjects() => new List<GameObject>(gameObjects);

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in gameObjects)
            {
                if (go.transformRef == t)
                {
                    return i;
                }
                if (go.transformRef.parentRef == null)
                {
                    i++;
                }
            }
            return 0;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed || !(includeInactive || go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (buildDepth > 0)
            {
                pendingActivation.Add(c);
            }
            else
            {
                c.EngineActiveChanged(true);
            }
        }

        internal static void PropagateActive(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.destroyed && go.activeInHierarchy == active)
                {
                    if (active)
                    {
                        Activate(c);
                    }
                    else
                    {
                        c.EngineActiveChanged(false);
                    }
                }
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                GameObject cg = child.gameObjectRef;
                if (!cg.destroyed && cg.activeSelfValue && cg.activeInHierarchy == active)
                {
                    PropagateActive(cg, active);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, double> entry in pendingDestroy.ToArray())
            {
                if (entry.Value <= Time.timeValue + 1E-6)
                {
                    pendingDestroy.RemoveAll(p => ReferenceEquals(p.Key, entry.Key) && p.Value == entry.Value);
                    if (!entry.Key.destroyed)
                    {
                        DestroyNow(entry.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.isAsset)
                {
                    Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                    return;
                }
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        c.EngineActiveChanged(false);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken)
                        {
                            Messages.Call(mb, "OnDestroy");
                        }
                    }
                }
                go.transformRef.parentRef?.children.RemoveAll(t => ReferenceEquals(t, go.transformRef));
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    gameObjects.RemoveAll(x => ReferenceEquals(x, g));
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb)
                        {
                            RemoveBehaviour(mb);
                        }
                    }
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                comp.EngineActiveChanged(false);
                if (comp is MonoBehaviour mb)
                {
                    if (mb.awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                    RemoveBehaviour(mb);
                }
                comp.destroyed = true;
                comp.gameObjectRef?.components.RemoveAll(x => ReferenceEquals(x, comp));
            }
            else if (obj is ScriptableObject so)
            {
                Messages.Call(so, "OnDisable");
                Messages.Call(so, "OnDestroy");
                so.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transformRef.children)
            {
                Collect(child.gameObjectRef, into);
            }
        }

        private static void RemoveBehaviour(MonoBehaviour mb)
        {
            behaviours.RemoveAll(x => ReferenceEquals(x, mb));
            orderedBehaviours = null;
            StopCoroutines(mb, null);
            invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
        }

        private static MonoBehaviour[] Ordered()
        {
            if (orderedBehaviours == null)
            {
                orderedBehaviours = behaviours.Select((b, i) => (b, i)).OrderBy(p => OrderOf(p.b.GetType())).ThenBy(p => p.i).Select(p => p.b).ToArray();
            }
            return orderedBehaviours;
        }

        private static int OrderOf(Type t)
        {
            if (!executionOrder.TryGetValue(t, out int order))
            {
                order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
                executionOrder[t] = order;
            }
            return order;
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Ordered())
                {
                    if (!mb.started && !mb.destroyed && mb.awoken && mb.enabledValue && mb.gameObjectRef.activeInHierarchy && !DestroyDue(mb))
                    {
                        mb.started = true;
                        any = true;
                        Messages.Call(mb, "Start");
                    }
                }
            }
        }

        /// <summary>Whether a Destroy of the script, its object or a parent is due this frame: Unity starts no such script.</summary>
        private static bool DestroyDue(MonoBehaviour mb)
        {
            foreach (KeyValuePair<Object, double> entry in pendingDestroy)
            {
                if (entry.Value <= Time.timeValue + 1E-6 && (ReferenceEquals(entry.Key, mb) || (entry.Key is GameObject go && mb.transform.IsChildOf(go.transformRef))))
                {
                    return true;
                }
            }
            return false;
        }

        private static void Dispatch(string message)
        {
            foreach (MonoBehaviour mb in Ordered())
            {
                if (mb.started && !mb.destroyed && mb.enabledValue && mb.gameObjectRef.activeInHierarchy)
                {
                    Messages.Call(mb, message);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float delay, float repeatRate)
        {
            invokes.Add(new InvokeEntry { target = target, methodName = methodName, time = Time.timeValue + delay, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string methodName)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour target, string methodName)
        {
            return invokes.Any(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || entry.time > Time.timeValue + 1E-6)
                {
                    continue;
                }
                if (entry.target.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.time += entry.repeatRate;
                }
                else
                {
                    invokes.Remove(entry);
                }
                if (!Messages.Call(entry.target, entry.methodName))
                {
                    Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.methodName + " couldn't be called.");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && (match == null || match(co)))
                {
                    co.finished = true;
                    coroutines.Remove(co);
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            co.waitKind = WaitNone;
            while (!co.finished)
            {
                System.Collections.IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is System.Collections.IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine child)
                {
                    if (child.finished)
                    {
                        continue;
                    }
                    co.waitKind = WaitCoroutine;
                    child.waiters.Add(co);
                    return;
                }
                co.waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    co.waitKind = WaitSeconds;
                    co.waitTime = Time.timeValue + seconds.seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    co.waitKind = WaitEndOfFrame;
                    co.waitFrame = inStep && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                }
                else if (current is WaitForFixedUpdate)
                {
                    co.waitKind = WaitFixed;
                    co.waitFrame = Time.inFixedStep ? fixedStepCount : fixedStepCount + 1;
                }
                else if (current is AsyncOperation op)
                {
                    co.waitKind = WaitAsync;
                    co.waitOperation = op;
                }
                else
                {
                    co.waitKind = WaitNextFrame;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
            foreach (Coroutine waiter in co.waiters.ToArray())
            {
                if (!waiter.finished && waiter.waitKind == WaitCoroutine)
                {
                    Advance(waiter);
                }
            }
            co.waiters.Clear();
        }

        private static void ResumeCoroutines(int phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished)
                {
                    continue;
                }
                bool ready;
                switch (co.waitKind)
                {
                    case WaitNextFrame:
                        ready = phase == WaitNextFrame && Time.frameCount > co.waitFrame;
                        break;
                    case WaitSeconds:
                        ready = phase == WaitNextFrame && Time.frameCount > co.waitFrame && Time.timeValue + 1E-6 >= co.waitTime;
                        break;
                    case WaitAsync:
                        ready = phase == WaitNextFrame && Time.frameCount > co.waitFrame && co.waitOperation.isDone;
                        break;
                    case WaitEndOfFrame:
                        ready = phase == WaitEndOfFrame && Time.frameCount >= co.waitFrame;
                        break;
                    case WaitFixed:
                        ready = phase == WaitFixed && fixedStepCount >= co.waitFrame;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        internal static void RequestSceneLoad(int buildIndex, LoadSceneMode mode, AsyncOperation operation)
        {
            pendingLoads.Add(new SceneLoad { buildIndex = buildIndex, mode = mode, operation = operation });
        }

        private static bool ProcessSceneLoads()
        {
            bool loaded = false;
            foreach (SceneLoad load in pendingLoads.ToArray())
            {
                if (load.operation != null)
                {
                    // The progress of an async load jumps straight to 0.9 on the first Step that
                    // sees it, and the scene activates on a later Step once allowSceneActivation
                    // is true; in Unity, progress rises while the scene actually loads.
                    if (load.operation.progress < 0.9f)
                    {
                        load.operation.progress = 0.9f;
                        continue;
                    }
                    if (!load.operation.allowSceneActivation)
                    {
                        continue;
                    }
                }
                pendingLoads.Remove(load);
                LoadSceneNow(load.buildIndex, load.mode);
                load.operation?.Complete();
                loaded = true;
            }
            return loaded;
        }

        internal static void LoadSceneNow(int buildIndex, LoadSceneMode mode)
        {
            int handle = buildIndex + 1;
            Scene scene = new Scene(handle);
            Scene old = new Scene(activeScene);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (!go.destroyed && go.transformRef.parentRef == null && !go.dontDestroy)
                    {
                        DestroyNow(go);
                    }
                }
                int[] unloaded = loadedScenes.ToArray();
                loadedScenes.Clear();
                foreach (int h in unloaded)
                {
                    SceneManager.RaiseUnloaded(new Scene(h));
                }
                loadedScenes.Add(handle);
                activeScene = handle;
                Time.levelLoadTime = Time.timeValue;
                Build(() => SceneBuilder?.Invoke(scene));
                SceneManager.RaiseActiveChanged(old, scene);
                SceneManager.RaiseLoaded(scene, mode);
            }
            else
            {
                if (!loadedScenes.Contains(handle))
                {
                    loadedScenes.Add(handle);
                }
                activeScene = handle;
                try
                {
                    Build(() => SceneBuilder?.Invoke(scene));
                }
                finally
                {
                    activeScene = old.handle;
                }
                SceneManager.RaiseLoaded(scene, mode);
            }
        }

        internal static void UnloadScene(int handle)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transformRef.parentRef == null && !go.dontDestroy && go.sceneHandle == handle)
                {
                    DestroyNow(go);
                }
            }
            loadedScenes.Remove(handle);
            if (activeScene == handle && loadedScenes.Count > 0)
            {
                activeScene = loadedScenes[0];
            }
            SceneManager.RaiseUnloaded(new Scene(handle));
        }

        internal static void SetActiveScene(int handle)
        {
            Scene old = new Scene(activeScene);
            activeScene = handle;
            SceneManager.RaiseActiveChanged(old, new Scene(handle));
        }

        internal static List<GameObject> RootsOf(int handle)
        {
            return gameObjects.Where(g => !g.destroyed && g.transformRef.parentRef == null && (handle == -1 ? g.dontDestroy : !g.dontDestroy && g.sceneHandle == handle)).ToList();
        }

        internal static void AddLog(LogType type, string message, string stackTrace)
        {
            string line = type + ": " + message;
            lock (Log)
            {
                Log.Add(line);
            }
            if (LogToConsole)
            {
                Console.WriteLine(type == LogType.Exception ? line + Environment.NewLine + stackTrace : line);
            }
            Application.RaiseLog(message, stackTrace, type);
        }

        internal static void RequestQuit()
        {
            // Unity's Application.Quit shuts the player down; here it only sets QuitRequested, and
            // nothing in Engine stops stepping because of it.
            QuitRequested = true;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string methodName;
            public double time;
            public float repeatRate;
        }

        private sealed class SceneLoad
        {
            public int buildIndex;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }
    }
}
