// Stand-in for NodeCanvas (NodeCanvas.Framework): tasks, blackboard parameters and the blackboard.
// Nothing schedules tasks here: the host or a test runs them through Execute/Update/Stop/Pause and Check.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    /// <summary>The state of a task after it ran.</summary>
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2,
        Resting = 3
    }

    /// <summary>A value a task reads or writes, set in the editor or bound to the blackboard.</summary>
    [Serializable]
    public class BBParameter<T>
    {
        public T value { get; set; }

        public BBParameter()
        {
        }

        public BBParameter(T value)
        {
            this.value = value;
        }

        public static implicit operator BBParameter<T>(T value)
        {
            return new BBParameter<T>(value);
        }

        public override string ToString()
        {
            return value == null ? "NULL" : value.ToString();
        }
    }

    /// <summary>Named variables shared by the tasks of an agent.</summary>
    public class Blackboard : MonoBehaviour
    {
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public T GetVariableValue<T>(string varName)
        {
            return variables.TryGetValue(varName, out object value) && value is T typed ? typed : default;
        }

        public void SetVariableValue(string varName, object value)
        {
            variables[varName] = value;
        }
    }

    /// <summary>Base of the tasks: holds the agent and blackboard it runs with.</summary>
    public abstract class Task
    {
        protected Task()
        {
            for (Type type = GetType(); type != typeof(Task); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(BBParameter<>)
                        && field.GetValue(this) == null)
                    {
                        field.SetValue(this, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        public Component agent { get; private set; }

        public Blackboard blackboard { get; private set; }

        protected virtual string info => GetType().Name;

        public virtual void OnDrawGizmosSelected()
        {
        }

        /// <summary>Sets the agent and blackboard; the typed tasks resolve their agent from this component.</summary>
        protected void SetOwner(Component agentComponent, Blackboard bb)
        {
            agent = agentComponent;
            blackboard = bb;
        }
    }

    /// <summary>A task that runs over frames until it ends itself with EndAction.</summary>
    public abstract class ActionTask : Task
    {
        public Status status { get; private set; } = Status.Resting;

        public bool isRunning { get; private set; }

        public bool isPaused { get; private set; }

        public float elapsedTime { get; private set; }

        /// <summary>Starts the action on an agent: OnExecute now, then OnUpdate at each Update while it runs.</summary>
        public Status Execute(Component agent, Blackboard blackboard)
        {
            SetOwner(agent, blackboard);
            elapsedTime = 0f;
            isPaused = false;
            isRunning = true;
            status = Status.Running;
            OnExecute();
            return status;
        }

        /// <summary>One frame of a running action: advances elapsedTime by Time.deltaTime and calls OnUpdate.</summary>
        public Status Update()
        {
            if (isRunning)
            {
                isPaused = false;
                elapsedTime += Time.deltaTime;
                OnUpdate();
            }
            return status;
        }

        /// <summary>Interrupts a running action.</summary>
        public void Stop()
        {
            if (isRunning)
            {
                isRunning = false;
                isPaused = false;
                status = Status.Resting;
                OnStop();
            }
        }

        /// <summary>Pauses a running action until the next Update.</summary>
        public void Pause()
        {
            if (isRunning && !isPaused)
            {
                isPaused = true;
                OnPause();
            }
        }

        public void EndAction()
        {
            EndAction(true);
        }

        public void EndAction(bool success)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            isPaused = false;
            status = success ? Status.Success : Status.Failure;
            OnStop();
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }
    }

    /// <summary>An action whose agent is a component of type T (or the GameObject) on the agent given to Execute.</summary>
    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public new T agent
        {
            get
            {
                Component component = base.agent;
                if (component == null)
                {
                    return null;
                }
                if (typeof(T) == typeof(GameObject))
                {
                    return component.gameObject as T;
                }
                return component as T ?? component.GetComponent(typeof(T)) as T;
            }
        }
    }

    /// <summary>A task that answers a question about its agent.</summary>
    public abstract class ConditionTask : Task
    {
        /// <summary>Runs OnCheck with the given agent and blackboard.</summary>
        public bool Check(Component agent, Blackboard blackboard)
        {
            SetOwner(agent, blackboard);
            return OnCheck();
        }

        protected virtual bool OnCheck()
        {
            return true;
        }
    }
}
