using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CyroNix.Utility
{
    /// <summary>
    /// Loads and unloads scenes by LoadType. Default replaces every open scene; Additive keeps the
    /// open scenes running under the new one; Async loads additively in the background. The
    /// callback runs once the new scene exists.
    /// </summary>
    public static class SceneController
    {
        public static void LoadScene(string sceneName, LoadType loadType = LoadType.Default, Action callback = null, float delay = 0f)
        {
            CoroutineHelper.StartQualetraCoroutine(DoLoadScene(sceneName, loadType, callback, delay));
        }

        public static void UnloadScene(Scene scene)
        {
            SceneManager.UnloadSceneAsync(scene);
        }

        private static IEnumerator DoLoadScene(string sceneName, LoadType loadType, Action callback, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            if (loadType == LoadType.Default)
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
