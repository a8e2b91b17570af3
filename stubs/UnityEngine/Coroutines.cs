// Stand-in for the Unity engine: the yield instructions a coroutine can wait on (WaitForSeconds,
// WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction), Coroutine (the handle returned
// by StartCoroutine, which can itself be waited on) and AsyncOperation (waited on until isDone).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            Frame,
            Seconds,
            EndOfFrame,
            Custom,
            Async,
            Coroutine
        }

        internal readonly MonoBehaviour host;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Coroutine parent;
        internal Coroutine child;
        internal bool done;

        internal WaitKind waitKind;
        internal int resumeFrame;
        internal double resumeTime;
        internal object waitObject;
        internal System.Collections.Generic.List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour host, IEnumerator routine, string methodName, Coroutine parent)
        {
            this.host = host;
            this.routine = routine;
            this.methodName = methodName;
            this.parent = parent;
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no completed event, allowSceneActivation or
    /// priority. It counts as done only once Complete is called or a subclass overrides GetIsDone,
    /// and it reads a progress of 1 from then on.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public AsyncOperation()
        {
            Engine.TrackOperation(this);
        }

        public bool isDone { get { return GetIsDone(); } }
        public float progress { get { return GetProgress(); } }

        internal virtual bool GetIsDone()
        {
            return m_IsDone;
        }

        internal virtual float GetProgress()
        {
            return m_IsDone ? 1f : m_Progress;
        }

        internal void Complete()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}
