// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.Tasks): the task base classes the game's AI tasks derive from.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    /// <summary>
    /// Only the OnAwake, OnStart, OnUpdate and OnEnd hooks exist here; Behavior Designer's Task
    /// also has others, such as OnReset and OnFixedUpdate, that this stub lacks.
    /// </summary>
    public abstract class Task
    {
        internal bool started;
        internal TaskStatus lastStatus;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get; internal set; }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        // A tree's own task, made from the graph asset's, which never runs.
        internal Task Copy()
        {
            return (Task)MemberwiseClone();
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategory : Attribute
    {
        public string Category { get; private set; }

        public TaskCategory(string category)
        {
            Category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskDescription : Attribute
    {
        public string Description { get; private set; }

        public TaskDescription(string description)
        {
            Description = description;
        }
    }
}
