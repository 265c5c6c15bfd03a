// Stand-in for the Unity engine (UnityEngine): coroutine handles and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the yield instructions the scheduler understands.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Handle of a running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal int waitKind;
        internal double waitTime;
        internal int waitFrame;
        internal AsyncOperation waitOperation;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    /// <summary>Waits the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes after the next fixed step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits the given unscaled seconds.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                {
                    waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < waitUntil;
                if (!wait)
                {
                    waitUntil = -1f;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            waitUntil = -1f;
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>Waits while the predicate is true.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>A background operation (scene or resource load) that finishes over frames.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone => done;
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove
            {
                completedHandlers -= value;
            }
        }

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            progress = 1f;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }
}
