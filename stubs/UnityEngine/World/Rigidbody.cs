// Stand-in for Unity (UnityEngine): Rigidbody, moved by its velocity (and gravity) in Physics.Step.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 force;

        public Rigidbody()
        {
            Physics.Register(this);
        }

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force)
        {
            this.force += force;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (dist > 1e-6f && (explosionRadius <= 0f || dist < explosionRadius))
            {
                float falloff = explosionRadius <= 0f ? 1f : 1f - dist / explosionRadius;
                AddForce(d / dist * (explosionForce * falloff));
            }
        }

        public void MovePosition(Vector3 position)
        {
            // This stub sets the position at once, while Unity moves the body during the next
            // physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                force = Vector3.zero;
                return;
            }
            Vector3 v = velocity + force / mass * dt;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v *= Mathf.Clamp01(1f - drag * dt);
            force = Vector3.zero;
            velocity = v;
            transform.position += v * dt;
        }
    }
}
