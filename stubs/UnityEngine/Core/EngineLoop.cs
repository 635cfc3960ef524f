// Stand-in for Unity (UnityEngine): the player loop (stand-in only): frames in Unity's order, activation, destroys, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static int FrameCount;
        public static bool QuitRequested;
        internal static bool inFrame;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Action> endOfFrame = new List<Action>();
        internal static readonly List<Action> nextUpdate = new List<Action>();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs one frame, calling action in its Update phase, as input that arrives during that frame.</summary>
        public static void RunFrame(Action action)
        {
            nextUpdate.Add(action);
            RunFrames(1);
        }

        private static MonoBehaviour[] Scripts()
        {
            return Object.registry.OfType<MonoBehaviour>().Where(m => !m.isDestroyed && m.go != null).ToArray();
        }

        private static void Frame()
        {
            inFrame = true;
            try
            {
                foreach (Component c in Object.registry.OfType<Component>().ToArray())
                {
                    if (!c.isDestroyed && c.go != null && c.go.activeInHierarchy && (!c.awoken || (c is Behaviour b && b.enabled && !c.onEnableSent)))
                    {
                        Wake(c);
                    }
                }
                StartPending();
                while (Time.fixedDeltaTime > 0f && Time.fixedNow <= Time.now + Time.fixedDeltaTime * 0.5)
                {
                    Time.inFixedStep = true;
                    SendAll("FixedUpdate");
                    Physics.Step();
                    Time.inFixedStep = false;
                    Time.fixedNow += Time.fixedDeltaTime;
                }
                foreach (Component c in Object.registry.OfType<Component>().ToArray())
                {
                    if (!c.isDestroyed && c.go != null && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                    {
                        try
                        {
                            c.EngineTick();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                SendAll("Update");
                foreach (Action a in nextUpdate.ToArray())
                {
                    nextUpdate.Remove(a);
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                Resume(null);
                RunInvokes();
                SendAll("LateUpdate");
                GUI.Frame(Scripts());
                Resume(typeof(WaitForEndOfFrame));
                // Destroys run here after OnGUI and end-of-frame coroutines; Unity carries them
                // out after the Update loop, before rendering.
                ProcessDestroys();
                AdvanceOperations();
                foreach (Action a in endOfFrame.ToArray())
                {
                    endOfFrame.Remove(a);
                    a();
                }
                Input.EndFrame();
            }
            finally
            {
                Time.inFixedStep = false;
                inFrame = false;
            }
            Time.Advance();
            FrameCount++;
        }

        /// <summary>
        /// Makes up to ten passes, so scripts enabled or created by another Start also get Start
        /// this frame; a longer chain waits until the next frame.
        /// </summary>
        private static void StartPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] pending = Scripts().Where(m => !m.started && m.isActiveAndEnabled).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (MonoBehaviour m in pending)
                {
                    if (!m.started && !m.isDestroyed && m.isActiveAndEnabled)
                    {
                        m.started = true;
                        Messages.Send(m, "Start");
                    }
                }
            }
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour m in Scripts())
            {
                if (m.started && !m.isDestroyed && m.isActiveAndEnabled && Messages.Has(m, message))
                {
                    Messages.Send(m, message);
                }
            }
        }

        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour m in Scripts())
            {
                if (!m.isDestroyed && m.go.activeInHierarchy)
                {
                    Messages.Send(m, message, arg);
                }
            }
        }

        internal static void Wake(Component c)
        {
            if (c.isDestroyed || !c.go.activeInHierarchy)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.onEnableSent && !c.isDestroyed && c.go.activeInHierarchy)
            {
                c.onEnableSent = true;
                Messages.Send(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (c.onEnableSent)
            {
                c.onEnableSent = false;
                Messages.Send(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.awoken || b.isDestroyed || !b.go.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Wake(b);
            }
            else
            {
                Sleep(b);
            }
        }

        internal static void HierarchyActivationChanged(GameObject g, bool wasActive)
        {
            if (wasActive == g.activeInHierarchy)
            {
                return;
            }
            if (!wasActive)
            {
                foreach (GameObject d in g.Descendants(false).ToArray())
                {
                    foreach (Component c in d.components.ToArray())
                    {
                        Wake(c);
                    }
                }
                return;
            }
            foreach (GameObject d in g.Descendants(true).ToArray())
            {
                foreach (Component c in d.components.ToArray())
                {
                    Sleep(c);
                }
                foreach (Coroutine co in coroutines.Where(co => co.owner.go == d))
                {
                    co.done = true;
                }
            }
        }

        internal static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                foreach (Coroutine parent in coroutines.Where(p => p.wait == co && !p.done && !p.owner.isDestroyed).ToArray())
                {
                    Step(parent);
                }
                return;
            }
            object y = co.routine.Current;
            co.waitFrame = FrameCount;
            if (y is WaitForSeconds w)
            {
                co.resumeAt = Time.now + w.seconds;
            }
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                y = co.owner.StartCoroutine(nested, null);
            }
            co.wait = y;
        }

        private static bool Ready(Coroutine co, Type phase)
        {
            object y = co.wait;
            if (y is WaitForEndOfFrame)
            {
                return y.GetType() == phase;
            }
            if (phase != null)
            {
                return false;
            }
            if (y is Coroutine c)
            {
                return c.done;
            }
            if (y is CustomYieldInstruction cy)
            {
                return !cy.keepWaiting;
            }
            if (y is AsyncOperation op)
            {
                return op.isDone;
            }
            if (FrameCount <= co.waitFrame)
            {
                return false;
            }
            return !(y is WaitForSeconds) || Time.now >= co.resumeAt - 1e-6;
        }

        private static void Resume(Type phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.isDestroyed)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.now < inv.due - 1e-6)
                {
                    continue;
                }
                if (inv.owner.isDestroyed)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (inv.rate > 0f)
                {
                    inv.due += inv.rate;
                }
                else
                {
                    invokes.Remove(inv);
                }
                if (!Messages.Send(inv.owner, inv.method, null, false))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (Time.now >= d.Value - 1e-6)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            Object.registry.RemoveAll(o => o.isDestroyed);
            GameObject.all.RemoveAll(o => o.isDestroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy)
                {
                    foreach (GameObject d in g.Descendants(false).ToArray())
                    {
                        foreach (Component c in d.components.ToArray())
                        {
                            Sleep(c);
                        }
                    }
                }
                GameObject[] tree = g.Descendants(true).ToArray();
                foreach (GameObject d in tree)
                {
                    foreach (Component c in d.components.ToArray())
                    {
                        if (c.awoken && !c.isDestroyed)
                        {
                            Messages.Send(c, "OnDestroy", null, false);
                        }
                        c.isDestroyed = true;
                    }
                }
                if (g.transform.parent != null)
                {
                    g.transform.parent.children.Remove(g.transform);
                }
                foreach (GameObject d in tree)
                {
                    d.isDestroyed = true;
                }
            }
            else if (obj is Component comp)
            {
                Sleep(comp);
                if (comp.awoken)
                {
                    Messages.Send(comp, "OnDestroy", null, false);
                }
                comp.isDestroyed = true;
                comp.go.components.Remove(comp);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        internal static void AtEndOfFrame(Action action)
        {
            if (inFrame)
            {
                endOfFrame.Add(action);
            }
            else
            {
                action();
            }
        }

        private static void AdvanceOperations()
        {
            foreach (AsyncOperation op in operations.ToArray())
            {
                op.framesRun++;
                // Progress rises by a fixed 0.3 per frame and is capped at 0.9, so an operation
                // reaches 0.9 on its third pass and completes there if activation is allowed.
                // Unity reports the real loading progress instead, and likewise holds at 0.9 while
                // allowSceneActivation is false.
                op.progress = Math.Min(0.9f, op.framesRun * 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    operations.Remove(op);
                    op.activate?.Invoke();
                    op.Finish();
                }
            }
        }

        public static void Reset()
        {
            foreach (Object o in Object.registry.ToArray())
            {
                o.isDestroyed = true;
            }
            Object.registry.Clear();
            GameObject.all.Clear();
            coroutines.Clear();
            invokes.Clear();
            operations.Clear();
            destroys.Clear();
            endOfFrame.Clear();
            nextUpdate.Clear();
            FrameCount = 0;
            QuitRequested = false;
            inFrame = false;
            Time.Reset();
            Random.InitState(0);
            PlayerPrefs.Reload();
            SceneManager.ResetState();
            Input.Reset();
        }
    }
}
