// Stand-in for the Unity engine (UnityEngine): Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        [ThreadStatic]
        private static GameObject constructingFor;

        internal GameObject gameObjectRef;

        public Component()
        {
            gameObjectRef = constructingFor;
        }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject previous = constructingFor;
            constructingFor = owner;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.gameObjectRef = owner;
                Cloner.FillSerializedDefaults(c);
                return c;
            }
            finally
            {
                constructingFor = previous;
            }
        }

        /// <summary>Called when the owner's activeInHierarchy changes, and with false when this component is destroyed.</summary>
        internal virtual void EngineActiveChanged(bool active)
        {
        }

        internal override string GetNameInternal() => gameObjectRef != null ? gameObjectRef.name : objName;

        internal override void SetNameInternal(string value)
        {
            if (gameObjectRef != null)
            {
                gameObjectRef.name = value;
            }
            else
            {
                objName = value;
            }
        }

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef?.transformRef;

        public string tag
        {
            get => gameObjectRef.tag;
            set => gameObjectRef.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectRef.CompareTag(tag);

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
        public Component GetComponent(string type) => gameObjectRef.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => gameObjectRef.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObjectRef.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObjectRef.GetComponents(type);
        public void GetComponents(Type type, List<Component> results) => gameObjectRef.GetComponents(type, results);
        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => gameObjectRef.GetComponentInChildren(t, false);
        public Component GetComponentInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => gameObjectRef.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => gameObjectRef.GetComponentsInChildren(includeInactive, result);
        public Component[] GetComponentsInChildren(Type t) => gameObjectRef.GetComponentsInChildren(t, false);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRef.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type t) => gameObjectRef.GetComponentInParent(t, false);
        public Component GetComponentInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>() => gameObjectRef.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObjectRef.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInParent(includeInactive, results);
        public Component[] GetComponentsInParent(Type t) => gameObjectRef.GetComponentsInParent(t, false);
        public Component[] GetComponentsInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentsInParent(t, includeInactive);

        public void SendMessage(string methodName) => gameObjectRef.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObjectRef.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => gameObjectRef.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => gameObjectRef.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObjectRef.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObjectRef.BroadcastMessage(methodName, parameter, options);
        public void SendMessageUpwards(string methodName) => gameObjectRef.SendMessageUpwards(methodName);
        public void SendMessageUpwards(string methodName, object value) => gameObjectRef.SendMessageUpwards(methodName, value);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => gameObjectRef.SendMessageUpwards(methodName, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => gameObjectRef.SendMessageUpwards(methodName, value, options);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                EnabledChanged();
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObjectRef != null && gameObjectRef.activeInHierarchy;

        internal virtual void EnabledChanged()
        {
        }
    }
}
