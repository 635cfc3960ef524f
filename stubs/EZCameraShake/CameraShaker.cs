// Stand-in for EZ Camera Shake (EZCameraShake): a shake offsets the camera's local position for its fade-in and fade-out time, then returns it.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);

        private readonly float fadeInDuration;
        private readonly float fadeOutDuration;
        private float currentFadeTime;
        private bool sustain;
        private float tick;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            fadeInDuration = fadeInTime;
            fadeOutDuration = fadeOutTime;
            sustain = fadeInTime > 0f;
            currentFadeTime = sustain ? 0f : 1f;
        }

        public bool IsDone
        {
            get { return !sustain && currentFadeTime <= 0f; }
        }

        internal Vector3 UpdateShake(float deltaTime)
        {
            tick += deltaTime * Roughness;
            if (sustain)
            {
                currentFadeTime += deltaTime / fadeInDuration;
                if (currentFadeTime >= 1f)
                {
                    currentFadeTime = 1f;
                    sustain = false;
                }
            }
            else
            {
                currentFadeTime = fadeOutDuration > 0f ? currentFadeTime - deltaTime / fadeOutDuration : 0f;
            }
            float amount = Magnitude * Mathf.Clamp01(currentFadeTime);
            // Sine waves stand in for the Perlin noise that EZ Camera Shake samples. Only a
            // position offset comes out here, while the library also shakes the camera's rotation
            // through a RotationInfluence.
            Vector3 noise = new Vector3(Mathf.Sin(tick * 7.1f), Mathf.Sin(tick * 5.3f + 1f), Mathf.Sin(tick * 6.7f + 2f));
            return Vector3.Scale(noise * amount, PositionInfluence);
        }
    }

    public static class CameraShakePresets
    {
        public static CameraShakeInstance NormalHit
        {
            get { return new CameraShakeInstance(1.5f, 8f, 0.05f, 0.3f); }
        }

        public static CameraShakeInstance PowerfulHit
        {
            get { return new CameraShakeInstance(3f, 10f, 0.05f, 0.5f); }
        }

        public static CameraShakeInstance DefendedHit
        {
            get { return new CameraShakeInstance(0.8f, 6f, 0.05f, 0.2f); }
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        private readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();
        private Vector3 appliedOffset;

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            shakes.Add(shake);
            return shake;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            Vector3 offset = Vector3.zero;
            foreach (CameraShakeInstance shake in shakes)
            {
                offset += shake.UpdateShake(Time.deltaTime);
            }
            shakes.RemoveAll(s => s.IsDone);
            transform.localPosition += offset - appliedOffset;
            appliedOffset = offset;
        }
    }
}
