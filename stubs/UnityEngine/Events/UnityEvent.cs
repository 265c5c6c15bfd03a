// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>A callback with no arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A callback with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A callback with three arguments.</summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A callback with four arguments.</summary>
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Holds the listeners of an event; the scene's listeners are added with AddListener. A prefab's listeners, which
    /// Instantiate copies pointed at the copy's own objects, are added with AddPersistentListener, or in a Resources
    /// prefab as {"persistentCalls":[{"target":{"ref":...,"component":...},"methodName":...}]} (with "argument":true or
    /// false for a bool the call passes).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>A call set in the inspector: the target object, its method (or the method's name) and the object or bool passed to it, if any.</summary>
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public string methodName;
            public object argument;
        }

        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in: a listener as the inspector sets one, a method of an engine object, copied by Instantiate.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            persistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method });
        }

        /// <summary>Stand-in: a listener as the inspector sets one, with the object it passes, copied by Instantiate.</summary>
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) where T : Object
        {
            persistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method, argument = argument });
        }

        /// <summary>Calls the persistent listeners, before the runtime ones, as Unity does.</summary>
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                MethodInfo method = call.method ?? call.target.GetType().GetMethod(call.methodName, call.argument == null ? Type.EmptyTypes : new[] { call.argument.GetType() });
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, call.argument == null ? null : new object[] { call.argument }, null);
            }
        }

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            int index = listeners.IndexOf(call);
            if (index >= 0)
            {
                listeners.RemoveAt(index);
            }
        }

        protected Delegate[] Calls()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    /// <summary>An event with no arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    /// <summary>An event with two arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
            }
        }
    }

    /// <summary>An event with four arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0, T1, T2, T3>)call)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
