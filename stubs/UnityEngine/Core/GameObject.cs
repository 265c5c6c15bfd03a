// Stand-in for the Unity engine (UnityEngine): GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>An entity holding components, with a Transform, a tag, a layer and an active flag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool isAsset;
        internal bool activeSelfValue = true;
        internal bool dontDestroy;
        internal int sceneHandle;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Engine.BuildingAsset, HasRect(components))
        {
            foreach (Type t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool asAsset, bool rect)
        {
            objName = name;
            isAsset = asAsset;
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.gameObjectRef = this;
            this.components.Add(transformRef);
            if (!isAsset)
            {
                Engine.RegisterGameObject(this);
            }
        }

        private static bool HasRect(Type[] types) => Array.IndexOf(types, typeof(RectTransform)) >= 0;

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfValue && (transformRef.parentRef == null || transformRef.parentRef.gameObjectRef.activeInHierarchy);
        internal bool activeChain => !destroyed && activeSelfValue && (transformRef.parentRef == null || transformRef.parentRef.gameObjectRef.activeChain);
        /// <summary>
        /// The layer here is a plain auto-property that keeps any int, while Unity accepts only
        /// layers 0 to 31 and reports an error for other values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => tagValue;
            // Any non-empty string is stored as the tag, and null or empty becomes "Untagged",
            // while Unity raises an error when the tag is not defined in the project's tag list.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public Scene scene
        {
            get
            {
                GameObject root = transformRef.root.gameObjectRef;
                if (root.isAsset)
                {
                    return default(Scene);
                }
                return root.dontDestroy ? Engine.DontDestroyScene : new Scene(root.sceneHandle);
            }
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag simply gives false here, while
        /// Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => tagValue == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (activeInHierarchy != was)
            {
                Engine.PropagateActive(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return ReplaceWithRectTransform();
            }
            if (componentType == typeof(Transform))
            {
                return null;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent with type " + componentType.Name + " failed: it is abstract or not a component.");
                return null;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in (RequireComponent[])componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component comp = Component.Create(componentType, this);
            components.Add(comp);
            if (!isAsset)
            {
                Engine.RegisterComponent(comp);
                if (activeInHierarchy)
                {
                    Engine.Activate(comp);
                }
            }
            return comp;
        }

        private RectTransform ReplaceWithRectTransform()
        {
            if (transformRef is RectTransform existing)
            {
                return existing;
            }
            Transform old = transformRef;
            RectTransform rt = new RectTransform();
            rt.gameObjectRef = this;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentRef = old.parentRef;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
            {
                child.parentRef = rt;
            }
            if (old.parentRef != null)
            {
                int index = old.parentRef.children.IndexOf(old);
                old.parentRef.children[index] = rt;
            }
            components[components.IndexOf(old)] = rt;
            transformRef = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type || c.GetType().FullName == type)
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            GetComponents(type, result);
            return result.ToArray();
        }

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    results.Add(c);
                }
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeChain)
            {
                return default(T);
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transformRef.children)
            {
                T found = child.gameObjectRef.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeChain)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transformRef.children)
            {
                Component found = child.gameObjectRef.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeChain)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }
            foreach (Transform child in transformRef.children)
            {
                child.gameObjectRef.CollectInChildren(includeInactive, results);
            }
        }

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> all = new List<Component>();
            CollectInChildren(includeInactive, all);
            return all.FindAll(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObjectRef.activeChain)
                {
                    T found = t.gameObjectRef.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObjectRef.activeChain)
                {
                    Component found = t.gameObjectRef.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            GetComponentsInParent(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (includeInactive || t.gameObjectRef.activeChain)
                {
                    foreach (Component c in t.gameObjectRef.components)
                    {
                        if (c is T item)
                        {
                            results.Add(item);
                        }
                    }
                }
            }
        }

        public Component[] GetComponentsInParent(Type type) => GetComponentsInParent(type, false);

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> all = new List<Component>();
            GetComponentsInParent(includeInactive, all);
            return all.FindAll(type.IsInstanceOfType).ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool Broadcast(string methodName, object parameter)
        {
            bool received = Messages.SendToObject(this, methodName, parameter);
            foreach (Transform child in transformRef.children.ToArray())
            {
                received |= child.gameObjectRef.Broadcast(methodName, parameter);
            }
            return received;
        }

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                received |= Messages.SendToObject(t.gameObjectRef, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.LiveGameObjects())
                {
                    if (go.objName == parts[0] && go.activeInHierarchy && (!rooted || go.transformRef.parentRef == null))
                    {
                        Transform found = parts.Length > 1 ? go.transformRef.Find(parts[1]) : go.transformRef;
                        if (found != null && found.gameObjectRef.activeInHierarchy)
                        {
                            return found.gameObjectRef;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.objName == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
