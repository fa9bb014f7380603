// Stand-in of the Unity engine: ParticleSystem. No particles are simulated (particleCount stays 0); the modules hold their values and isPlaying follows Play, Pause and Stop. Plain replacement so the game's code runs here.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float lifetime = 5f, size = 1f, sizeX = 1f, sizeY = 1f, sizeZ = 1f, rotation, rotationZ, rate = 10f;
        Color color = Color.white;
        bool playing = true, paused;

        public bool isPlaying { get { return playing && !paused; } }
        public int particleCount { get { return 0; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { playing = true; paused = false; }
        public void Pause() { paused = true; }
        public void Stop() { playing = false; paused = false; }
        /// <summary>
        /// Nothing happens here. Unity advances the system by t seconds.
        /// </summary>
        public void Simulate(float t) { }
        public int GetParticles(Particle[] particles) { return 0; }
        /// <summary>
        /// The particles passed in are ignored here. Unity replaces the system's live particles
        /// with the first size of them.
        /// </summary>
        public void SetParticles(Particle[] particles, int size) { }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get { return ps.lifetime; } set { ps.lifetime = value.constant; } }
            public float startLifetimeMultiplier { get { return ps.lifetime; } set { ps.lifetime = value; } }
            public float startSizeMultiplier { get { return ps.size; } set { ps.size = value; } }
            public MinMaxCurve startSizeX { get { return ps.sizeX; } set { ps.sizeX = value.constant; } }
            public MinMaxCurve startSizeY { get { return ps.sizeY; } set { ps.sizeY = value.constant; } }
            public MinMaxCurve startSizeZ { get { return ps.sizeZ; } set { ps.sizeZ = value.constant; } }
            public MinMaxCurve startRotation { get { return ps.rotation; } set { ps.rotation = value.constant; } }
            public MinMaxCurve startRotationZ { get { return ps.rotationZ; } set { ps.rotationZ = value.constant; } }
            public MinMaxGradient startColor { get { return ps.color; } set { ps.color = value.color; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get { return ps.rate; } set { ps.rate = value.constant; } }
        }

        public struct Particle
        {
            public float startSize { get; set; }
            public float rotation { get; set; }
        }
    }

    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
    }
}
