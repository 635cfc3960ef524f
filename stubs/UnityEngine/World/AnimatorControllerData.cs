// Stand-in for Unity (UnityEngine): the data of an Animator Controller asset (stand-in only), which the scene setup builds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorControllerData : RuntimeAnimatorController
    {
        public List<AnimatorLayerData> layers = new List<AnimatorLayerData>();

        public AnimatorLayerData AddLayer(string name = "Base Layer")
        {
            AnimatorLayerData layer = new AnimatorLayerData { name = name };
            layers.Add(layer);
            return layer;
        }
    }

    public class AnimatorLayerData
    {
        public string name = "Base Layer";
        public float defaultWeight = 1f;
        public bool iKPass;
        public string defaultState;
        public List<AnimatorStateData> states = new List<AnimatorStateData>();
        public List<AnimatorTransitionData> transitions = new List<AnimatorTransitionData>();

        public AnimatorStateData AddState(string name, float length = 1f, bool loop = false, string tag = "")
        {
            AnimatorStateData state = new AnimatorStateData { name = name, length = length, loop = loop, tag = tag };
            states.Add(state);
            return state;
        }

        // from null: a transition from Any State.
        public AnimatorTransitionData AddTransition(string from, string to, float duration = 0f)
        {
            AnimatorTransitionData t = new AnimatorTransitionData { from = from, to = to, duration = duration };
            transitions.Add(t);
            return t;
        }

        internal AnimatorStateData Find(string stateName)
        {
            return states.Find(s => s.name == stateName);
        }

        internal AnimatorStateData Find(int hash)
        {
            return states.Find(s => Animator.StringToHash(name + "." + s.name) == hash || Animator.StringToHash(s.ShortName) == hash);
        }
    }

    public class AnimatorStateData
    {
        public string name;
        public string tag = "";
        public float length = 1f;
        public bool loop;
        public float speed = 1f;
        public string speedParameter;
        // The clip's root motion: how far one play of it moves the character, in the character's space.
        public Vector3 rootMotion;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEventData> events = new List<AnimationEventData>();

        internal string ShortName
        {
            get { return name.Substring(name.LastIndexOf('.') + 1); }
        }

        // time in seconds from the start of the state; parameter null calls the method without one.
        public AnimatorStateData AddEvent(float time, string functionName, object parameter = null)
        {
            events.Add(new AnimationEventData { time = time, functionName = functionName, parameter = parameter });
            return this;
        }
    }

    public class AnimationEventData
    {
        public float time;
        public string functionName;
        public object parameter;
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    public class AnimatorConditionData
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorTransitionData
    {
        public string from;
        public string to;
        public float duration;
        public bool hasExitTime;
        public float exitTime = 1f;
        public bool canTransitionToSelf = true;
        public List<AnimatorConditionData> conditions = new List<AnimatorConditionData>();

        public AnimatorTransitionData AddCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f)
        {
            conditions.Add(new AnimatorConditionData { mode = mode, parameter = parameter, threshold = threshold });
            return this;
        }

        public AnimatorTransitionData ExitTime(float normalizedTime)
        {
            hasExitTime = true;
            exitTime = normalizedTime;
            return this;
        }
    }
}
