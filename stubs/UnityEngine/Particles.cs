// Stand-in for Unity's ParticleSystem, as state only (no particles exist): Play and Stop set
// whether it plays (with its child systems by default, as in Unity); a system that does not loop
// stops playing once its duration plus the particles' lifetime has passed on the scaled clock. The
// main and emission modules are handles, as in Unity: setting a member on a copy changes the system.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f, m_RateOverTime = 10f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] Transform m_CustomSimulationSpace;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => playing && gameObject.activeInHierarchy
                                 && (m_Looping || Time.time - startTime < m_Duration + m_StartLifetime.constantMax);
        public bool isStopped => !isPlaying;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (!ps.isPlaying) { ps.playing = true; ps.startTime = Time.time; }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Looping; set => ps.m_Looping = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public Transform customSimulationSpace { get => ps.m_CustomSimulationSpace; set => ps.m_CustomSimulationSpace = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>One colour, or a random colour between two.</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public Color color { get => colorMax; set => colorMin = colorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
