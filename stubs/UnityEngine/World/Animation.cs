// Stand-in for Unity (UnityEngine): legacy Animation playing its clips by name for their length; AnimationState.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animation keeps one state per clip name. CrossFade marks the target as playing and fades or
    /// halts the others. Each engine tick advances playing states by their speed and stops those
    /// that run past their length or finish fading.
    /// </summary>
    public class AnimationState
    {
        internal Animation owner;
        internal bool playing, fading;
        internal float fadeLeft;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }

        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        private List<AnimationState> list = new List<AnimationState>();

        // A copy made by Instantiate shares its original's states, so it makes its own.
        private List<AnimationState> states
        {
            get
            {
                if (list.Count > 0 && !ReferenceEquals(list[0].owner, this))
                {
                    list = list.ConvertAll(s => new AnimationState { owner = this, clip = s.clip, name = s.name, speed = s.speed });
                }
                return list;
            }
        }

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return states.Exists(s => s.playing); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.playing;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            if (s == null)
            {
                s = new AnimationState { owner = this, name = newName };
                states.Add(s);
            }
            s.clip = clip;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            if (this[clip.name] == null)
            {
                AddClip(clip, clip.name);
            }
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            return CrossFade(animation, 0f);
        }

        public bool CrossFade(string animation, float fadeLength = 0.3f)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in states)
            {
                if (s != target && s.playing)
                {
                    s.fading = true;
                    s.fadeLeft = fadeLength;
                    if (fadeLength <= 0f)
                    {
                        Halt(s);
                    }
                }
            }
            target.playing = true;
            target.fading = false;
            return true;
        }

        public void Stop()
        {
            states.ForEach(Halt);
        }

        private static void Halt(AnimationState s)
        {
            s.playing = false;
            s.fading = false;
            s.time = 0f;
        }

        internal override void EngineTick()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.playing)
                {
                    continue;
                }
                s.time += dt * s.speed;
                s.fadeLeft -= dt;
                // A state stops once its time passes the clip length, whatever the clip's wrap
                // mode; in Unity a looping clip keeps playing.
                if (s.time > s.length || s.time < 0f || (s.fading && s.fadeLeft <= 0f))
                {
                    Halt(s);
                }
            }
        }
    }
}
