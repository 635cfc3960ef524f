// Stand-in for Unity (UnityEngine): Coroutine and the yield instructions (WaitForSeconds, WaitUntil, CustomYieldInstruction...).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal object wait;
        internal int waitFrame;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double until;

        public WaitForSecondsRealtime(float time)
        {
            // The deadline is fixed here when the object is built. Unity's version fixes it at the
            // first keepWaiting check, so an instance that is yielded later waits less here.
            until = Time.unscaledNow + time;
        }

        public override bool keepWaiting
        {
            get { return Time.unscaledNow < until - 1e-6; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;
        internal int framesRun;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
