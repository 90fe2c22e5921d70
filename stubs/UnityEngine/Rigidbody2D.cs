// Stand-in for Unity's API: Rigidbody2D and ForceMode2D (dynamic bodies fall under gravity; no collision response). Not the engine; lets the game's scripts run.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        // Unity's defaults: linear sleep tolerance 0.01 units/s held for 0.5 s.
        const float SleepTolerance = 0.01f, TimeToSleep = 0.5f;

        bool m_IsKinematic;
        Vector2 m_Velocity;
        readonly float m_Mass = 1f;
        float m_GravityScale = 1f;
        [NonSerialized] Vector2 force;
        [NonSerialized] float sleepTime;
        [NonSerialized] Vector3 lastPosition;
        [NonSerialized] bool stepped;

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { if (value != m_IsKinematic) { m_IsKinematic = value; sleepTime = 0; } }
        }

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; if (value.sqrMagnitude > 0) sleepTime = 0; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }

        public bool IsSleeping() { return sleepTime >= TimeToSleep; }

        // Only the linear part: the body's rotation is not simulated. Kinematic bodies take no forces.
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
        {
            if (m_IsKinematic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass;
            else this.force += force;
            sleepTime = 0;
        }

        // One fixed step, semi-implicit Euler as Box2D integrates: velocity first, then position.
        internal void Step(float dt)
        {
            Vector3 p = transform.position;
            if (stepped && (p.x != lastPosition.x || p.y != lastPosition.y)) sleepTime = 0;
            if (!m_IsKinematic) m_Velocity += (Physics2D.gravity * m_GravityScale + force / m_Mass) * dt;
            force = new Vector2(0, 0);
            if (m_Velocity.sqrMagnitude > 0) transform.position = p = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
            sleepTime = m_Velocity.sqrMagnitude > SleepTolerance * SleepTolerance ? 0 : sleepTime + dt;
            lastPosition = p;
            stepped = true;
        }
    }
}
