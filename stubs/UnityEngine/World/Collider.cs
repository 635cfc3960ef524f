// Stand-in for Unity (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider as shapes in world space.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool isEnabled = true;

        public Collider()
        {
            Physics.Register(this);
        }

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return go == null ? null : go.GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            // This box comes from the shape even when the collider or its object is disabled,
            // whereas Unity returns an empty box in that case.
            get { return GetShape().Bounds(); }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        internal bool Live
        {
            get { return this != null && isEnabled && go != null && go.activeInHierarchy; }
        }

        internal virtual Shape GetShape()
        {
            return Shape.Box(transform, Vector3.zero, Vector3.one);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape GetShape()
        {
            return Shape.Box(transform, center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.TransformPoint(center);
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return Shape.Capsule(c, c, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            float axisScale = direction == 0 ? sx : direction == 1 ? sy : sz;
            float r = radius * (direction == 0 ? Mathf.Max(sy, sz) : direction == 1 ? Mathf.Max(sx, sz) : Mathf.Max(sx, sy));
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
            float half = Mathf.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = transform.rotation * axis * half;
            return Shape.Capsule(c - d, c + d, r);
        }
    }

    // A box (oriented, centre c, half extents h) or a capsule (segment a-b grown by r; a sphere when a == b).
    internal struct Shape
    {
        public bool isBox;
        public Vector3 c, h, a, b;
        public Quaternion rot;
        public float r;

        public static Shape Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            Vector3 h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            return new Shape { isBox = true, c = t.TransformPoint(center), h = h, rot = t.rotation };
        }

        public static Shape Capsule(Vector3 a, Vector3 b, float r)
        {
            return new Shape { a = a, b = b, r = r, c = (a + b) * 0.5f };
        }

        public Vector3 Local(Vector3 p)
        {
            return Quaternion.Inverse(rot) * (p - c);
        }

        public Bounds Bounds()
        {
            if (!isBox)
            {
                Bounds cb = new Bounds(a, Vector3.one * (2f * r));
                cb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return cb;
            }
            Vector3 x = rot * new Vector3(h.x, 0, 0), y = rot * new Vector3(0, h.y, 0), z = rot * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(c, e * 2f);
        }

        public Shape Moved(Vector3 d)
        {
            Shape s = this;
            s.c += d;
            s.a += d;
            s.b += d;
            return s;
        }

        public static bool Overlap(Shape p, Shape q)
        {
            Vector3 pp, pq;
            return Distance(p, q, out pp, out pq) <= 0f;
        }

        // Gap between the surfaces (<= 0 when touching); pp and pq are the nearest points of the cores.
        public static float Distance(Shape p, Shape q, out Vector3 pp, out Vector3 pq)
        {
            if (p.isBox && q.isBox)
            {
                pp = p.c;
                pq = q.c;
                return BoxesOverlap(p, q) ? 0f : 1f;
            }
            if (p.isBox)
            {
                float d = SegmentBox(q.a, q.b, p, out pq, out pp);
                return d - q.r;
            }
            if (q.isBox)
            {
                return SegmentBox(p.a, p.b, q, out pp, out pq) - p.r;
            }
            return SegmentSegment(p.a, p.b, q.a, q.b, out pp, out pq) - p.r - q.r;
        }

        static float PointBox(Vector3 p, Shape box, out Vector3 onBox)
        {
            Vector3 l = box.Local(p);
            Vector3 k = new Vector3(Mathf.Clamp(l.x, -box.h.x, box.h.x), Mathf.Clamp(l.y, -box.h.y, box.h.y), Mathf.Clamp(l.z, -box.h.z, box.h.z));
            onBox = box.c + box.rot * k;
            return (l - k).magnitude;
        }

        static float SegmentBox(Vector3 a, Vector3 b, Shape box, out Vector3 onSeg, out Vector3 onBox)
        {
            float lo = 0f, hi = 1f;
            Vector3 tmp;
            // Ternary search over the segment approaches its nearest point to the box, so
            // capsule-to-box gaps are approximate rather than exact as in Unity's queries.
            for (int i = 0; i < 40 && (a - b).sqrMagnitude > 0f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointBox(Vector3.LerpUnclamped(a, b, m1), box, out tmp) <= PointBox(Vector3.LerpUnclamped(a, b, m2), box, out tmp))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            onSeg = Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f);
            return PointBox(onSeg, box, out onBox);
        }

        static float SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-8f && e <= 1e-8f)
            {
                s = t = 0f;
            }
            else if (a <= 1e-8f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-8f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
            return (c1 - c2).magnitude;
        }

        static bool BoxesOverlap(Shape p, Shape q)
        {
            Vector3[] ap = { p.rot * Vector3.right, p.rot * Vector3.up, p.rot * Vector3.forward };
            Vector3[] aq = { q.rot * Vector3.right, q.rot * Vector3.up, q.rot * Vector3.forward };
            Vector3 t = q.c - p.c;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? ap[i] : i < 6 ? aq[i - 3] : Vector3.Cross(ap[(i - 6) / 3], aq[(i - 6) % 3]);
                if (axis.sqrMagnitude < 1e-8f)
                {
                    continue;
                }
                float rp = 0f, rq = 0f;
                for (int k = 0; k < 3; k++)
                {
                    rp += Mathf.Abs(Vector3.Dot(ap[k], axis)) * p.h[k];
                    rq += Mathf.Abs(Vector3.Dot(aq[k], axis)) * q.h[k];
                }
                if (Mathf.Abs(Vector3.Dot(t, axis)) > rp + rq)
                {
                    return false;
                }
            }
            return true;
        }

        // Ray against the surface from outside: distance and normal; a ray starting inside hits nothing.
        public bool Raycast(Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            if (isBox)
            {
                Vector3 lo = Local(o), ld = Quaternion.Inverse(rot) * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(ld[i]) < 1e-9f)
                    {
                        if (Mathf.Abs(lo[i]) > h[i])
                        {
                            return false;
                        }
                        continue;
                    }
                    float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                    if (t1 > t2)
                    {
                        float s = t1;
                        t1 = t2;
                        t2 = s;
                    }
                    if (t1 > tmin)
                    {
                        tmin = t1;
                        axis = i;
                    }
                    tmax = Mathf.Min(tmax, t2);
                }
                if (axis < 0 || tmin > tmax || tmin < 0f)
                {
                    return false;
                }
                Vector3 n = Vector3.zero;
                n[axis] = ld[axis] > 0f ? -1f : 1f;
                dist = tmin;
                normal = rot * n;
                return true;
            }
            Vector3 tmpA, tmpB;
            if (SegmentSegment(o, o, a, b, out tmpA, out tmpB) <= r)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            SphereHit(o, d, a, ref best);
            SphereHit(o, d, b, ref best);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, w = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), wp = w - u * Vector3.Dot(w, u);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(dp, wp), C = Vector3.Dot(wp, wp) - r * r;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float t = (-B - Mathf.Sqrt(disc)) / (2f * A);
                    float along = Vector3.Dot(w + d * t, u);
                    if (t >= 0f && along >= 0f && along <= len && t < best)
                    {
                        best = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(best))
            {
                return false;
            }
            dist = best;
            Vector3 hp = o + d * best;
            SegmentSegment(hp, hp, a, b, out tmpA, out tmpB);
            normal = (hp - tmpB).normalized;
            return true;
        }

        void SphereHit(Vector3 o, Vector3 d, Vector3 center, ref float best)
        {
            Vector3 m = o - center;
            float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - r * r, disc = b * b - c;
            if (c > 0f && b < 0f && disc >= 0f)
            {
                best = Mathf.Min(best, -b - Mathf.Sqrt(disc));
            }
        }
    }
}
