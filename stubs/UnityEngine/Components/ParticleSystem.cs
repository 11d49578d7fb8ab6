// Stand-in for UnityEngine's ParticleSystem (headless: particles are plain records that age, move and die each fixed step; nothing is drawn; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Particles are plain records that are aged, moved and removed each fixed step. There are no
    /// shape, gravity or other modules, and nothing is drawn.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Holds only a constant, unlike Unity, whose curve can also be a curve or a random range.
        /// </summary>
        public struct MinMaxCurve
        {
            float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
            public float constant { get { return m_Constant; } set { m_Constant = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Holds only one colour, unlike Unity, whose gradient can also be a gradient or a random
        /// pick.
        /// </summary>
        public struct MinMaxGradient
        {
            Color m_Color;
            public MinMaxGradient(Color color) { m_Color = color; }
            public Color color { get { return m_Color; } set { m_Color = value; } }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // The modules are views onto the system, as Unity's: setting a property through a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
            public MinMaxCurve startDelay { get { return ps.m_StartDelay; } set { ps.m_StartDelay = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public Vector3 startSize3D { get; set; }
            public float startSize { get { return startSize3D.x; } set { startSize3D = new Vector3(value, value, value); } }
            public Color32 startColor { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }

        // Values left unset take the main module's.
        public struct EmitParams
        {
            internal Vector3? m_Position, m_Velocity, m_StartSize3D;
            internal float? m_Rotation, m_StartLifetime;
            internal Color32? m_StartColor;
            public Vector3 position { get { return m_Position ?? Vector3.zero; } set { m_Position = value; } }
            public Vector3 velocity { get { return m_Velocity ?? Vector3.zero; } set { m_Velocity = value; } }
            public float rotation { get { return m_Rotation ?? 0f; } set { m_Rotation = value; } }
            public float startSize { get { return m_StartSize3D.HasValue ? m_StartSize3D.Value.x : 0f; } set { m_StartSize3D = new Vector3(value, value, value); } }
            public Vector3 startSize3D { get { return m_StartSize3D ?? Vector3.zero; } set { m_StartSize3D = value; } }
            public Color32 startColor { get { return m_StartColor ?? new Color32(255, 255, 255, 255); } set { m_StartColor = value; } }
            public float startLifetime { get { return m_StartLifetime ?? 0f; } set { m_StartLifetime = value; } }
        }

        float m_Duration = 5f;
        bool m_Loop = true;
        bool m_PlayOnAwake = true;
        float m_SimulationSpeed = 1f;
        MinMaxCurve m_StartDelay;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartSpeed = 5f;
        MinMaxCurve m_StartSize = 1f;
        MinMaxGradient m_StartColor = Color.white;
        int m_MaxParticles = 1000;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;

        // Replaced, never changed in place, so a copied system never shares later changes.
        Particle[] m_Particles = new Particle[0];
        bool m_Started, m_Playing, m_Paused;
        float m_Time, m_EmitDue;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public int particleCount { get { return m_Particles.Length; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        List<ParticleSystem> Systems(bool withChildren)
        {
            var list = new List<ParticleSystem>();
            if (withChildren)
                list.AddRange(GetComponentsInChildren<ParticleSystem>());
            if (!list.Contains(this))
                list.Insert(0, this);
            return list;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) {
                ps.m_Started = true;
                if (!ps.m_Playing)
                    ps.m_Time = ps.m_EmitDue = 0f;
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }

        // Stops emitting; the living particles run out their lives.
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) {
                ps.m_Started = true;
                ps.m_Playing = ps.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.m_Paused = true;
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.m_Particles = new Particle[0];
        }

        // Advances by t seconds (from the start when restart), then holds the system paused, as Unity.
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) {
                if (restart || !ps.m_Started)
                    ps.m_Playing = true;
                ps.m_Started = true;
                if (restart) {
                    ps.m_Particles = new Particle[0];
                    ps.m_Time = ps.m_EmitDue = 0f;
                }
                ps.Advance(t);
                ps.m_Paused = true;
            }
        }

        public void Emit(int count)
        {
            // Particles start at the origin with no velocity, unlike Unity, which places them by
            // the shape module and moves them at the start speed.
            Emit(new EmitParams(), count);
        }

        public void Emit(EmitParams p, int count)
        {
            int n = Mathf.Min(count, m_MaxParticles - m_Particles.Length);
            if (n <= 0)
                return;
            var all = new Particle[m_Particles.Length + n];
            m_Particles.CopyTo(all, 0);
            float life = p.m_StartLifetime ?? m_StartLifetime.constant;
            float size = m_StartSize.constant;
            for (int i = m_Particles.Length; i < all.Length; i++)
                all[i] = new Particle {
                    position = p.position, velocity = p.velocity, rotation = p.rotation,
                    startSize3D = p.m_StartSize3D ?? new Vector3(size, size, size),
                    startColor = p.m_StartColor ?? (Color32)m_StartColor.color,
                    startLifetime = life, remainingLifetime = life
                };
            m_Particles = all;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_Particles.Length);
            System.Array.Copy(m_Particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            var p = new Particle[Mathf.Clamp(size, 0, particles.Length)];
            System.Array.Copy(particles, p, p.Length);
            m_Particles = p;
        }

        /// <summary>
        /// Advances on the fixed step, unlike Unity, which simulates particles once a frame.
        /// </summary>
        internal override void EngineFixedUpdate(float dt)
        {
            if (!m_Started) {
                m_Started = true;
                if (m_PlayOnAwake)
                    Play(false);
            }
            if (!m_Paused)
                Advance(dt);
        }

        // t seconds of the system's own time: emission at rateOverTime while playing, then ageing and moving.
        void Advance(float t)
        {
            // startDelay is never applied here, unlike Unity, which holds back emission by it.
            t *= m_SimulationSpeed;
            if (m_Playing) {
                // Keeps counting past the duration while looping, unlike Unity, whose time wraps
                // back to zero each loop.
                m_Time += t;
                if (m_EmissionEnabled) {
                    m_EmitDue += m_RateOverTime.constant * t;
                    int n = (int)m_EmitDue;
                    m_EmitDue -= n;
                    Emit(n);
                }
                if (!m_Loop && m_Time >= m_Duration)
                    m_Playing = false;
            }
            var alive = new List<Particle>(m_Particles.Length);
            foreach (Particle p in m_Particles) {
                Particle q = p;
                q.remainingLifetime -= t;
                if (q.remainingLifetime <= 0f)
                    continue;
                q.position += q.velocity * t;
                alive.Add(q);
            }
            m_Particles = alive.ToArray();
        }
    }
}
