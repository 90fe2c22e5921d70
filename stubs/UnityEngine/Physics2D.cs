// Stand-in for Unity's API: Physics2D (ray and circle casts; the fixed step: gravity, trigger and collision enter messages),
// RaycastHit2D and Collision2D. Not the engine; lets the game's scripts run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RaycastHit2D also gives distance, normal and fraction, and converts to bool as true
    /// on a hit; this one gives only collider, point and transform, so a miss shows as a null
    /// collider.
    /// </summary>
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal float m_Distance;
        Vector2 m_Point;

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } set { m_Point = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    /// <summary>
    /// Unity's Collision2D also gives contacts, collider, otherCollider, rigidbody and transform;
    /// this one exposes only gameObject and relativeVelocity.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D collider;
        Vector2 m_RelativeVelocity;

        internal Collision2D(Collider2D collider, Vector2 relativeVelocity) { this.collider = collider; m_RelativeVelocity = relativeVelocity; }

        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    public static class Physics2D
    {
        // Every layer but "Ignore Raycast" (2), Unity's Physics2D.DefaultRaycastLayers.
        const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Internal here, while Unity's Physics2D.gravity is a public read-write property, so game
        /// scripts can neither read nor change it.
        /// </summary>
        internal static Vector2 gravity = new Vector2(0, -9.81f);

        // Collider pairs that touched in the last step; a pair gets its enter message once until it separates.
        static HashSet<(int, int)> contacts = new HashSet<(int, int)>();

        /// <summary>
        /// Unlike Unity, distance and layerMask have no default values and there are no depth
        /// limits, so each call must pass both.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(origin, 0, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, 0, direction, distance, layerMask).ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            return Fill(Cast(origin, 0, direction, distance, layerMask), results);
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask), results);
        }

        static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider2D col && !c.destroyed && col.enabled) list.Add(col);
            }
            return list;
        }

        // One hit per collider (its nearest), nearest first. Triggers are hit (Unity's queriesHitTriggers), and a cast that
        // starts inside or overlapping a collider hits it at distance 0 (queriesStartInColliders): a ray there at its origin.
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t;
                Vector2 point;
                if (!c.WorldShape().Cast(origin, radius, d, distance, out t, out point)) continue;
                var hit = new RaycastHit2D { m_Collider = c, m_Distance = t };
                hit.point = point;
                hits.Add(hit);
            }
            return hits.OrderBy(h => h.m_Distance).ToList();
        }

        // Called by the frame loop once per fixed step.
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Rigidbody2D rb && !c.destroyed) rb.Step(dt);
            }

            List<Collider2D> cols = Colliders();
            var shapes = cols.Select(c => c.WorldShape()).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(int, int)>();
            var started = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody2D a = bodies[i], b = bodies[j];
                    if (a == b) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // A collision needs a dynamic body on one side; a trigger needs a body on one side.
                    if (!trigger && (a == null || a.isKinematic) && (b == null || b.isKinematic)) continue;
                    if (!shapes[i].Overlaps(shapes[j])) continue;
                    int ia = cols[i].GetInstanceID(), ib = cols[j].GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    now.Add(key);
                    if (!contacts.Contains(key)) started.Add((cols[i], cols[j]));
                }
            contacts = now;

            // Unlike Unity, only enter messages are sent, never OnCollisionStay2D,
            // OnCollisionExit2D, OnTriggerStay2D or OnTriggerExit2D, and overlapping bodies are
            // never pushed apart.
            foreach (var (a, b) in started)
            {
                if (a == null || b == null) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
                Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                Vector2 va = ra != null ? ra.velocity : new Vector2(0, 0), vb = rb != null ? rb.velocity : new Vector2(0, 0);
                a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(b, vb - va), SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(a, va - vb), SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // A collider's shape in world space: a circle, or a polyline (closed for boxes and polygons, open for edges).
    internal struct Shape2D
    {
        public bool circle, closed;
        public Vector2 center;
        public float radius;
        public Vector2[] pts;

        public static Shape2D Circle(Vector2 center, float radius) { return new Shape2D { circle = true, center = center, radius = radius }; }
        public static Shape2D Poly(Vector2[] pts, bool closed) { return new Shape2D { pts = pts, closed = closed && pts.Length > 2 }; }

        int SegmentCount { get { return pts.Length < 2 ? 0 : closed ? pts.Length : pts.Length - 1; } }
        Vector2 A(int i) { return pts[i]; }
        Vector2 B(int i) { return pts[(i + 1) % pts.Length]; }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float l = e.sqrMagnitude;
            float s = l > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, e) / l) : 0;
            return a + e * s;
        }

        // Even-odd rule, so concave polygons work too.
        bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius;
            if (!closed) return false;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                if ((pts[i].y > p.y) != (pts[j].y > p.y)
                    && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x) inside = !inside;
            return inside;
        }

        // Nearest point of the outline to p.
        Vector2 Closest(Vector2 p)
        {
            if (circle)
            {
                Vector2 n = (p - center).normalized;
                return center + (n.sqrMagnitude > 0 ? n : new Vector2(1, 0)) * radius;
            }
            Vector2 best = pts.Length > 0 ? pts[0] : p;
            float bestSq = float.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector2 q = ClosestOnSegment(p, A(i), B(i));
                float sq = (q - p).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = q; }
            }
            return best;
        }

        // Smallest t >= 0 where o + d*t lies on the circle (c, r); the ray starts outside it.
        static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), k = m.sqrMagnitude - r * r, disc = b * b - k;
            t = 0;
            if (disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0;
        }

        static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
        {
            Vector2 e = b - a;
            float den = Cross(d, e);
            t = 0;
            if (Math.Abs(den) < 1e-12f) return false;
            t = Cross(a - o, e) / den;
            float s = Cross(a - o, d) / den;
            return t >= 0 && s >= 0 && s <= 1;
        }

        // Sweeps a circle of radius r (0: a ray) from o along the unit direction d up to distance; gives the distance moved
        // and the point touched on this shape.
        public bool Cast(Vector2 o, float r, Vector2 d, float distance, out float t, out Vector2 point)
        {
            t = 0;
            point = o;
            if (Contains(o)) return true;
            if (!circle && pts.Length == 0) return false;
            Vector2 near = Closest(o);
            if (r > 0 && (near - o).sqrMagnitude <= r * r) { point = near; return true; }
            if (d.sqrMagnitude == 0) return false;

            float best = float.MaxValue, u;
            if (circle)
            {
                if (RayCircle(o, d, center, radius + r, out u)) best = u;
            }
            else
            {
                for (int i = 0; i < SegmentCount; i++)
                {
                    Vector2 a = A(i), b = B(i);
                    if (r == 0)
                    {
                        if (RaySegment(o, d, a, b, out u) && u < best) best = u;
                        continue;
                    }
                    Vector2 n = new Vector2(a.y - b.y, b.x - a.x).normalized * r;
                    if (RaySegment(o, d, a + n, b + n, out u) && u < best) best = u;
                    if (RaySegment(o, d, a - n, b - n, out u) && u < best) best = u;
                    if (RayCircle(o, d, a, r, out u) && u < best) best = u;
                    if (RayCircle(o, d, b, r, out u) && u < best) best = u;
                }
            }
            if (best > distance) return false;
            t = best;
            Vector2 centroid = o + d * t;
            point = r == 0 ? centroid : Closest(centroid);
            return true;
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return (d1 == 0 && OnSegment(a, b, c)) || (d2 == 0 && OnSegment(a, b, d)) || (d3 == 0 && OnSegment(c, d, a)) || (d4 == 0 && OnSegment(c, d, b));
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
        }

        public bool Overlaps(Shape2D o)
        {
            if (circle && o.circle) return (center - o.center).sqrMagnitude <= (radius + o.radius) * (radius + o.radius);
            if (o.circle) return o.Overlaps(this);
            if (circle) return o.pts.Length > 0 && (o.Contains(center) || (o.Closest(center) - center).sqrMagnitude <= radius * radius);
            for (int i = 0; i < SegmentCount; i++)
                for (int j = 0; j < o.SegmentCount; j++)
                    if (SegmentsCross(A(i), B(i), o.A(j), o.B(j))) return true;
            return (closed && o.pts.Length > 0 && Contains(o.pts[0])) || (o.closed && pts.Length > 0 && o.Contains(pts[0]));
        }
    }
}
