// Stand-in for the Unity engine: ParticleSystem as a data holder (no particles are simulated or
// drawn). An effect "runs" on the engine clock (scaled time): Play starts a run of
// Engine.PlaceholderClipLength (1 s, a blank effect's length); isPlaying holds from Play until the
// run is over, and turns false at Stop. An inactive GameObject freezes the run. A blank effect does
// not play on its own (playOnAwake is not emulated). Play and Stop reach the particle systems of
// the children too unless withChildren is false.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;
        private double runTime;
        private double lastClock;

        public bool isPlaying
        {
            get
            {
                Sync();
                return playing && !RunOver;
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.PlayOne();
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in Targets(true))
            {
                ps.playing = false;
                ps.runTime = 0;
            }
        }

        // ---------------------------------------------------------------- internals

        private bool RunOver
        {
            get { return runTime >= Engine.PlaceholderClipLength - 1e-6; }
        }

        private void PlayOne()
        {
            Sync();
            if (playing && !RunOver) return;
            playing = true;
            runTime = 0;
            lastClock = Engine.timeD;
        }

        // Brings the run up to the engine clock (scaled time).
        private void Sync()
        {
            double now = Engine.timeD;
            if (playing && owner != null && owner.activeInHierarchy)
            {
                runTime += now - lastClock;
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
    }
}
