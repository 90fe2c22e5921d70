// Stand-in for Unity's API: Collider2D and the Box, Circle, Edge and Polygon colliders, with their world-space shapes. Not the engine; lets the game's scripts run.
using System;

namespace UnityEngine
{
    /// <summary>
    /// attachedRigidbody is internal here, while in Unity it is public.
    /// </summary>
    public class Collider2D : Behaviour
    {
        Vector2 m_Offset;
        bool m_IsTrigger;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // The Rigidbody2D on this object or the nearest parent, as Unity attaches colliders to bodies.
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual Shape2D WorldShape() { return Shape2D.Poly(new Vector2[0], false); }

        // Local point (offset included) to world: lossy scale, then rotation, then position.
        internal Vector2 World(Vector2 local)
        {
            Transform t = transform;
            return t.position + t.rotation * Vector3.Scale(local, t.lossyScale);
        }

        internal Shape2D WorldPoly(Vector2[] local, bool closed)
        {
            var pts = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) pts[i] = World(local[i] + m_Offset);
            return Shape2D.Poly(pts, closed);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1, 1);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape2D WorldShape()
        {
            float hx = m_Size.x * 0.5f, hy = m_Size.y * 0.5f;
            return WorldPoly(new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) }, true);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(World(offset), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        internal override Shape2D WorldShape() { return WorldPoly(m_Points, false); }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        internal override Shape2D WorldShape() { return WorldPoly(m_Points, true); }
    }
}
