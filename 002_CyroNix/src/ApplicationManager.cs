/*
 * Runs start-up initialization for the application's subsystems in a fixed order: application
 * data, asset bundles, login, social media, then networking. Each step reads the isError and
 * errorCode fields inherited from Manager, so the first failure records its code and every later
 * step returns without doing anything. OnFinishInitialize is handed to CoroutineHelper together
 * with the chain. It reports the recorded error through managerCallback. If nothing failed, it
 * marks the manager initialized, refreshes scene objects that implement IUpdateableObject, and
 * reports NoError.
 */
using System;
using System.Collections;
using UnityEngine;
using CyroNix.Login;
using CyroNix.Networking;
using CyroNix.SocialMedia;
using CyroNix.Utility;

namespace CyroNix
{
    public class ApplicationManager : Manager<ApplicationManager>
    {
        public ApplicationManager()
        {
        }

        /// <summary>
        /// Creates the singleton with new on first access and stores it in the base class's static
        /// instance field, which the inherited Initialized, IsError and ErrorCode properties read.
        /// </summary>
        public static ApplicationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApplicationManager();
                }

                return instance;
            }
        }

        void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Clears isError so a rerun does not inherit an earlier failure. A null callback keeps any
        /// callback stored by a previous call instead of clearing it. On a rerun, steps whose
        /// subsystem is already initialized are skipped, so only a failed step and those after it
        /// do work again.
        /// </summary>
        public void Initialize(Action<ApplicationErrorCode> callback = null)
        {
            isError = false;

            if (callback != null)
            {
                managerCallback = callback;
            }

            CoroutineHelper.StartQualetraCoroutineWithCallback(DoInitialize(), OnFinishInitialize);
        }

        /// <summary>
        /// The steps run one after another, each finishing before the next starts. This order
        /// matters because, for example, DalvevanLoginHandler reads the loaded application
        /// configuration when it is constructed.
        /// </summary>
        private IEnumerator DoInitialize()
        {
            yield return CoroutineHelper.StartQualetraCoroutine(InitializeApplicationData());
            yield return CoroutineHelper.StartQualetraCoroutine(InitializeAssetBundleManager());
            yield return CoroutineHelper.StartQualetraCoroutine(InitializeLoginManager());
            yield return CoroutineHelper.StartQualetraCoroutine(InitializeSocialMediaManager());
            yield return CoroutineHelper.StartQualetraCoroutine(InitializeNetworkManager());
        }

        /// <summary>
        /// Every step follows the same pattern: return early if an earlier step failed, initialize
        /// only if not yet initialized, then check Initialized again.
        /// </summary>
        private IEnumerator InitializeApplicationData()
        {
            if (isError)
                yield break;

            //Initialize application data
            if (ApplicationData.Initialized == false)
                yield return CoroutineHelper.StartQualetraCoroutine(ApplicationData.Instance.InitializeApplicationData());

            // The second check is how failure is detected: the subsystem signals it only by
            // leaving Initialized false, and its own ErrorCode is copied here for the final
            // report.
            if (ApplicationData.Initialized == false)
            {
                isError = true;
                errorCode = ApplicationData.ErrorCode;
                Debug.Log("Error initialize application data " + errorCode);
                yield return null;
            }
        }

        private IEnumerator InitializeAssetBundleManager()
        {
            if (isError)
                yield break;

            //Initialize asset bundle manager
            if (AssetBundleManager.Instance != null && !AssetBundleManager.Initialized)
                yield return CoroutineHelper.StartQualetraCoroutine(AssetBundleManager.Instance.InitializeAssetBundleManager());

            if (!AssetBundleManager.Initialized)
            {
                isError = true;
                errorCode = AssetBundleManager.ErrorCode;
                Debug.Log("Error initialize asset bundle manager " + errorCode);
                yield return null;
            }
        }

        private IEnumerator InitializeLoginManager()
        {
            if (isError)
                yield break;

            //Initialize login manager
            if (LoginManager.Instance != null && LoginManager.Initialized == false)
                yield return CoroutineHelper.StartQualetraCoroutine(LoginManager.Instance.InitializeLoginManager());

            if (!LoginManager.Initialized)
            {
                isError = true;
                errorCode = LoginManager.ErrorCode;
                Debug.Log("Error initialize login manager " + errorCode);
                yield return null;
            }
        }

        private IEnumerator InitializeSocialMediaManager()
        {
            if (isError)
                yield break;

            //Initialize social media manager
            if (SocialMediaManager.Instance != null && !SocialMediaManager.Initialized)
                yield return CoroutineHelper.StartQualetraCoroutine(SocialMediaManager.Instance.InitializeSocialMediaManager());

            if (!SocialMediaManager.Initialized)
            {
                isError = true;
                errorCode = SocialMediaManager.ErrorCode;
                Debug.Log("Error initialize social media manager " + errorCode);
                yield return null;
            }
        }

        /// <summary>
        /// Like the application data step, this one calls Instance without the null check used by
        /// the asset bundle, login and social media steps.
        /// </summary>
        private IEnumerator InitializeNetworkManager()
        {
            if (isError)
                yield break;

            //Initialize network manager (it connects only when the configuration's useServer is set)
            if (!QualetraNetworkManager.Initialized)
                yield return CoroutineHelper.StartQualetraCoroutine(QualetraNetworkManager.Instance.InitializeNetworkManager());

            if (!QualetraNetworkManager.Initialized)
            {
                isError = true;
                errorCode = QualetraNetworkManager.ErrorCode;
                Debug.Log("Error initialize network manager " + errorCode);
                yield return null;
            }
        }

        /// <summary>
        /// On failure, the callback receives the code from the first step that failed, and
        /// initialized stays false.
        /// </summary>
        private void OnFinishInitialize()
        {
            if (isError)
            {
                Debug.LogError(errorCode);

                if (managerCallback != null)
                    managerCallback(errorCode);
            }
            else
            {
                initialized = true;

                //Update initialized objects
                GameObject[] objs = UnityEngine.Object.FindObjectsOfType<GameObject>();

                // FindObjectsOfType does not return inactive objects, so these are not refreshed.
                // GetComponent returns only the first matching component, so an object with two
                // IUpdateableObject components gets a single UpdateObject call.
                foreach (GameObject obj in objs)
                {
                    if (obj.GetComponent<IUpdateableObject>() != null)
                    {
                        obj.GetComponent<IUpdateableObject>().UpdateObject();
                    }
                }

                if (managerCallback != null)
                    managerCallback(ApplicationErrorCode.NoError);
            }
        }
    }
}
