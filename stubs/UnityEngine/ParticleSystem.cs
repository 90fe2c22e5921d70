// Stand-in for Unity's API: ParticleSystem (holds its particles and settings; emits and simulates nothing). Not the engine; lets the game's scripts run.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
        }

        // A module is a view on its system: setting a curve on a copy of the module writes through to the system.
        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem system;

            public MinMaxCurve x { get { return system.velocityX; } set { system.velocityX = value; } }
            public MinMaxCurve y { get { return system.velocityY; } set { system.velocityY = value; } }
        }

        MinMaxCurve velocityX, velocityY;
        Particle[] particles = new Particle[0];
        internal bool playing = true;

        public bool enableEmission { get; set; } = true;
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { system = this }; } }
        public int particleCount { get { return particles.Length; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Simulate(float t, bool withChildren, bool restart) { }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, this.particles.Length);
            Array.Copy(this.particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles = new Particle[size];
            Array.Copy(particles, this.particles, size);
        }
    }
}
