/*
 * Keeps, for each event name, one multicast delegate that combines every listener added under it.
 * AddListener first has OnListenerAdding create an empty entry and reject a delegate type that
 * differs from the stored one, and only then combines. RemoveListener subtracts only after
 * OnListenerRemoving confirms a matching, non-empty entry, and OnListenerRemoved drops the name
 * once its last listener is gone. Broadcast looks the name up and does nothing when it is absent.
 * It throws when the stored delegate is not exactly the type that the call's type arguments make.
 */
using System;
using System.Collections.Generic;

namespace CyroNix.Utility
{
    /// <summary>
    /// Named events with zero to three typed arguments. A broadcast reaches only listeners added
    /// with exactly the same delegate type, and runs them at once, in the order they were added.
    /// </summary>
    public static class Messenger
    {
        /// <summary>
        /// The table is public and shared by all callers. Each entry maps a name to its combined
        /// listeners, and after removals no name is left mapped to null.
        /// </summary>
        public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

        /// <summary>
        /// Forgets every listener. Scene loads do not call it; callers do before they leave.
        /// </summary>
        public static void Cleanup()
        {
            // Listeners still subscribed are dropped too, so removing them later does nothing
            // rather than raising an error.
            eventTable.Clear();
        }

        #region AddListener
        public static void AddListener(string eventType, Callback handler)
        {
            OnListenerAdding(eventType, handler);
            // The cast cannot fail, since OnListenerAdding allowed only null or this same type,
            // and null plus handler is the handler alone. Adding the same handler twice makes it
            // run twice per broadcast.
            eventTable[eventType] = (Callback)eventTable[eventType] + handler;
        }

        public static void AddListener<T>(string eventType, Callback<T> handler)
        {
            OnListenerAdding(eventType, handler);
            eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
        }

        public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
        {
            OnListenerAdding(eventType, handler);
            eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
        }

        public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler)
        {
            OnListenerAdding(eventType, handler);
            eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler;
        }
        #endregion

        #region RemoveListener
        public static void RemoveListener(string eventType, Callback handler)
        {
            if (OnListenerRemoving(eventType, handler))
            {
                // Subtracting removes the last added copy of handler, or changes nothing if it was
                // never added. Removing the only listener leaves null, which OnListenerRemoved
                // then clears.
                eventTable[eventType] = (Callback)eventTable[eventType] - handler;
                OnListenerRemoved(eventType);
            }
        }

        public static void RemoveListener<T>(string eventType, Callback<T> handler)
        {
            if (OnListenerRemoving(eventType, handler))
            {
                eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
                OnListenerRemoved(eventType);
            }
        }

        public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler)
        {
            if (OnListenerRemoving(eventType, handler))
            {
                eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
                OnListenerRemoved(eventType);
            }
        }

        public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler)
        {
            if (OnListenerRemoving(eventType, handler))
            {
                eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler;
                OnListenerRemoved(eventType);
            }
        }
        #endregion

        #region Broadcast
        public static void Broadcast(string eventType)
        {
            Delegate d;
            // A name that nobody listens to is not an error; the broadcast is simply dropped.
            if (eventTable.TryGetValue(eventType, out d))
            {
                Callback callback = d as Callback;
                if (callback == null)
                {
                    // Type arguments must match exactly. For example, Broadcast("score", 5) looks
                    // for Callback<int>, so listeners added as Callback<long> make it throw.
                    throw CreateBroadcastSignatureException(eventType, d);
                }
                // Listeners run in the order they were added, and if one throws, the ones after it
                // do not run.
                callback();
            }
        }

        public static void Broadcast<T>(string eventType, T arg1)
        {
            Delegate d;
            if (eventTable.TryGetValue(eventType, out d))
            {
                Callback<T> callback = d as Callback<T>;
                if (callback == null)
                {
                    throw CreateBroadcastSignatureException(eventType, d);
                }
                callback(arg1);
            }
        }

        public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
        {
            Delegate d;
            if (eventTable.TryGetValue(eventType, out d))
            {
                Callback<T, U> callback = d as Callback<T, U>;
                if (callback == null)
                {
                    throw CreateBroadcastSignatureException(eventType, d);
                }
                callback(arg1, arg2);
            }
        }

        public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
        {
            Delegate d;
            if (eventTable.TryGetValue(eventType, out d))
            {
                Callback<T, U, V> callback = d as Callback<T, U, V>;
                if (callback == null)
                {
                    throw CreateBroadcastSignatureException(eventType, d);
                }
                callback(arg1, arg2, arg3);
            }
        }
        #endregion

        private static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
        {
            if (!eventTable.ContainsKey(eventType))
            {
                // The null placeholder lets the next read succeed and lets the first listener of
                // any type in.
                eventTable.Add(eventType, null);
            }

            Delegate d = eventTable[eventType];
            // Exact runtime types are compared, so Callback<int> and Callback<long> under one name
            // clash.
            if (d != null && d.GetType() != listenerBeingAdded.GetType())
            {
                throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
            }
        }

        /// <summary>
        /// Removing from an event that has no listeners (for example after Cleanup) does nothing.
        /// </summary>
        private static bool OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
        {
            Delegate d;
            if (!eventTable.TryGetValue(eventType, out d) || d == null)
            {
                // Returning false makes RemoveListener skip both the subtraction and
                // OnListenerRemoved.
                return false;
            }
            if (d.GetType() != listenerBeingRemoved.GetType())
            {
                throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, d.GetType().Name, listenerBeingRemoved.GetType().Name));
            }
            return true;
        }

        private static void OnListenerRemoved(string eventType)
        {
            if (eventTable[eventType] == null)
            {
                // Without this, a drained name would keep a null entry, and Broadcast would find
                // it and throw instead of doing nothing.
                eventTable.Remove(eventType);
            }
        }

        private static BroadcastException CreateBroadcastSignatureException(string eventType, Delegate d)
        {
            // The "none" case covers an entry left null when a null handler was added to a name
            // with no listeners.
            return new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature ({1}) than the broadcaster.", eventType, d == null ? "none" : d.GetType().Name));
        }

        /// <summary>
        /// Broadcast throws this when the call's delegate type differs from that of the stored
        /// listeners.
        /// </summary>
        public class BroadcastException : Exception
        {
            public BroadcastException(string msg) : base(msg)
            {
            }
        }

        /// <summary>
        /// AddListener and RemoveListener throw this on the same kind of mismatch.
        /// </summary>
        public class ListenerException : Exception
        {
            public ListenerException(string msg) : base(msg)
            {
            }
        }
    }
}
