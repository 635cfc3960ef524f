// Stand-in for Unity (UnityEngine): ParticleSystem holding its playing state.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;

        /// <summary>
        /// This is only a flag, and it stays true until Stop is called.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.playing = false;
            }
        }

        private ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
