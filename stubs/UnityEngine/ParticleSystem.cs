// Stand-in for the Unity engine: ParticleSystem as a data holder (no particles are simulated or
// drawn). An effect "runs" on the engine clock (scaled time): Play starts a run of main.duration
// seconds (Engine.PlaceholderClipLength, 1 s, for a blank effect) at main.simulationSpeed;
// isPlaying holds from Play until the run is over, or for ever with main.loop, and turns false at
// Stop. Pause freezes the run, and so does an inactive GameObject. A blank effect does not play on
// its own (playOnAwake is not emulated). Play, Stop, Pause and Clear reach the particle systems of
// the children too unless withChildren is false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = -1f;
        [SerializeField]
        private bool m_Looping;
        [SerializeField]
        private float m_SimulationSpeed = 1f;
        [SerializeField]
        private bool m_EmissionEnabled = true;

        private bool playing;
        private bool paused;
        private double runTime;
        private double lastClock;
        private int emitted;

        /// <summary>The main module: duration, loop and simulation speed of the run.</summary>
        public MainModule main { get { return new MainModule(this); } }

        /// <summary>The emission module: whether the effect emits.</summary>
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying
        {
            get
            {
                Sync();
                return playing && !paused && !RunOver;
            }
        }

        public bool isEmitting
        {
            get { return isPlaying && m_EmissionEnabled; }
        }

        public bool isPaused
        {
            get { return playing && paused; }
        }

        public bool isStopped
        {
            get
            {
                Sync();
                return !playing || RunOver;
            }
        }

        /// <summary>Seconds into the current run.</summary>
        public float time
        {
            get
            {
                Sync();
                return (float)runTime;
            }
            set
            {
                Sync();
                runTime = Math.Max(0f, value);
            }
        }

        /// <summary>1 while a run with emission is on (one placeholder particle), else 0 or what
        /// Emit added.</summary>
        public int particleCount
        {
            get { return (isEmitting ? 1 : 0) + emitted; }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts a run (a paused one goes on; a running one keeps running).</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.PlayOne();
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.playing = false;
                ps.paused = false;
                ps.runTime = 0;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.emitted = 0;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Sync();
                if (ps.playing) ps.paused = true;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.emitted = 0;
        }

        public void Emit(int count)
        {
            if (count > 0) emitted += count;
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.isPlaying || ps.emitted > 0) return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- internals

        internal float Duration
        {
            get { return m_Duration >= 0f ? m_Duration : Engine.PlaceholderClipLength; }
            set { m_Duration = Math.Max(0.05f, value); }
        }

        private bool RunOver
        {
            get { return !m_Looping && runTime >= Duration - 1e-6; }
        }

        private void PlayOne()
        {
            Sync();
            if (playing && paused)
            {
                paused = false;
                return;
            }
            if (playing && !RunOver) return;
            playing = true;
            paused = false;
            runTime = 0;
            lastClock = Engine.timeD;
        }

        // Brings the run up to the engine clock (scaled time; nothing advances while paused).
        private void Sync()
        {
            double now = Engine.timeD;
            if (playing && !paused && owner != null && owner.activeInHierarchy)
            {
                runTime += (now - lastClock) * m_SimulationSpeed;
            }
            lastClock = now;
        }

        private List<ParticleSystem> Targets(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            if (!withChildren || owner == null)
            {
                list.Add(this);
                return list;
            }
            list.AddRange(owner.GetComponentsInChildren<ParticleSystem>(true));
            if (!list.Contains(this)) list.Insert(0, this);
            return list;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            /// <summary>Seconds one run lasts.</summary>
            public float duration
            {
                get { return m_ParticleSystem.Duration; }
                set { m_ParticleSystem.Duration = value; }
            }

            public bool loop
            {
                get { return m_ParticleSystem.m_Looping; }
                set
                {
                    m_ParticleSystem.Sync();
                    m_ParticleSystem.m_Looping = value;
                }
            }

            public float simulationSpeed
            {
                get { return m_ParticleSystem.m_SimulationSpeed; }
                set
                {
                    m_ParticleSystem.Sync();
                    m_ParticleSystem.m_SimulationSpeed = Math.Max(0f, value);
                }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }
        }
    }
}
