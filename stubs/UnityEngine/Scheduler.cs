// Stand-in for the Unity engine: the coroutine and Invoke scheduler of the player loop. A coroutine
// runs to its first yield at once; afterwards it resumes in the frame's coroutine pass (after
// Update) or at the end of the frame, according to what it yielded (an operation such as a web
// request on a later frame, never inside the call that started it). A nested IEnumerator runs as a
// child the parent waits on; stopping a coroutine stops its children; a host that is destroyed or
// deactivated loses its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scheduler
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour host;
            public string methodName;
            public MethodInfo method;
            public double time;
            public float repeatRate;
            public bool cancelled;
        }

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal static void Clear()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
            invokes.Clear();
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour host, IEnumerator routine, string methodName)
        {
            if (host.isDestroyed || host.gameObject == null || !host.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + host.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(host, routine, methodName, null);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static bool HostRunnable(Coroutine c)
        {
            return !c.host.isDestroyed && c.host.gameObject != null && c.host.gameObject.activeInHierarchy;
        }

        private static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.done) return;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                if (SetWait(c, c.routine.Current)) return;
            }
        }

        // Returns true when the coroutine has to wait, false when it goes on at once.
        private static bool SetWait(Coroutine c, object yielded)
        {
            c.waitKind = Coroutine.WaitKind.None;
            c.waitObject = null;
            if (yielded == null)
            {
                WaitFrame(c);
                return true;
            }
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                c.waitKind = Coroutine.WaitKind.Seconds;
                c.resumeFrame = Engine.frameCount + 1;
                c.resumeTime = Engine.timeD + seconds.m_Seconds;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                c.waitKind = Coroutine.WaitKind.EndOfFrame;
                bool beforeEnd = Engine.inFrame && Engine.phase < Engine.FramePhase.EndOfFrame;
                c.resumeFrame = beforeEnd ? Engine.frameCount : Engine.frameCount + 1;
                return true;
            }
            Coroutine other = yielded as Coroutine;
            if (other != null)
            {
                if (other.done) return false;
                WaitOn(c, other);
                return true;
            }
            CustomYieldInstruction custom = yielded as CustomYieldInstruction;
            if (custom != null)
            {
                bool keep;
                try
                {
                    keep = custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return true;
                }
                if (!keep) return false;
                c.waitKind = Coroutine.WaitKind.Custom;
                c.waitObject = custom;
                return true;
            }
            AsyncOperation operation = yielded as AsyncOperation;
            if (operation != null)
            {
                // As in Unity, never before the next frame, even when the operation is done.
                c.waitKind = Coroutine.WaitKind.Async;
                c.waitObject = operation;
                c.resumeFrame = Engine.frameCount + 1;
                return true;
            }
            IEnumerator nested = yielded as IEnumerator;
            if (nested != null)
            {
                Coroutine child = new Coroutine(c.host, nested, null, c);
                c.child = child;
                coroutines.Add(child);
                Advance(child);
                if (child.done)
                {
                    if (c.child == child) c.child = null;
                    return c.done;
                }
                WaitOn(c, child);
                return true;
            }
            // Every other yielded object resumes on the next frame's coroutine pass. Unity resumes
            // a WaitForFixedUpdate after the next physics step instead.
            WaitFrame(c);
            return true;
        }

        private static void WaitFrame(Coroutine c)
        {
            c.waitKind = Coroutine.WaitKind.Frame;
            c.resumeFrame = Engine.frameCount + 1;
        }

        private static void WaitOn(Coroutine c, Coroutine other)
        {
            c.waitKind = Coroutine.WaitKind.Coroutine;
            c.waitObject = other;
            if (other.waiters == null) other.waiters = new List<Coroutine>();
            other.waiters.Add(c);
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            if (c.parent != null && c.parent.child == c) c.parent.child = null;
            List<Coroutine> waiters = c.waiters;
            c.waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
            {
                if (w.done || w.waitKind != Coroutine.WaitKind.Coroutine || w.waitObject != c) continue;
                w.waitKind = Coroutine.WaitKind.None;
                w.waitObject = null;
                if (HostRunnable(w)) Advance(w);
                else Stop(w);
            }
        }

        private static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            coroutines.Remove(c);
            if (c.child != null)
            {
                Coroutine child = c.child;
                c.child = null;
                Stop(child);
            }
        }

        internal static void StopCoroutine(MonoBehaviour host, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.host == host && c.routine == routine) Stop(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour host, Coroutine routine)
        {
            if (!routine.done && routine.host == host) Stop(routine);
        }

        internal static void StopCoroutine(MonoBehaviour host, string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.host == host && c.methodName == methodName) Stop(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour host)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && ReferenceEquals(c.host, host)) Stop(c);
            }
        }

        internal static void RemoveAll(MonoBehaviour host)
        {
            StopAllCoroutines(host);
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.host, host)) e.cancelled = true;
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        /// <summary>Resumes the coroutines whose wait is over (run after Update).</summary>
        internal static void RunCoroutinePass()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!HostRunnable(c))
                {
                    Stop(c);
                    continue;
                }
                bool ready;
                switch (c.waitKind)
                {
                    case Coroutine.WaitKind.Frame:
                        ready = Engine.frameCount >= c.resumeFrame;
                        break;
                    case Coroutine.WaitKind.Seconds:
                        ready = Engine.frameCount >= c.resumeFrame && Engine.timeD + 1e-9 >= c.resumeTime;
                        break;
                    case Coroutine.WaitKind.Custom:
                        try
                        {
                            ready = !((CustomYieldInstruction)c.waitObject).keepWaiting;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            Stop(c);
                            continue;
                        }
                        break;
                    case Coroutine.WaitKind.Async:
                        ready = Engine.frameCount >= c.resumeFrame && ((AsyncOperation)c.waitObject).isDone;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    c.waitKind = Coroutine.WaitKind.None;
                    c.waitObject = null;
                    Advance(c);
                }
            }
        }

        /// <summary>Resumes the coroutines that yielded WaitForEndOfFrame.</summary>
        internal static void RunEndOfFramePass()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.waitKind != Coroutine.WaitKind.EndOfFrame || c.resumeFrame > Engine.frameCount) continue;
                if (!HostRunnable(c))
                {
                    Stop(c);
                    continue;
                }
                c.waitKind = Coroutine.WaitKind.None;
                Advance(c);
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void Invoke(MonoBehaviour host, string methodName, float time, float repeatRate)
        {
            if (repeatRate != -1f && repeatRate <= 0.00001f)
            {
                throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            }
            MethodInfo method = MessageTable.FindMethod(host.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + host.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            InvokeEntry entry = new InvokeEntry();
            entry.host = host;
            entry.methodName = methodName;
            entry.method = method;
            entry.time = Engine.timeD + Math.Max(0f, time);
            entry.repeatRate = repeatRate;
            invokes.Add(entry);
        }

        internal static void CancelInvoke(MonoBehaviour host, string methodName)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.host, host) && (methodName == null || e.methodName == methodName)) e.cancelled = true;
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour host, string methodName)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (!e.cancelled && ReferenceEquals(e.host, host) && (methodName == null || e.methodName == methodName)) return true;
            }
            return false;
        }

        /// <summary>Calls the invokes that are due (run after Update, before coroutines).</summary>
        internal static void RunInvokePass()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.host.isDestroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (Engine.timeD + 1e-9 < e.time) continue;
                if (e.repeatRate > 0f) e.time += e.repeatRate;
                else e.cancelled = true;
                Engine.Send(e.host, e.method);
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}
