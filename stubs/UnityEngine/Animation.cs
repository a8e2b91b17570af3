// Stand-in for the Unity engine: the legacy Animation component, AnimationState and AnimationClip.
// Nothing is posed: a clip is a blank placeholder with a length (Engine.PlaceholderClipLength, 1 s),
// and asking an Animation for a clip or state it lacks (Play("Run"), this["Run"], GetClip("Run"),
// Play() without a default clip) gives it one, as the missing prefab would have
// held it. Playing states really advance with the engine clock once per frame (after the coroutine
// pass, before LateUpdate, as in Unity) by Time.deltaTime * speed while the component is enabled
// and its GameObject active: a Once/Default state stops and rewinds at its end, Loop wraps,
// PingPong bounces, ClampForever stays at the end and keeps playing. CrossFade fades weights over
// the fade length (faded-out states stop); CrossFadeQueued makes "<name> - Queued Clone"
// states that start (at full weight) in the frame the other states of the layer have finished
// (QueueMode.CompleteOthers) or at once (PlayNow), and go away when they end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField]
        private float m_Length;
        [SerializeField]
        private WrapMode m_WrapMode = WrapMode.Default;
        [SerializeField]
        private bool m_Legacy = true;

        /// <summary>A blank clip of Engine.PlaceholderClipLength seconds.</summary>
        public AnimationClip()
        {
            // A new clip gets the placeholder length in this stub; in Unity a new clip with no
            // curves has length 0.
            m_Length = Engine.PlaceholderClipLength;
        }

        internal static AnimationClip Placeholder(string name)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            return clip;
        }

        /// <summary>Length in seconds (the placeholder length; no curves here).</summary>
        public float length { get { return m_Length; } }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public bool legacy
        {
            get { return m_Legacy; }
            set { m_Legacy = value; }
        }

        public bool empty { get { return true; } }
    }

    public sealed class AnimationState
    {
        internal readonly Animation owner;
        internal readonly AnimationClip m_Clip;
        internal readonly string m_Name;
        internal readonly bool isQueuedClone;
        internal bool waitingInQueue;
        internal QueueMode queueMode;
        internal float fadeTarget = -1f;
        internal float fadeSpeed;
        private float m_Time;
        private float m_Speed = 1f;
        private float m_Weight;
        private bool m_Enabled;
        private WrapMode m_WrapMode;
        private int m_Layer;

        internal AnimationState(Animation owner, AnimationClip clip, string name, bool queuedClone)
        {
            this.owner = owner;
            m_Clip = clip;
            m_Name = name;
            isQueuedClone = queuedClone;
            m_WrapMode = owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip.wrapMode;
        }

        public string name { get { return m_Name; } }
        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip.length; } }

        /// <summary>Whether the state is playing (set true to play it without stopping others).</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (value) waitingInQueue = false;
            }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float weight
        {
            get { return m_Weight; }
            set { m_Weight = value; }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (m_WrapMode != WrapMode.Default) return m_WrapMode;
                return m_Clip.wrapMode != WrapMode.Default ? m_Clip.wrapMode : WrapMode.Once;
            }
        }

        internal void Begin(float weight)
        {
            m_Enabled = true;
            waitingInQueue = false;
            m_Weight = weight;
            fadeTarget = -1f;
            m_Time = m_Speed < 0f ? length : 0f;
        }

        internal void StopAndRewind()
        {
            m_Enabled = false;
            waitingInQueue = false;
            fadeTarget = -1f;
            m_Time = 0f;
        }

        internal void FadeTo(float target, float fadeLength)
        {
            if (fadeLength <= 0f)
            {
                m_Weight = target;
                fadeTarget = -1f;
                if (target <= 0f) StopAndRewind();
                return;
            }
            fadeTarget = target;
            fadeSpeed = 1f / fadeLength;
        }

        /// <summary>Advances the state by dt seconds of clip time; returns false once it has ended
        /// (and stopped).</summary>
        internal bool Advance(float dt)
        {
            if (!m_Enabled) return false;
            if (fadeTarget >= 0f)
            {
                float step = fadeSpeed * Math.Abs(dt);
                m_Weight = m_Weight < fadeTarget ? Math.Min(fadeTarget, m_Weight + step) : Math.Max(fadeTarget, m_Weight - step);
                if (Math.Abs(m_Weight - fadeTarget) < 1e-6f)
                {
                    m_Weight = fadeTarget;
                    fadeTarget = -1f;
                    if (m_Weight <= 0f)
                    {
                        StopAndRewind();
                        return false;
                    }
                }
            }
            m_Time += dt * m_Speed;
            float len = length;
            switch (EffectiveWrapMode)
            {
                case WrapMode.Loop:
                    if (len > 0f) m_Time = Mathf.Repeat(m_Time, len);
                    return true;
                case WrapMode.PingPong:
                    if (len > 0f && (m_Time > len || m_Time < 0f))
                    {
                        float t = Mathf.Repeat(m_Time, 2f * len);
                        if (t > len)
                        {
                            t = 2f * len - t;
                            m_Speed = -Math.Abs(m_Speed);
                        }
                        else
                        {
                            m_Speed = Math.Abs(m_Speed);
                        }
                        m_Time = t;
                    }
                    return true;
                case WrapMode.ClampForever:
                    m_Time = Mathf.Clamp(m_Time, 0f, len);
                    return true;
                default:
                    if ((m_Speed >= 0f && m_Time >= len - 1e-6f) || (m_Speed < 0f && m_Time <= 0f))
                    {
                        StopAndRewind();
                        return false;
                    }
                    return true;
            }
        }
    }

    public class Animation : Behaviour
    {
        private static readonly List<Animation> live = new List<Animation>();

        [SerializeField]
        private AnimationClip m_Animation;
        [SerializeField]
        private AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField]
        private WrapMode m_WrapMode = WrapMode.Default;

        private readonly List<AnimationState> states = new List<AnimationState>();
        private bool statesBuilt;

        public Animation()
        {
            lock (live) live.Add(this);
        }

        /// <summary>The default clip (Play() plays it).</summary>
        public AnimationClip clip
        {
            get { return m_Animation; }
            set
            {
                m_Animation = value;
                if (value != null) AddClipIfMissing(value, value.name);
            }
        }

        /// <summary>Sets the wrap mode of every state (and of those made later).</summary>
        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (AnimationState s in States()) s.wrapMode = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States())
                {
                    if (s.enabled) return true;
                }
                return false;
            }
        }

        /// <summary>The state of the named clip (a placeholder clip is added if it is missing).</summary>
        public AnimationState this[string name]
        {
            // A missing name adds a placeholder clip and state in this stub; in Unity the indexer
            // gives null for a state the component lacks.
            get { return GetState(name, true); }
        }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState s in States())
            {
                if (!s.enabled) continue;
                if (s.name == name || (s.isQueuedClone && s.clip.name == name)) return true;
            }
            return false;
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            // With no default clip, this stub makes a "Default" placeholder and plays it; in
            // Unity, Play() returns false when there is no default clip.
            if (m_Animation == null) clip = AnimationClip.Placeholder("Default");
            return Play(m_Animation.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>Plays the state at once; the other states of its layer (or all, StopAll) stop.
        /// A state that is already playing goes on without rewinding, as in Unity.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            // A name the component lacks gets a placeholder state here, so Play returns true;
            // Unity returns false when the state can't be found.
            AnimationState state = GetState(animation, true);
            if (state == null) return false;
            StopOthers(state, mode);
            if (!state.enabled) state.Begin(1f);
            else
            {
                state.weight = 1f;
                state.fadeTarget = -1f;
            }
            return true;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        /// <summary>Fades the state in and the other states of its layer (or all) out over
        /// fadeLength seconds; faded-out states stop.</summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState state = GetState(animation, true);
            if (state == null) return;
            if (fadeLength <= 0f)
            {
                Play(animation, mode);
                return;
            }
            foreach (AnimationState s in States().ToArray())
            {
                if (s == state || !Affects(state, s, mode)) continue;
                if (s.waitingInQueue) RemoveQueued(s);
                else if (s.enabled) s.FadeTo(0f, fadeLength);
            }
            if (!state.enabled) state.Begin(0f);
            state.FadeTo(1f, fadeLength);
        }

        public AnimationState CrossFadeQueued(string animation)
        {
            return Queue(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            return Queue(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            return Queue(animation, fadeLength, queue, PlayMode.StopSameLayer);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            return Queue(animation, fadeLength, queue, mode);
        }

        /// <summary>Stops every state and rewinds it; queued clones go away.</summary>
        public void Stop()
        {
            foreach (AnimationState s in States().ToArray())
            {
                if (s.isQueuedClone) states.Remove(s);
                else s.StopAndRewind();
            }
        }

        public void Stop(string name)
        {
            foreach (AnimationState s in States().ToArray())
            {
                if (s.name == name) s.StopAndRewind();
                else if (s.isQueuedClone && s.clip.name == name) states.Remove(s);
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("clip");
            AnimationState existing = GetState(newName, false);
            if (existing != null) states.Remove(existing);
            AddClipIfMissing(clip, newName);
        }

        /// <summary>The named clip (a placeholder clip is added if it is missing).</summary>
        public AnimationClip GetClip(string name)
        {
            // A missing clip gives a new placeholder here; in Unity, GetClip gives null for a name
            // it doesn't hold.
            AnimationState s = GetState(name, true);
            return s != null ? s.clip : null;
        }

        // ---------------------------------------------------------------- internals

        private List<AnimationState> States()
        {
            if (!statesBuilt)
            {
                statesBuilt = true;
                if (m_Animations != null)
                {
                    foreach (AnimationClip c in m_Animations)
                    {
                        if (c != null && FindState(c.name) == null) states.Add(new AnimationState(this, c, c.name, false));
                    }
                }
                if (m_Animation != null && FindState(m_Animation.name) == null) states.Add(new AnimationState(this, m_Animation, m_Animation.name, false));
            }
            return states;
        }

        private AnimationState FindState(string name)
        {
            foreach (AnimationState s in states)
            {
                if (!s.isQueuedClone && s.name == name) return s;
            }
            return null;
        }

        private AnimationState GetState(string name, bool create)
        {
            if (name == null) return null;
            States();
            AnimationState s = FindState(name);
            if (s == null && create) s = AddClipIfMissing(AnimationClip.Placeholder(name), name);
            return s;
        }

        private AnimationState AddClipIfMissing(AnimationClip clip, string name)
        {
            States();
            AnimationState s = FindState(name);
            if (s != null) return s;
            s = new AnimationState(this, clip, name, false);
            states.Add(s);
            List<AnimationClip> clips = new List<AnimationClip>(m_Animations ?? new AnimationClip[0]);
            if (!clips.Contains(clip)) clips.Add(clip);
            m_Animations = clips.ToArray();
            return s;
        }

        private static bool Affects(AnimationState played, AnimationState other, PlayMode mode)
        {
            return mode == PlayMode.StopAll || other.layer == played.layer;
        }

        private void StopOthers(AnimationState played, PlayMode mode)
        {
            foreach (AnimationState s in States().ToArray())
            {
                if (s == played || !Affects(played, s, mode)) continue;
                if (s.isQueuedClone) states.Remove(s);
                else s.StopAndRewind();
            }
        }

        private void RemoveQueued(AnimationState s)
        {
            if (s.isQueuedClone) states.Remove(s);
            else s.waitingInQueue = false;
        }

        private AnimationState Queue(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            AnimationState source = GetState(animation, true);
            if (source == null) return null;
            AnimationState clone = new AnimationState(this, source.clip, animation + " - Queued Clone", true);
            clone.layer = source.layer;
            clone.speed = source.speed;
            clone.wrapMode = source.wrapMode;
            clone.queueMode = queue;
            clone.fadeSpeed = fadeLength > 0f ? 1f / fadeLength : 0f;
            states.Add(clone);
            bool othersPlaying = false;
            foreach (AnimationState s in states)
            {
                if (s != clone && s.enabled && Affects(clone, s, mode)) othersPlaying = true;
            }
            if (queue == QueueMode.PlayNow || !othersPlaying) StartQueued(clone, mode);
            else clone.waitingInQueue = true;
            return clone;
        }

        private void StartQueued(AnimationState clone, PlayMode mode)
        {
            StopOthers(clone, mode);
            clone.Begin(1f);
        }

        /// <summary>One frame of playback: advances the playing states by dt, then starts the
        /// first waiting queued state of a layer where nothing else plays.</summary>
        private void Tick(float dt)
        {
            List<AnimationState> list = States();
            foreach (AnimationState s in list.ToArray())
            {
                if (s.waitingInQueue || !s.enabled) continue;
                bool goesOn = s.Advance(dt);
                if (!goesOn && s.isQueuedClone) list.Remove(s);
            }
            foreach (AnimationState s in list.ToArray())
            {
                if (!s.waitingInQueue) continue;
                bool othersPlaying = false;
                foreach (AnimationState o in list)
                {
                    if (o != s && o.enabled && o.layer == s.layer) othersPlaying = true;
                }
                if (othersPlaying) continue;
                s.Begin(1f);
                break;
            }
        }

        /// <summary>Advances every enabled Animation on an active GameObject (player loop).</summary>
        internal static void UpdateAll(float dt)
        {
            Animation[] all;
            lock (live)
            {
                live.RemoveAll(a => a.isDestroyed);
                all = live.ToArray();
            }
            foreach (Animation a in all)
            {
                if (a.isDestroyed || a.owner == null || a.owner.isAsset || !a.enabled || !a.owner.activeInHierarchy) continue;
                if (a.states.Count == 0 && !a.statesBuilt) continue;
                try
                {
                    a.Tick(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void ForgetAll()
        {
            lock (live) live.Clear();
        }
    }
}
