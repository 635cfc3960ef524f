// Stand-in for Unity (UnityEngine): AudioSource playing its clip for the clip's length (in real time), AudioListener.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool playing, started;
        private float delay;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float time { get; set; }

        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled; }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (playing || time >= ClipLength())
            {
                time = 0f;
            }
            started = true;
            playing = clip != null;
            this.delay = delay;
        }

        public void Stop()
        {
            playing = false;
            delay = 0f;
            time = 0f;
        }

        private float ClipLength()
        {
            return clip == null ? 0f : clip.length;
        }

        internal override void EngineTick()
        {
            if (!started)
            {
                started = true;
                // Play-on-awake fires once, at the first engine tick, in this stub, rather than
                // each time the component is enabled as in Unity.
                if (playOnAwake && clip != null)
                {
                    Play();
                }
            }
            if (!playing)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            if (delay > 0f)
            {
                delay -= dt;
                return;
            }
            time += dt;
            float length = ClipLength();
            if (time >= length)
            {
                if (loop && length > 0f)
                {
                    time %= length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
