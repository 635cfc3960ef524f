// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): Behavior and BehaviorTree, components that tick their task graph while enabled.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour
    {
        // Stand-in only (the graph asset): a repeating selector of sequences; leading conditionals re-evaluated each tick.
        // Its tasks are the asset's: each tree runs its own copies of them, as Behavior Designer deserializes on instantiate.
        public List<Task[]> Branches = new List<Task[]>();

        private List<Task[]> graph;
        private readonly List<SharedVariable> variables = new List<SharedVariable>();
        private bool started;
        private bool executing;
        private int runBranch = -1;
        private int runTask;

        /// <summary>
        /// GetAllVariables (below) returns a list that nothing in this stub ever fills, so it is
        /// always empty, whereas Behavior Designer returns the shared variables declared on the
        /// tree.
        /// </summary>
        public void EnableBehavior()
        {
            graph = graph ?? new List<Task[]>();
            for (int b = graph.Count; b < Branches.Count; b++)
            {
                Task[] branch = new Task[Branches[b].Length];
                for (int i = 0; i < branch.Length; i++)
                {
                    branch[i] = Branches[b][i].Copy();
                    branch[i].gameObject = gameObject;
                    branch[i].transform = transform;
                }
                graph.Add(branch);
                foreach (Task task in branch)
                {
                    task.OnAwake();
                }
            }
            executing = true;
        }

        public void DisableBehavior()
        {
            DisableBehavior(false);
        }

        public void DisableBehavior(bool pause)
        {
            executing = false;
            if (!pause && runBranch >= 0)
            {
                End(graph[runBranch][runTask]);
                runBranch = -1;
            }
        }

        public List<SharedVariable> GetAllVariables()
        {
            return variables;
        }

        private void Awake()
        {
            graph = null;
            started = false;
            executing = false;
            runBranch = -1;
        }

        private void Start()
        {
            started = true;
            EnableBehavior();
        }

        private void OnEnable()
        {
            if (started)
            {
                EnableBehavior();
            }
        }

        private void OnDisable()
        {
            DisableBehavior(false);
        }

        private void Update()
        {
            if (executing)
            {
                Tick();
            }
        }

        private void Tick()
        {
            int b = 0;
            int i = 0;
            bool changed;
            if (runBranch >= 0)
            {
                for (; b < runBranch; b++)
                {
                    i = Conditions(graph[b], graph[b].Length, out changed);
                    if (i > 0 && changed)
                    {
                        break;
                    }
                }
                Task running = graph[runBranch][runTask];
                if (b < runBranch)
                {
                    End(running);
                }
                else if (Conditions(graph[runBranch], runTask, out changed) < 0)
                {
                    End(running);
                    b = runBranch + 1;
                    i = 0;
                }
                else
                {
                    i = runTask;
                }
            }
            for (; b < graph.Count; b++, i = 0)
            {
                Task[] branch = graph[b];
                TaskStatus status = TaskStatus.Success;
                for (; i < branch.Length; i++)
                {
                    status = Run(branch[i]);
                    if (status != TaskStatus.Success)
                    {
                        break;
                    }
                }
                if (status == TaskStatus.Running)
                {
                    runBranch = b;
                    runTask = i;
                    return;
                }
                if (status == TaskStatus.Success)
                {
                    break;
                }
            }
            runBranch = -1;
        }

        private int Conditions(Task[] branch, int limit, out bool changed)
        {
            changed = false;
            int k = 0;
            for (; k < limit && branch[k] is Conditional; k++)
            {
                TaskStatus last = branch[k].lastStatus;
                TaskStatus status = Run(branch[k]);
                changed |= status != last;
                if (status != TaskStatus.Success)
                {
                    End(branch[k]);
                    return -1;
                }
            }
            return k;
        }

        private static TaskStatus Run(Task task)
        {
            if (!task.started)
            {
                task.started = true;
                task.OnStart();
            }
            TaskStatus status = task.OnUpdate();
            task.lastStatus = status;
            if (status != TaskStatus.Running)
            {
                End(task);
            }
            return status;
        }

        private static void End(Task task)
        {
            if (task.started)
            {
                task.started = false;
                task.OnEnd();
            }
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
