// Stand-in for Unity (UnityEngine): Animator running the states of its controller data; AnimatorStateInfo, StateMachineBehaviour, IK enums.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Animator runs the layers of its controller data, and each engine tick advances each layer's
    /// state time, scaled by speed and any speed parameter. The tick also fires clip events and
    /// root motion, crossfades into a pending next state, and otherwise checks transitions.
    /// Per-animator copies of StateMachineBehaviours are called on enter, update and exit.
    /// Parameters of all types are kept as floats keyed by StringToHash.
    /// </summary>
    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }

    public enum AvatarIKHint
    {
        LeftKnee = 0,
        RightKnee = 1,
        LeftElbow = 2,
        RightElbow = 3
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private class Layer
        {
            public AnimatorLayerData data;
            public AnimatorStateData state, next, pending;
            public float time, nextTime, fade, fadeLength, weight, pendingTime, pendingFade;
            public bool entered, fresh, nextFresh;
        }

        // The running state; a copy made by Instantiate shares it with its original, so it starts its own.
        private class Run
        {
            public Animator owner;
            public Layer[] layers = new Layer[0];
            public Dictionary<int, float> values = new Dictionary<int, float>();
            public HashSet<int> triggers = new HashSet<int>();
            public Dictionary<AnimatorStateData, StateMachineBehaviour[]> behaviours = new Dictionary<AnimatorStateData, StateMachineBehaviour[]>();
        }

        private static readonly MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static uint[] crcTable;
        private RuntimeAnimatorController controller;
        private Run run;

        private Run R
        {
            get
            {
                if (run == null || !ReferenceEquals(run.owner, this))
                {
                    AnimatorControllerData data = controller as AnimatorControllerData;
                    run = new Run { owner = this };
                    run.layers = data == null ? new Layer[0] : data.layers.ConvertAll(l => new Layer
                    {
                        data = l,
                        weight = l.defaultWeight,
                        state = l.defaultState != null ? l.Find(l.defaultState) : l.states.Count > 0 ? l.states[0] : null
                    }).ToArray();
                }
                return run;
            }
        }

        private Layer[] layers
        {
            get { return R.layers; }
        }

        private Dictionary<int, float> values
        {
            get { return R.values; }
        }

        private HashSet<int> triggers
        {
            get { return R.triggers; }
        }

        private Dictionary<AnimatorStateData, StateMachineBehaviour[]> behaviours
        {
            get { return R.behaviours; }
        }

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        public Vector3 velocity
        {
            // Always zero here, while Unity reports the velocity from the last root motion.
            get { return Vector3.zero; }
        }

        public int layerCount
        {
            get { return layers.Length; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                run = null;
            }
        }

        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }

        /// <summary>
        /// Parameters of every type share one float table, and a name never set reads 0; Unity
        /// instead logs a warning for a parameter the controller does not define.
        /// </summary>
        private float Get(int id)
        {
            float v;
            return values.TryGetValue(id, out v) ? v : 0f;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { values[id] = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get(id) != 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { values[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { values[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            values[id] = 1f;
            triggers.Add(id);
        }

        /// <summary>
        /// The weight is stored, but nothing here blends by it; in Unity it sets how much the
        /// layer's pose counts.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex >= 0 && layerIndex < layers.Length)
            {
                layers[layerIndex].weight = weight;
            }
        }

        /// <summary>
        /// These IK setters ignore their arguments, whereas Unity moves the limbs toward the goals
        /// during the IK pass.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = layerIndex >= 0 && layerIndex < layers.Length ? layers[layerIndex] : null;
            return l == null || l.state == null ? default(AnimatorStateInfo) : Info(l, l.state, l.time);
        }

        public bool IsInTransition(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < layers.Length && layers[layerIndex].next != null;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Request(stateNameHash, layer, normalizedTime, 0f, false);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Request(stateNameHash, layer, normalizedTimeOffset, normalizedTransitionDuration, true);
        }

        private void Request(int hash, int layer, float normalizedTime, float duration, bool normalizedDuration)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                AnimatorStateData s = (layer < 0 || layer == i) ? layers[i].data.Find(hash) : null;
                if (s != null)
                {
                    Layer l = layers[i];
                    l.pending = s;
                    l.pendingTime = normalizedTime;
                    l.pendingFade = normalizedDuration && l.state != null ? duration * l.state.length : duration;
                    return;
                }
            }
            Debug.LogWarning("Animator.GotoState: State could not be found");
        }

        private AnimatorStateInfo Info(Layer l, AnimatorStateData s, float time)
        {
            float len = Mathf.Max(s.length, 1e-4f);
            return new AnimatorStateInfo
            {
                fullPathHash = StringToHash(l.data.name + "." + s.name),
                shortNameHash = StringToHash(s.ShortName),
                tagHash = StringToHash(s.tag),
                normalizedTime = time / len,
                length = s.length,
                speed = s.speed,
                loop = s.loop
            };
        }

        private float StateSpeed(AnimatorStateData s)
        {
            return s.speed * (string.IsNullOrEmpty(s.speedParameter) ? 1f : GetFloat(s.speedParameter));
        }

        private StateMachineBehaviour[] Behaviours(AnimatorStateData s)
        {
            StateMachineBehaviour[] found;
            if (!behaviours.TryGetValue(s, out found))
            {
                found = s.behaviours.ConvertAll(b => (StateMachineBehaviour)cloneMethod.Invoke(b, null)).ToArray();
                behaviours[s] = found;
            }
            return found;
        }

        private void Notify(int li, Layer l, AnimatorStateData s, float time, int phase)
        {
            AnimatorStateInfo info = Info(l, s, time);
            foreach (StateMachineBehaviour b in Behaviours(s))
            {
                if (phase == 0)
                {
                    b.OnStateEnter(this, info, li);
                }
                else if (phase == 1)
                {
                    b.OnStateUpdate(this, info, li);
                }
                else
                {
                    b.OnStateExit(this, info, li);
                }
            }
        }

        private void Go(int li, Layer l, AnimatorStateData target, float normalizedTime, float fadeSeconds)
        {
            if (l.next != null)
            {
                Finish(li, l);
            }
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * target.length;
            l.next = target;
            l.nextTime = start;
            l.nextFresh = true;
            l.fade = 0f;
            l.fadeLength = fadeSeconds;
            Notify(li, l, target, start, 0);
            if (fadeSeconds <= 0f)
            {
                Finish(li, l);
            }
        }

        private void Finish(int li, Layer l)
        {
            AnimatorStateData old = l.state;
            float oldTime = l.time;
            l.state = l.next;
            l.time = l.nextTime;
            l.fresh = l.nextFresh;
            l.next = null;
            Notify(li, l, old, oldTime, 2);
        }

        private void Events(AnimatorStateData s, float prev, float cur)
        {
            float len = Mathf.Max(s.length, 1e-4f);
            foreach (AnimationEventData e in s.events.ToArray())
            {
                for (float k = s.loop ? Mathf.Floor(prev / len) : 0f; k <= (s.loop ? Mathf.Floor(cur / len) : 0f); k++)
                {
                    float t = k * len + e.time;
                    if (t > prev && t <= cur && this != null)
                    {
                        // A missing receiver is ignored here, while Unity logs an error for an
                        // animation event that no script handles.
                        gameObject.SendMessage(e.functionName, e.parameter, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // While applyRootMotion is on, the state's clip moves the character by the part of its root motion played.
        private void RootMotion(AnimatorStateData s, float prev, float cur)
        {
            if (!applyRootMotion || s.rootMotion == Vector3.zero || this == null)
            {
                return;
            }
            float len = Mathf.Max(s.length, 1e-4f);
            float played = s.loop ? cur - prev : Mathf.Clamp(cur, 0f, len) - Mathf.Clamp(prev, 0f, len);
            transform.position += transform.rotation * (s.rootMotion * (played / len));
        }

        private bool Holds(AnimatorConditionData c)
        {
            float v = GetFloat(c.parameter);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return v != 0f;
                case AnimatorConditionMode.IfNot: return v == 0f;
                case AnimatorConditionMode.Greater: return v > c.threshold;
                case AnimatorConditionMode.Less: return v < c.threshold;
                case AnimatorConditionMode.Equals: return v == c.threshold;
                default: return v != c.threshold;
            }
        }

        private bool Ready(AnimatorTransitionData t, AnimatorStateData s, float prev, float cur)
        {
            if (!t.hasExitTime && t.conditions.Count == 0)
            {
                return false;
            }
            if (t.hasExitTime)
            {
                float len = Mathf.Max(s.length, 1e-4f), np = prev / len, nc = cur / len;
                bool reached = s.loop ? Mathf.Floor(nc - t.exitTime) > Mathf.Floor(np - t.exitTime) : nc >= t.exitTime;
                if (!reached)
                {
                    return false;
                }
            }
            return t.conditions.TrueForAll(Holds);
        }

        private void Transitions(int li, Layer l, float prev)
        {
            foreach (bool fromAny in new[] { true, false })
            {
                foreach (AnimatorTransitionData t in l.data.transitions)
                {
                    if ((t.from == null) != fromAny || (!fromAny && t.from != l.state.name)
                        || (fromAny && !t.canTransitionToSelf && t.to == l.state.name) || !Ready(t, l.state, prev, l.time))
                    {
                        continue;
                    }
                    foreach (AnimatorConditionData c in t.conditions)
                    {
                        int id = StringToHash(c.parameter);
                        if (c.mode == AnimatorConditionMode.If && triggers.Remove(id))
                        {
                            values[id] = 0f;
                        }
                    }
                    AnimatorStateData target = l.data.Find(t.to);
                    if (target != null)
                    {
                        Go(li, l, target, 0f, t.duration);
                    }
                    return;
                }
            }
        }

        internal override void EngineTick()
        {
            float dt = Time.deltaTime * speed;
            for (int li = 0; li < layers.Length; li++)
            {
                Layer l = layers[li];
                if (l.state == null)
                {
                    continue;
                }
                if (!l.entered)
                {
                    l.entered = true;
                    l.fresh = true;
                    Notify(li, l, l.state, l.time, 0);
                }
                if (l.pending != null)
                {
                    AnimatorStateData p = l.pending;
                    l.pending = null;
                    if (!(float.IsNegativeInfinity(l.pendingTime) && (p == l.state || p == l.next)))
                    {
                        Go(li, l, p, l.pendingTime, l.pendingFade);
                    }
                }
                float prev = l.fresh ? l.time - 1e-5f : l.time;
                l.fresh = false;
                l.time += dt * StateSpeed(l.state);
                Events(l.state, prev, l.time);
                RootMotion(l.state, prev, l.time);
                if (l.next != null)
                {
                    float prevNext = l.nextFresh ? l.nextTime - 1e-5f : l.nextTime;
                    l.nextFresh = false;
                    l.nextTime += dt * StateSpeed(l.next);
                    Events(l.next, prevNext, l.nextTime);
                    RootMotion(l.next, prevNext, l.nextTime);
                    l.fade += dt;
                    if (l.fade >= l.fadeLength)
                    {
                        Finish(li, l);
                    }
                }
                else
                {
                    Transitions(li, l, prev);
                }
                if (l.state != null)
                {
                    Notify(li, l, l.state, l.time, 1);
                }
                if (l.next != null)
                {
                    Notify(li, l, l.next, l.nextTime, 1);
                }
                if (l.data.iKPass && this != null)
                {
                    gameObject.SendMessage("OnAnimatorIK", li, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
