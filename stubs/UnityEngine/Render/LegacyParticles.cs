// Stand-in for the legacy UnityEngine.ParticleEmitter, EllipsoidParticleEmitter and Particle (Unity engine): particles emitted and aged by energy, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
        public float rotation { get; set; }
        public float angularVelocity { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        List<Particle> m_Particles = new List<Particle>();
        int m_Owner; // instance id: a clone has another, so it makes its own store
        readonly System.Random m_Random = new System.Random();
        float m_Accumulator;

        public ParticleEmitter() { m_Owner = GetInstanceID(); }

        List<Particle> List { get { if (m_Owner != GetInstanceID()) { m_Particles = new List<Particle>(m_Particles); m_Owner = GetInstanceID(); } return m_Particles; } }

        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public int particleCount { get { return List.Count; } }
        public Particle[] particles { get { return List.ToArray(); } set { m_Particles = new List<Particle>(value ?? new Particle[0]); m_Owner = GetInstanceID(); } }

        float Range(float a, float b) { return a + (float)m_Random.NextDouble() * (b - a); }
        internal virtual Vector3 SpawnOffset(Func<float, float, float> range) { return Vector3.zero; }

        public void Emit() { Emit((int)Mathf.Round(Range(minEmission, maxEmission))); }
        public void Emit(int count)
        {
            var particles = List;
            for (int i = 0; i < count; i++)
            {
                float e = Range(minEnergy, maxEnergy);
                Vector3 off = SpawnOffset(Range);
                Vector3 v = worldVelocity + transform.TransformDirection(localVelocity) + new Vector3(Range(-rndVelocity.x, rndVelocity.x), Range(-rndVelocity.y, rndVelocity.y), Range(-rndVelocity.z, rndVelocity.z));
                particles.Add(new Particle { position = useWorldSpace ? transform.TransformPoint(off) : off, velocity = v, energy = e, startEnergy = e, size = Range(minSize, maxSize), color = Color.white });
            }
        }
        public void ClearParticles() { List.Clear(); }

        void Update()
        {
            if (!enabled) return;
            float dt = Time.deltaTime;
            var particles = List;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.energy -= dt;
                if (p.energy <= 0f) { particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                particles[i] = p;
            }
            if (!emit) return;
            m_Accumulator += Range(minEmission, maxEmission) * dt;
            int n = (int)m_Accumulator;
            m_Accumulator -= n;
            if (n > 0) Emit(n);
        }
    }

    public sealed class EllipsoidParticleEmitter : ParticleEmitter
    {
        public Vector3 ellipsoid { get; set; } = Vector3.one;
        /// <summary>
        /// Stored but never read by SpawnOffset, so particles can start anywhere inside the
        /// ellipsoid, unlike Unity, where it leaves an inner region of the ellipsoid empty.
        /// </summary>
        public float minEmitterRange { get; set; }
        internal override Vector3 SpawnOffset(Func<float, float, float> range)
        {
            var d = new Vector3(range(-1f, 1f), range(-1f, 1f), range(-1f, 1f));
            if (d.sqrMagnitude > 1f) d.Normalize();
            return Vector3.Scale(d, ellipsoid * 0.5f);
        }
    }
}
