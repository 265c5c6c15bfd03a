// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes against the host's scene list.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene is loaded.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>A scene of the host's list (handle = build index + 1; -1 = DontDestroyOnLoad).</summary>
    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        private readonly int handleValue;

        internal Scene(int handle)
        {
            handleValue = handle;
        }

        public int handle => handleValue;

        public string name
        {
            get
            {
                if (handleValue == -1)
                {
                    return "DontDestroyOnLoad";
                }
                int index = handleValue - 1;
                if (index < 0)
                {
                    return null;
                }
                return index < Engine.SceneNames.Count ? System.IO.Path.GetFileNameWithoutExtension(Engine.SceneNames[index]) : "Scene" + index;
            }
        }

        public int buildIndex => handleValue > 0 ? handleValue - 1 : -1;
        public string path => buildIndex >= 0 ? SceneUtility.GetScenePathByBuildIndex(buildIndex) : "";
        public bool isLoaded => handleValue == -1 || new List<int>(Engine.LoadedScenes).Contains(handleValue);
        public int rootCount => Engine.RootsOf(handleValue).Count;

        public bool IsValid() => handleValue != 0;

        public GameObject[] GetRootGameObjects() => Engine.RootsOf(handleValue).ToArray();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(Engine.RootsOf(handleValue));
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handleValue == rhs.handleValue;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handleValue != rhs.handleValue;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override int GetHashCode() => handleValue;
    }

    /// <summary>Loads scenes of the host's list (Engine.SetScenes); the host fills them (Engine.SceneBuilder).</summary>
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Engine.LoadedScenes.Count;
        public static int sceneCountInBuildSettings => Engine.SceneNames.Count;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneHandle);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Engine.SetActiveScene(scene.handle);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(Engine.LoadedScenes[index]);

        public static Scene GetSceneByName(string name)
        {
            // Any scene in the build list gives a valid Scene here, loaded or not, whereas Unity
            // searches only the loaded scenes and returns an invalid Scene otherwise.
            int index = IndexOf(name);
            return index >= 0 ? new Scene(index + 1) : default(Scene);
        }

        /// <summary>
        /// This also returns a valid Scene for a build index whose scene is not loaded, whereas
        /// Unity returns a valid Scene only when that scene is loaded.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < Engine.SceneNames.Count ? new Scene(buildIndex + 1) : default(Scene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Engine.RequestSceneLoad(index, mode, null);
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.SceneNames.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestSceneLoad(sceneBuildIndex, mode, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return LoadSceneAsync(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.SceneNames.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.RequestSceneLoad(sceneBuildIndex, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.UnloadScene(scene.handle);
            // The operation is marked complete before it is returned, whereas Unity completes an
            // unload over later frames.
            op.Complete();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        private static int IndexOf(string name)
        {
            for (int i = 0; i < Engine.SceneNames.Count; i++)
            {
                string n = Engine.SceneNames[i];
                if (n == name || SceneUtility.GetScenePathByBuildIndex(i) == name || System.IO.Path.GetFileNameWithoutExtension(n) == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Each handler runs on its own: one that throws is logged and the others still hear of the load.</summary>
        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        internal static void RaiseActiveChanged(Scene from, Scene to) => activeSceneChanged?.Invoke(from, to);

        internal static void ClearEvents()
        {
            sceneLoaded = Engine.Prune(sceneLoaded);
            sceneUnloaded = Engine.Prune(sceneUnloaded);
            activeSceneChanged = Engine.Prune(activeSceneChanged);
        }
    }

    /// <summary>Scene paths of the build list.</summary>
    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= Engine.SceneNames.Count)
            {
                return "";
            }
            string n = Engine.SceneNames[buildIndex];
            // A build-list name without the .unity ending is made into a path under Assets/Scenes,
            // whereas Unity returns the path the scene actually has in the build settings.
            return n.EndsWith(".unity") ? n : "Assets/Scenes/" + n + ".unity";
        }

        public static int GetBuildIndexByScenePath(string scenePath)
        {
            for (int i = 0; i < Engine.SceneNames.Count; i++)
            {
                if (GetScenePathByBuildIndex(i) == scenePath || Engine.SceneNames[i] == scenePath)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
