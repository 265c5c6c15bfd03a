// Stand-in for the Unity engine (UnityEngine): finding and calling script messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Reflection cache for Unity's messages (Awake, Update, SendMessage targets...).</summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The instance method of that name and parameter count, on the type or a base type, any visibility.</summary>
        public static MethodInfo Find(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            if (cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        public static bool Has(Object target, string name) => Find(target.GetType(), name, 0) != null;

        /// <summary>Calls a parameterless message; exceptions are logged as Unity does.</summary>
        public static bool Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return false;
            }
            Invoke(target, m, null);
            return true;
        }

        /// <summary>Calls the method on every MonoBehaviour of an active object; true when one had it.</summary>
        public static bool SendToObject(GameObject go, string name, object value)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    received |= CallWithValue(mb, name, value);
                }
            }
            return received;
        }

        public static bool CallWithValue(MonoBehaviour target, string name, object value)
        {
            MethodInfo one = Find(target.GetType(), name, 1);
            if (one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(target, one, new[] { value });
                return true;
            }
            MethodInfo none = Find(target.GetType(), name, 0);
            if (none != null)
            {
                Invoke(target, none, null);
                return true;
            }
            return false;
        }

        private static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.gameObjectRef.activeInHierarchy)
                {
                    Engine.StartCoroutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
        }
    }
}
