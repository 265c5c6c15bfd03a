// Stand-in for the Unity engine (UnityEngine): ScriptableObject.
using System;

namespace UnityEngine
{
    /// <summary>A data object not attached to a GameObject.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = Resources.FindType(className);
            return t != null ? CreateInstance(t) : null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateRaw(type);
            SendCreated(so);
            return so;
        }

        internal static ScriptableObject CreateRaw(Type type)
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type.Name + " couldn't be created because it is abstract or not a ScriptableObject.");
                return null;
            }
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(so);
            return so;
        }

        internal static void SendCreated(ScriptableObject so)
        {
            if (so != null)
            {
                Messages.Call(so, "Awake");
                Messages.Call(so, "OnEnable");
            }
        }

    }
}
