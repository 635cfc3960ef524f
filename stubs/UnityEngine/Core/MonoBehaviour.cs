// Stand-in for Unity (UnityEngine): MonoBehaviour, the base of scripts, with coroutines and Invoke.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null!");
                return null;
            }
            if (isDestroyed || go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            EngineLoop.coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.Call(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in EngineLoop.coroutines.Where(c => c.owner == this && c.routine == routine))
            {
                co.done = true;
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in EngineLoop.coroutines.Where(c => c.owner == this && c.methodName == methodName))
            {
                co.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.coroutines.Where(c => c.owner == this))
            {
                co.done = true;
            }
        }

        /// <summary>
        /// Only the one-shot Invoke exists here, while Unity's MonoBehaviour also has
        /// InvokeRepeating, CancelInvoke and IsInvoking.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new Invocation(this, methodName, time, -1f));
        }
    }

    internal sealed class Invocation
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        internal double due;
        internal readonly float rate;

        internal Invocation(MonoBehaviour owner, string method, float delay, float rate)
        {
            this.owner = owner;
            this.method = method;
            this.rate = rate;
            due = Time.now + delay;
        }
    }
}
