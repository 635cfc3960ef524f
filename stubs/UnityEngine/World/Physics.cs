// Stand-in for Unity (UnityEngine): Physics queries on collider shapes and the per-frame contact step; RaycastHit, Collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Collider collider
        {
            get { return hitCollider; }
        }

        public Rigidbody rigidbody
        {
            get { return hitCollider == null ? null : hitCollider.attachedRigidbody; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : hitCollider == null ? null : hitCollider.transform;
            }
        }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly Dictionary<Collider, int> ids = new Dictionary<Collider, int>(ReferenceEqualityComparer.Instance);
        private static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();
        private static int nextId;

        private class Contact
        {
            public Collider a, b;
            public bool trigger;
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Register(Collider c)
        {
            colliders.Add(c);
            ids[c] = nextId++;
        }

        internal static void Register(Rigidbody r)
        {
            bodies.Add(r);
        }

        internal static void Step()
        {
            bodies.RemoveAll(r => r == null);
            foreach (Rigidbody r in bodies.ToArray())
            {
                if (r != null && r.gameObject.activeInHierarchy)
                {
                    r.Integrate(Time.deltaTime);
                }
            }
            colliders.RemoveAll(c => c == null && ids.Remove(c));
            Collider[] live = colliders.Where(c => c.Live).ToArray();
            Shape[] shapes = live.Select(c => c.GetShape()).ToArray();
            Bounds[] boxes = shapes.Select(s => s.Bounds()).ToArray();
            Rigidbody[] owners = live.Select(c => c.attachedRigidbody).ToArray();
            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = 0; j < live.Length && owners[i] != null; j++)
                {
                    Rigidbody ri = owners[i], rj = owners[j];
                    if (j == i || (rj != null && j < i) || ri == rj || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    bool dynamic = (ri != null && !ri.isKinematic) || (rj != null && !rj.isKinematic);
                    if ((trigger || dynamic) && Shape.Overlap(shapes[i], shapes[j]))
                    {
                        int ia = ids[live[i]], ib = ids[live[j]];
                        now[ia < ib ? (ia, ib) : (ib, ia)] = new Contact { a = live[i], b = live[j], trigger = trigger };
                    }
                }
            }
            Dictionary<(int, int), Contact> before = contacts;
            contacts = now;
            foreach (KeyValuePair<(int, int), Contact> p in before)
            {
                Contact cur;
                if (!now.TryGetValue(p.Key, out cur) || cur.trigger != p.Value.trigger)
                {
                    Dispatch(p.Value, "Exit");
                }
            }
            foreach (KeyValuePair<(int, int), Contact> p in now)
            {
                Contact old;
                bool stay = before.TryGetValue(p.Key, out old) && old.trigger == p.Value.trigger;
                Dispatch(p.Value, stay ? "Stay" : "Enter");
            }
        }

        private static void Dispatch(Contact c, string phase)
        {
            Send(c.a, c.b, c.trigger, phase);
            Send(c.b, c.a, c.trigger, phase);
        }

        private static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            if (self == null)
            {
                return;
            }
            if (trigger)
            {
                Notify(self, "OnTrigger" + phase, other);
                return;
            }
            Rigidbody rs = self.attachedRigidbody, ro = other == null ? null : other.attachedRigidbody;
            Vector3 v = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
            Notify(self, "OnCollision" + phase, new Collision(other, v));
        }

        private static void Notify(Collider self, string message, object arg)
        {
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// UseGlobal behaves as Collide in this stub, while Unity reads Physics.queriesHitTriggers,
        /// which defaults to true.
        /// </summary>
        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            return c.Live && ((1 << c.gameObject.layer) & layerMask) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider c in colliders.ToArray())
            {
                float dist;
                Vector3 normal;
                if (Accepts(c, layerMask, q) && c.GetShape().Raycast(origin, d, out dist, out normal) && dist <= maxDistance)
                {
                    hits.Add(new RaycastHit { hitCollider = c, point = origin + d * dist, normal = normal, distance = dist });
                }
            }
            // Hits are sorted nearest first, so RaycastAll comes back ordered here, while Unity
            // leaves the order of RaycastAll results undefined.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Shape s = Shape.Capsule(position, position, radius);
            return colliders.Where(c => Accepts(c, layerMask, queryTriggerInteraction) && Shape.Overlap(s, c.GetShape())).ToArray();
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return false;
            }
            Shape start = Shape.Capsule(point1, point2, radius);
            // Sweeps stop at 100000 units in this stub, while Unity's default maxDistance has no
            // limit.
            float reach = Mathf.Min(maxDistance, 1e5f);
            Bounds swept = start.Bounds();
            swept.Encapsulate(start.Moved(d * reach).Bounds());
            bool found = false;
            foreach (Collider c in colliders.ToArray())
            {
                if (!Accepts(c, layerMask, queryTriggerInteraction))
                {
                    continue;
                }
                Shape target = c.GetShape();
                Vector3 pa, pb;
                if (!swept.Intersects(target.Bounds()) || Shape.Distance(start, target, out pa, out pb) <= 0f)
                {
                    continue;
                }
                float lo = 0f, hi = reach;
                // The hit is found by a ternary search for the closest approach and then a
                // bisection, so the distance and point are approximate rather than Unity's exact
                // sweep.
                for (int i = 0; i < 60; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (Shape.Distance(start.Moved(d * m1), target, out pa, out pb) <= Shape.Distance(start.Moved(d * m2), target, out pa, out pb))
                    {
                        hi = m2;
                    }
                    else
                    {
                        lo = m1;
                    }
                }
                float tMin = (lo + hi) * 0.5f;
                if (Shape.Distance(start.Moved(d * tMin), target, out pa, out pb) > 0f)
                {
                    continue;
                }
                lo = 0f;
                hi = tMin;
                for (int i = 0; i < 40; i++)
                {
                    float mid = (lo + hi) * 0.5f;
                    if (Shape.Distance(start.Moved(d * mid), target, out pa, out pb) > 0f)
                    {
                        lo = mid;
                    }
                    else
                    {
                        hi = mid;
                    }
                }
                if (found && hi >= hitInfo.distance)
                {
                    continue;
                }
                Shape.Distance(start.Moved(d * hi), target, out pa, out pb);
                Vector3 n = (pa - pb).normalized;
                Vector3 point = target.isBox ? pb : pb + n * target.r;
                hitInfo = new RaycastHit { hitCollider = c, distance = hi, point = point, normal = n };
                found = true;
            }
            return found;
        }
    }
}
