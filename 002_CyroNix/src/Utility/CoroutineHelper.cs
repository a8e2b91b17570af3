/*
 * Runs coroutines for static code on one lazily made MonoBehaviour host that survives scene loads;
 * every public method starts its work through Host. The callback and end-of-frame variants wrap
 * the caller's work in a private iterator that yields first, then calls the action unless it is
 * null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CyroNix.Utility
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours, on a hidden host object that
    /// survives scene loads.
    /// </summary>
    public static class CoroutineHelper
    {
        private class CoroutineHost : MonoBehaviour
        {
        }

        private static CoroutineHost host;

        private static CoroutineHost Host
        {
            get
            {
                // Unity's null check also treats a destroyed host as null, so a new one is made.
                if (host == null)
                {
                    GameObject hostObject = new GameObject("CoroutineHelper");
                    // Keeps running coroutines alive through SceneController's Default load, which
                    // replaces every open scene, so its callback still runs.
                    UnityEngine.Object.DontDestroyOnLoad(hostObject);
                    host = hostObject.AddComponent<CoroutineHost>();
                }
                return host;
            }
        }

        /// <summary>
        /// The returned Coroutine can be yielded to wait until the routine has finished.
        /// </summary>
        public static Coroutine StartQualetraCoroutine(this IEnumerator routine)
        {
            return Host.StartCoroutine(routine);
        }

        public static Coroutine StartQualetraCoroutineWithCallback(IEnumerator routine, Action callback)
        {
            return Host.StartCoroutine(DoWithCallback(routine, callback));
        }

        public static Coroutine StartQualetraWaitForEndFrame(Action action)
        {
            return Host.StartCoroutine(DoWaitForEndFrame(action));
        }

        private static IEnumerator DoWithCallback(IEnumerator routine, Action callback)
        {
            // Yielding on the nested coroutine holds the callback until the whole routine has
            // finished.
            yield return Host.StartCoroutine(routine);
            if (callback != null)
                callback();
        }

        private static IEnumerator DoWaitForEndFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            if (action != null)
                action();
        }
    }
}
