// Stand-in for UnityEngine.ParticleSystem (+modules, Particle, MinMaxCurve/Gradient), ParticleSystemRenderer, ParticleCollisionEvent, ParticlePhysicsExtensions (Unity engine): particles emitted, aged, moved and collided for real, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection, m_Normal, m_Velocity;
        internal Component m_Collider;
        public Vector3 intersection { get { return m_Intersection; } }
        public Vector3 normal { get { return m_Normal; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public Component colliderComponent { get { return m_Collider; } }
        public Component collider { get { return m_Collider; } }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) { return ps.m_Events.Count; }
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (var e in ps.m_Events) if (e.m_Collider != null && e.m_Collider.gameObject == go) collisionEvents.Add(e);
            return collisionEvents.Count;
        }
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            int n = 0;
            foreach (var e in ps.m_Events) if (n < collisionEvents.Length && e.m_Collider != null && e.m_Collider.gameObject == go) collisionEvents[n++] = e;
            return n;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMax { get; set; }
            public AnimationCurve curveMin { get; set; }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves: return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curveMax != null ? curveMax.Evaluate(time) : 0f, lerpFactor) * curveMultiplier;
                    default: return constantMax;
                }
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get { return colorMax; } set { colorMin = colorMax = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            /// <summary>
            /// Only TwoColors blends; every other mode, the gradient modes included, gives
            /// colorMax, whereas Unity evaluates the gradients at the given time.
            /// </summary>
            public Color Evaluate(float time, float lerpFactor = 1f) { return mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(colorMin, colorMax, lerpFactor) : colorMax; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
            public Color32 startColor { get; set; }
            public Color color { get { return startColor; } set { startColor = value; } }
            public float startSize { get; set; }
            public float size { get { return startSize; } set { startSize = value; } }
            public float rotation { get; set; }
            public float angularVelocity { get; set; }
            public uint randomSeed { get; set; }
        }

        // Values behind the modules (the modules are views onto them, as in Unity).
        internal sealed class Settings
        {
            public float duration = 5f, simulationSpeed = 1f, gravityModifier, startDelay;
            public bool loop = true, playOnAwake = true, emission = true, collision, trigger, shapeEnabled = true, sendCollisionMessages = true;
            public int maxParticles = 1000;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rate = 10f, rateOverDistance = 0f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace space;
            public float radius = 1f, angle = 25f, dampen, bounce = 1f, lifetimeLoss;
            public LayerMask collidesWith = -1;
            public Settings Clone() { return (Settings)MemberwiseClone(); }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get { return ps.S.duration; } set { ps.S.duration = value; } }
            public bool loop { get { return ps.S.loop; } set { ps.S.loop = value; } }
            public bool playOnAwake { get { return ps.S.playOnAwake; } set { ps.S.playOnAwake = value; } }
            public float simulationSpeed { get { return ps.S.simulationSpeed; } set { ps.S.simulationSpeed = value; } }
            public int maxParticles { get { return ps.S.maxParticles; } set { ps.S.maxParticles = value; } }
            public MinMaxCurve startLifetime { get { return ps.S.startLifetime; } set { ps.S.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.S.startSpeed; } set { ps.S.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.S.startSize; } set { ps.S.startSize = value; } }
            /// <summary>
            /// This setter and the gravityModifier one below, like dampen, bounce and lifetimeLoss
            /// in the collision module, keep only value.constant, which is constantMax, so a random
            /// range or a curve is lost; Unity keeps the whole MinMaxCurve.
            /// </summary>
            public MinMaxCurve startDelay { get { return ps.S.startDelay; } set { ps.S.startDelay = value.constant; } }
            public MinMaxCurve gravityModifier { get { return ps.S.gravityModifier; } set { ps.S.gravityModifier = value.constant; } }
            public MinMaxGradient startColor { get { return ps.S.startColor; } set { ps.S.startColor = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.S.space; } set { ps.S.space = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.S.emission; } set { ps.S.emission = value; } }
            public MinMaxCurve rateOverTime { get { return ps.S.rate; } set { ps.S.rate = value; } }
            public float rateOverTimeMultiplier { get { return ps.S.rate.constant; } set { var r = ps.S.rate; r.constant = value; ps.S.rate = r; } }
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
            /// <summary>
            /// Stored only; Step emits by rate over time alone, whereas Unity also emits particles
            /// for the distance the system moves.
            /// </summary>
            public MinMaxCurve rateOverDistance { get { return ps.S.rateOverDistance; } set { ps.S.rateOverDistance = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.S.shapeEnabled; } set { ps.S.shapeEnabled = value; } }
            public float radius { get { return ps.S.radius; } set { ps.S.radius = value; } }
            /// <summary>
            /// Never read: NewParticle always spawns inside a sphere of this radius with velocity
            /// pointing out from its centre, whereas Unity follows a shape type, for which angle
            /// sets a cone's spread.
            /// </summary>
            public float angle { get { return ps.S.angle; } set { ps.S.angle = value; } }
        }

        public struct CollisionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.S.collision; } set { ps.S.collision = value; } }
            public LayerMask collidesWith { get { return ps.S.collidesWith; } set { ps.S.collidesWith = value; } }
            public bool sendCollisionMessages { get { return ps.S.sendCollisionMessages; } set { ps.S.sendCollisionMessages = value; } }
            public MinMaxCurve dampen { get { return ps.S.dampen; } set { ps.S.dampen = value.constant; } }
            public MinMaxCurve bounce { get { return ps.S.bounce; } set { ps.S.bounce = value.constant; } }
            public MinMaxCurve lifetimeLoss { get { return ps.S.lifetimeLoss; } set { ps.S.lifetimeLoss = value.constant; } }
        }

        public struct TriggerModule
        {
            internal ParticleSystem ps;
            /// <summary>
            /// Stored only and read by no step, whereas Unity's trigger module checks particles
            /// against trigger colliders and calls OnParticleTrigger.
            /// </summary>
            public bool enabled { get { return ps.S.trigger; } set { ps.S.trigger = value; } }
        }

        Settings m_Settings = new Settings();
        int m_Owner; // instance id: a clone has another, so it makes its own store
        List<Particle> m_Particles = new List<Particle>();
        internal List<ParticleCollisionEvent> m_Events = new List<ParticleCollisionEvent>();
        System.Random m_Random = new System.Random();
        float m_Time, m_EmitAccumulator, m_DelayLeft;
        bool m_Playing, m_Paused, m_Emitting;

        public ParticleSystem() { m_Owner = GetInstanceID(); }

        // A clone made by Instantiate shares the original's values until it first touches them.
        internal Settings S { get { Own(); return m_Settings; } }
        void Own()
        {
            if (m_Owner == GetInstanceID()) return;
            m_Settings = m_Settings.Clone();
            m_Particles = new List<Particle>(m_Particles);
            m_Events = new List<ParticleCollisionEvent>();
            m_Random = new System.Random();
            m_Owner = GetInstanceID();
        }

        public MainModule main { get { return new MainModule { ps = this }; } }
        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public ShapeModule shape { get { return new ShapeModule { ps = this }; } }
        public CollisionModule collision { get { return new CollisionModule { ps = this }; } }
        public TriggerModule trigger { get { return new TriggerModule { ps = this }; } }

        public float duration { get { return S.duration; } }
        public bool loop { get { return S.loop; } set { S.loop = value; } }
        public bool playOnAwake { get { return S.playOnAwake; } set { S.playOnAwake = value; } }
        public bool enableEmission { get { return S.emission; } set { S.emission = value; } }
        public float emissionRate { get { return S.rate.constant; } set { S.rate = value; } }
        public Color startColor { get { return S.startColor.color; } set { S.startColor = value; } }
        public float startSize { get { return S.startSize.constant; } set { S.startSize = value; } }
        public float startSpeed { get { return S.startSpeed.constant; } set { S.startSpeed = value; } }
        public float startLifetime { get { return S.startLifetime.constant; } set { S.startLifetime = value; } }
        public float playbackSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
        public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = value; } }
        public float gravityModifier { get { return S.gravityModifier; } set { S.gravityModifier = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        public bool isPlaying { get { Own(); return m_Playing && !m_Paused; } }
        public bool isPaused { get { Own(); return m_Paused; } }
        public bool isStopped { get { Own(); return !m_Playing && !m_Paused && m_Particles.Count == 0; } }
        public bool isEmitting { get { Own(); return m_Playing && !m_Paused && m_Emitting; } }
        public int particleCount { get { Own(); return m_Particles.Count; } }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>();
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                p.Own();
                if (!p.m_Playing || !p.m_Emitting) { p.m_Time = 0f; p.m_DelayLeft = p.m_Settings.startDelay; }
                p.m_Playing = p.m_Emitting = true; p.m_Paused = false;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.Own();
                p.m_Emitting = false; p.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { p.m_Particles.Clear(); p.m_Playing = false; }
                if (p.m_Particles.Count == 0) p.m_Playing = false;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) { p.Own(); if (p.m_Playing) p.m_Paused = true; } }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) { p.Own(); p.m_Particles.Clear(); } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { foreach (var p in Family(withChildren)) if (!p.isStopped) return true; return false; }

        /// <summary>
        /// Each system takes a single Step of length t: with the defaults, Simulate(10) emits 100
        /// particles in that step and then takes 10 s off each 5 s lifetime, so none survive;
        /// Unity's Simulate can instead advance t in fixed time steps.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in Family(withChildren))
            {
                p.Own();
                if (restart) { p.m_Particles.Clear(); p.m_Time = 0f; p.m_Playing = p.m_Emitting = true; }
                p.Step(t);
                p.m_Paused = true;
            }
        }

        public void Emit(int count)
        {
            Own();
            for (int i = 0; i < count && m_Particles.Count < m_Settings.maxParticles; i++) m_Particles.Add(NewParticle());
        }

        public int GetParticles(Particle[] particles)
        {
            Own();
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Own();
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
        }

        float Rand() { return (float)m_Random.NextDouble(); }

        /// <summary>
        /// Any simulation space but World, Custom included, keeps positions and velocities in the
        /// system's local frame; Unity uses the frame of a chosen transform for Custom.
        /// </summary>
        Particle NewParticle()
        {
            var s = m_Settings;
            Vector3 dir = new Vector3(Rand() * 2f - 1f, Rand() * 2f - 1f, Rand() * 2f - 1f);
            dir = dir.sqrMagnitude > 1e-6f ? dir.normalized : Vector3.up;
            Vector3 local = s.shapeEnabled ? dir * (s.radius * Rand()) : Vector3.zero;
            float life = s.startLifetime.Evaluate(m_Time / Mathf.Max(0.0001f, s.duration), Rand());
            return new Particle
            {
                position = s.space == ParticleSystemSimulationSpace.World ? transform.TransformPoint(local) : local,
                velocity = (s.space == ParticleSystemSimulationSpace.World ? transform.TransformDirection(dir) : dir) * s.startSpeed.Evaluate(0f, Rand()),
                startLifetime = life,
                remainingLifetime = life,
                startColor = s.startColor.Evaluate(0f, Rand()),
                startSize = s.startSize.Evaluate(0f, Rand()),
                randomSeed = (uint)m_Random.Next()
            };
        }

        void OnEnable() { if (S.playOnAwake && !m_Playing) Play(false); }

        void Update() { Own(); if (m_Playing && !m_Paused) Step(Time.deltaTime * m_Settings.simulationSpeed); }

        void Step(float dt)
        {
            var s = m_Settings;
            m_Events.Clear();
            if (m_DelayLeft > 0f) { m_DelayLeft -= dt; if (m_DelayLeft > 0f) return; dt = -m_DelayLeft; m_DelayLeft = 0f; }
            m_Time += dt;
            if (m_Time >= s.duration)
            {
                if (s.loop && s.duration > 0f) m_Time %= s.duration;
                else { m_Time = s.duration; m_Emitting = false; }
            }
            if (m_Emitting && s.emission)
            {
                m_EmitAccumulator += s.rate.Evaluate(m_Time / Mathf.Max(0.0001f, s.duration), Rand()) * dt;
                int n = (int)m_EmitAccumulator;
                m_EmitAccumulator -= n;
                Emit(n);
            }
            Vector3 gravity = Physics.gravity * s.gravityModifier * dt;
            var hits = new List<KeyValuePair<GameObject, int>>();
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { m_Particles.RemoveAt(i); continue; }
                p.velocity += gravity;
                Vector3 step = p.velocity * dt;
                if (s.collision && step.sqrMagnitude > 0f)
                {
                    Vector3 from = s.space == ParticleSystemSimulationSpace.World ? p.position : transform.TransformPoint(p.position);
                    Vector3 wstep = s.space == ParticleSystemSimulationSpace.World ? step : transform.TransformDirection(step);
                    RaycastHit hit;
                    if (Physics.Raycast(from, wstep.normalized, out hit, wstep.magnitude, s.collidesWith.value, QueryTriggerInteraction.Ignore))
                    {
                        m_Events.Add(new ParticleCollisionEvent { m_Intersection = hit.point, m_Normal = hit.normal, m_Velocity = p.velocity, m_Collider = hit.collider });
                        hits.Add(new KeyValuePair<GameObject, int>(hit.collider.gameObject, 0));
                        p.velocity = Vector3.Reflect(p.velocity, hit.normal) * s.bounce * (1f - s.dampen);
                        p.remainingLifetime -= p.startLifetime * s.lifetimeLoss;
                        if (p.remainingLifetime <= 0f) { m_Particles.RemoveAt(i); continue; }
                        step = Vector3.zero;
                    }
                }
                p.position += step;
                p.rotation += p.angularVelocity * dt;
                m_Particles[i] = p;
            }
            if (m_Particles.Count == 0 && !m_Emitting) m_Playing = false;
            if (s.sendCollisionMessages)
            {
                var told = new HashSet<GameObject>();
                foreach (var h in hits)
                {
                    if (h.Key == null || !told.Add(h.Key)) continue;
                    gameObject.SendMessage("OnParticleCollision", h.Key, SendMessageOptions.DontRequireReceiver);
                    if (h.Key != null && this != null) h.Key.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
