// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Script base: receives Unity's messages, runs coroutines and Invokes.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        internal override void EngineActiveChanged(bool active)
        {
            if (active)
            {
                if (!awoken)
                {
                    awoken = true;
                    Messages.Call(this, "Awake");
                    if (destroyed || !gameObjectRef.activeInHierarchy)
                    {
                        return;
                    }
                }
                if (enabledValue && !enableSent)
                {
                    enableSent = true;
                    Messages.Call(this, "OnEnable");
                }
            }
            else
            {
                if (enableSent)
                {
                    enableSent = false;
                    Messages.Call(this, "OnDisable");
                }
                Engine.StopCoroutines(this, null);
            }
        }

        internal override void EnabledChanged()
        {
            if (!awoken || gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                return;
            }
            if (enabledValue && !enableSent)
            {
                enableSent = true;
                Messages.Call(this, "OnEnable");
            }
            else if (!enabledValue && enableSent)
            {
                enableSent = false;
                Messages.Call(this, "OnDisable");
            }
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0) ?? Messages.Find(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (gameObjectRef == null || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                Engine.StopCoroutines(this, c => c.routine == routine);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Engine.StopCoroutines(this, c => c == routine);
            }
        }

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);

        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public bool IsInvoking() => Engine.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
