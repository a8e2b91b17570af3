/*
 * Downloads, caches and loads Unity AssetBundles for the game, plus one localization bundle for
 * the chosen language, and serves assets out of them. AssetBundleManager runs AssetFactory and
 * then LocalizationAssetFactory, giving both a status callback and an error callback; an error
 * recorded by the first keeps the second from running. Each factory compares a server info
 * document with hashes kept on disk, deletes and re-downloads bundles whose hashes differ, and
 * then loads them from the persistent data folder. The progress values of both factories are
 * blended with fixed weights into one figure from 0 to 1.
 */
using System;
using System.Collections;
using CyroNix.Utility;
using CyroNix.Networking;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

namespace CyroNix
{
    public class AssetBundleManager : Manager<AssetBundleManager>
    {
        private AssetFactory assetFactory = new AssetFactory();
        private LocalizationAssetFactory localizationAssetFactory = new LocalizationAssetFactory();
        private AssetBundleConfiguration assetBundleConfiguration;
        private string status;
        
        private static AssetFactory AssetFactory { get { return instance.assetFactory; } }
        private static LocalizationAssetFactory LocalizationAssetFactory { get { return instance.localizationAssetFactory; } }
        /// <summary>
        /// The weights sum to one. With the general factory halfway (0.5) and localization done
        /// (1), the result is 0.8 × 0.5 + 0.2 × 1 = 0.6.
        /// </summary>
        public static float Progress { get { return .8f * instance.assetFactory.Progress + .2f * instance.localizationAssetFactory.Progress; } }
        public static string Status { get { return instance.status; } }
        
        public static AssetBundleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AssetBundleManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Resets isError first, because the factories' error callback only ever sets it. In
        /// offline mode, or with asset bundles disabled, it reports initialized without loading
        /// anything. If nothing was loaded before, RequestAsset then returns null.
        /// </summary>
        public IEnumerator InitializeAssetBundleManager()
        {
            isError = false;

            if (ApplicationData.ApplicationConfigurationObject.applicationConfiguration.isOffline || !ApplicationData.ApplicationConfigurationObject.assetBundleConfiguration.useAssetBundle)
            {
                initialized = true;
                yield break;
            }

            // isError is checked after each factory, so a failure leaves initialized unchanged and
            // skips the localization step.
            yield return assetFactory.Initialize(UpdateStatusCallback, ErrorCallback).StartQualetraCoroutine();
            if (isError)
            {
                yield break;
            }

            yield return localizationAssetFactory.Initialize(UpdateStatusCallback, ErrorCallback).StartQualetraCoroutine();
            if (isError)
            {
                yield break;
            }

            initialized = true;
        }

        /// <summary>
        /// Unloads every loaded AssetBundle, including objects already loaded from them, and clears
        /// initialized so the manager reports that it is not ready.
        /// </summary>
        public void UnloadAssetBundle()
        {
            AssetBundle.UnloadAllAssetBundles(true);
            initialized = false;
        }

        /// <summary>
        /// Both factories call this with text such as a bundle name and a percentage. The latest
        /// message is what Status returns.
        /// </summary>
        private void UpdateStatusCallback(string downloadStatus)
        {
            status = downloadStatus;
        }
        
        /// <summary>
        /// Shared by both factories. The flag it sets is what InitializeAssetBundleManager checks
        /// between steps.
        /// </summary>
        private void ErrorCallback(ApplicationErrorCode code)
        {
            isError = true;
            errorCode = code;
        }
        
        /// <summary>
        /// Returns null when the named bundle isn't loaded or doesn't contain objectName.
        /// GetAssetBundle lowercases the bundle name before the lookup.
        /// </summary>
        public static T RequestAsset<T>(string assetBundleName, string objectName) where T : UnityEngine.Object
        {
            AssetBundle currentAssetBundle = AssetFactory.GetAssetBundle(assetBundleName);
            if (currentAssetBundle != null && currentAssetBundle.Contains(objectName))
            {
                return currentAssetBundle.LoadAsset<T>(objectName);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Serves from whichever language bundle SetLanguage loaded last. Returns null before any
        /// language bundle is loaded, or when the object isn't in it.
        /// </summary>
        public static T RequestLocalizedAsset<T>(string objectName) where T : UnityEngine.Object
        {
            AssetBundle currentAssetBundle = LocalizationAssetFactory.GetAssetBundle();
            if (currentAssetBundle != null && currentAssetBundle.Contains(objectName))
            {
                return currentAssetBundle.LoadAsset<T>(objectName);
            }
            else
            {
                return null;
            }
        }
    }
    
    /// <summary>
    /// Keeps the general bundles in step with the server's AssetBundleInfo.json. The local info
    /// records a Hash per bundle name, while the server info lists each bundle's Name, Hash and
    /// FileHash.
    /// </summary>
    public class AssetFactory
    {
        private Dictionary<string, AssetBundle> assetBundles;
        private BsonDocument localAssetBundleInfo;
        private BsonDocument latestAssetBundleInfo;

        private bool isErrorInitialize = false;
        private Action<string> statusCallback;
        private Action<ApplicationErrorCode> errorCallback;
        
        private float localAssetBundleInfoProgress;
        private float updateAssetBundleInfoProgress;
        private float updateAssetBundlesProgress;
        private float loadAssetBundleProgress;
        
        private string assetBundleServerPath = string.Empty;
        private string assetBundleLocalPath = string.Empty;

        /// <summary>
        /// The weights sum to one, and most of the weight goes to downloading and loading. With
        /// both info steps done and half the bundles downloaded, this gives 0.1 + 0.1 + 0.4 × 0.5 =
        /// 0.4.
        /// </summary>
        public float Progress { get { return .1f * localAssetBundleInfoProgress + .1f * updateAssetBundleInfoProgress + .4f * updateAssetBundlesProgress + .4f * loadAssetBundleProgress; } }
        
        public AssetFactory()
        {
        }

        /// <summary>
        /// Runs four steps in order and stops after any step that sets isErrorInitialize. All
        /// progress values and the flag are reset first, so a repeat call starts from zero. The
        /// server address comes from the configuration asset, so ApplicationData must have loaded
        /// it already.
        /// </summary>
        internal IEnumerator Initialize(Action<string> statusCallback ,Action<ApplicationErrorCode> errorCallback)
        {
            assetBundleServerPath = ApplicationData.ApplicationConfigurationObject.assetBundleConfiguration.assetBundleServerAddress + "/";
            assetBundleLocalPath = Application.persistentDataPath + "/AssetBundle/";
            this.statusCallback = statusCallback;
            this.errorCallback = errorCallback;
            
            localAssetBundleInfoProgress = 0;
            updateAssetBundleInfoProgress = 0;
            updateAssetBundlesProgress = 0;
            loadAssetBundleProgress = 0;
            isErrorInitialize = false;

            yield return GetAssetBundleInfo().StartQualetraCoroutine();
            if (isErrorInitialize)
            {
                yield break;
            }

            yield return GetLatestAssetBundleInfo().StartQualetraCoroutine();
            if (isErrorInitialize)
            {
                yield break;
            }

            yield return UpdateAssetBundles().StartQualetraCoroutine();
            if (isErrorInitialize)
            {
                yield break;
            }

            yield return LoadAssetBundles().StartQualetraCoroutine();
        }

        private IEnumerator GetAssetBundleInfo()
        { 
            Debug.Log("GetAssetBundleInfo");
            // A missing local info file gives an empty document. Every bundle on disk then counts
            // as unrecorded and is downloaded again.
            if (File.Exists(assetBundleLocalPath + "/AssetBundleInfo.json"))
            {
                localAssetBundleInfo = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(assetBundleLocalPath + "/AssetBundleInfo.json"));
            }
            else
            {
                localAssetBundleInfo = new BsonDocument();
            }
            localAssetBundleInfoProgress = 1;
            yield return null;
        }

        private IEnumerator GetLatestAssetBundleInfo()
        {
            WWWHelper assetBundleInfoRequest = new WWWHelper(assetBundleServerPath + "/AssetBundleInfo.json");
            yield return assetBundleInfoRequest.StartQualetraCoroutine();
            // On failure the error code goes to the manager, latestAssetBundleInfo keeps whatever
            // it held before, and Initialize stops after this step.
            if (assetBundleInfoRequest.IsError)
            {
                Debug.Log("GetLatestAssetBundleInfo Error");
                errorCallback.Invoke(assetBundleInfoRequest.ErrorCode);
                isErrorInitialize = true;
                assetBundleInfoRequest.Dispose();
                yield break;
            }
            latestAssetBundleInfo = assetBundleInfoRequest.BSONResult;
            assetBundleInfoRequest.Dispose();
            updateAssetBundleInfoProgress = 1;
        }

        /// <summary>
        /// For each listed bundle, the local file is kept only when two checks pass: the local info
        /// records the same Hash, and the file's computed hash equals the server's FileHash.
        /// Otherwise the file is deleted and fetched again. The local info file is written only
        /// after every bundle is handled, so a failed download leaves the previous info on disk.
        /// </summary>
        private IEnumerator UpdateAssetBundles()
        {
            for (int i = 0; i < latestAssetBundleInfo["AssetBundles"].AsBsonArray.Count; ++i)
            {
                String currentAssetBundleName = latestAssetBundleInfo["AssetBundles"].AsBsonArray[i]["Name"].AsString;
                // This takes the folder part of the name: "ui/menu" gives "ui". A name with no
                // slash gives LastIndexOf -1, clamped to 0, so the substring is empty and the
                // bundle sits directly in the local folder.
                String currentAssetBundlePath = currentAssetBundleName.Substring(0, Mathf.Max(0, currentAssetBundleName.LastIndexOf('/')));
                bool downloadAssetBundle = false;
                if (!Directory.Exists(assetBundleLocalPath + currentAssetBundlePath))
                {
                    Directory.CreateDirectory(assetBundleLocalPath + currentAssetBundlePath);
                }
                if (File.Exists(assetBundleLocalPath + currentAssetBundleName + ".bundle"))
                {
                    byte[] assetBundleBytes = File.ReadAllBytes(assetBundleLocalPath + currentAssetBundleName + ".bundle");
                    // A file with no entry in the local info can't be checked against a Hash, so
                    // it is replaced.
                    if (localAssetBundleInfo.Contains(currentAssetBundleName))
                    {
                        // Both checks are needed. Hash catches a new build of the bundle on the
                        // server, while FileHash catches bytes on disk that differ from what the
                        // server expects.
                        if (localAssetBundleInfo[currentAssetBundleName]["Hash"].AsString != latestAssetBundleInfo["AssetBundles"].AsBsonArray[i]["Hash"].AsString || HashCalculator.CalculateHash(assetBundleBytes) != latestAssetBundleInfo["AssetBundles"].AsBsonArray[i]["FileHash"].AsString)
                        {
                            File.Delete(assetBundleLocalPath + currentAssetBundleName + ".bundle");
                            downloadAssetBundle = true;
                        }
                        else
                        {
                            downloadAssetBundle = false;
                        }
                    }
                    else
                    {
                        File.Delete(assetBundleLocalPath + currentAssetBundleName + ".bundle");
                        downloadAssetBundle = true;
                    }
                }
                else
                {
                    downloadAssetBundle = true;
                }
                
                if (downloadAssetBundle)
                {
                    Debug.Log(assetBundleServerPath + currentAssetBundleName + ".bundle");
                    WWWHelper assetBundleDownloadRequest = new WWWHelper(assetBundleServerPath + currentAssetBundleName + ".bundle");
                    // The request is started without waiting on it. The loop polls IsDone on each
                    // resume, so the status text can show download progress as a percentage with
                    // one decimal.
                    assetBundleDownloadRequest.StartQualetraCoroutine();
                    while (!assetBundleDownloadRequest.IsDone)
                    {
                        statusCallback.Invoke("Downloading " + currentAssetBundleName + " (" + assetBundleDownloadRequest.DownloadProgress.ToString("P1") + ")");
                        yield return null;
                    }

                    if (assetBundleDownloadRequest.IsError)
                    {
                        Debug.LogError("error .bundle");
                        errorCallback.Invoke(assetBundleDownloadRequest.ErrorCode);
                        isErrorInitialize = true;
                        assetBundleDownloadRequest.Dispose();
                        yield break;
                    }

                    // Only Hash is recorded locally. The file's hash is computed again from the
                    // bytes on the next run.
                    if (!localAssetBundleInfo.Contains(currentAssetBundleName))
                    {
                        localAssetBundleInfo[currentAssetBundleName] = new BsonDocument();
                    }
                    localAssetBundleInfo[currentAssetBundleName]["Hash"] = latestAssetBundleInfo["AssetBundles"].AsBsonArray[i]["Hash"].AsString;
                    File.WriteAllBytes(assetBundleLocalPath + currentAssetBundleName + ".bundle", assetBundleDownloadRequest.ByteResult);
                    assetBundleDownloadRequest.Dispose();
                }

                // This is the fraction of bundles handled: the second of four gives (1 + 1) / 4 =
                // 0.5. An empty list skips the loop, and the line after it sets 1.
                updateAssetBundlesProgress = (i + 1) / (float)latestAssetBundleInfo["AssetBundles"].AsBsonArray.Count;
            }
            
            updateAssetBundlesProgress = 1;
            File.WriteAllText(assetBundleLocalPath + "AssetBundleInfo.json", localAssetBundleInfo.ToString());
        }

        /// <summary>
        /// Loads every listed bundle from disk, so it relies on UpdateAssetBundles having left a
        /// file for each one. A bundle that fails to load is skipped without an error, and
        /// GetAssetBundle then finds nothing under its name.
        /// </summary>
        private IEnumerator LoadAssetBundles()
        {
            Debug.Log("LoadAssetBundles");
            assetBundles = new Dictionary<string, AssetBundle>();
            for (int i = 0; i < latestAssetBundleInfo["AssetBundles"].AsBsonArray.Count; ++i)
            {
                String currentAssetBundleName = latestAssetBundleInfo["AssetBundles"].AsBsonArray[i]["Name"].AsString;
                AssetBundleCreateRequest loadAssetBundleRequest = AssetBundle.LoadFromFileAsync(assetBundleLocalPath + currentAssetBundleName + ".bundle");
                while (!loadAssetBundleRequest.isDone)
                {
                    statusCallback.Invoke("Checking " + currentAssetBundleName + " (" + loadAssetBundleRequest.progress.ToString("P1") + ")");
                    yield return null;
                }

                if (loadAssetBundleRequest.assetBundle != null)
                {
                    // Keys are the names exactly as the server lists them. Add throws if a name
                    // appears twice.
                    assetBundles.Add(currentAssetBundleName, loadAssetBundleRequest.assetBundle);
                }

                loadAssetBundleProgress = (i + 1) / (float)latestAssetBundleInfo["AssetBundles"].AsBsonArray.Count;
            }
            loadAssetBundleProgress = 1;
        }
        
        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            // The request is lowercased but the keys are not, so a bundle is found only when its
            // listed name is already lowercase. Returns null before LoadAssetBundles has run.
            if (assetBundles != null && assetBundles.ContainsKey(assetBundleName.ToLower()))
            {
                return assetBundles[assetBundleName.ToLower()];
            }
            else
            {
                return null;
            }
        }
    }
    
    /// <summary>
    /// Manages one localization bundle at a time. The server's LocalizationAssetBundleInfo.json
    /// lists the available languages, and each language folder on the server holds a phrase info
    /// file, an asset info file with Hash and FileHash, and the bundle itself.
    /// </summary>
    public class LocalizationAssetFactory
    {
        private AssetBundle currentAssetBundle;
        private BsonArray localizationAssetBundleArray;
        private BsonDocument localizationAssetBundleInfo;
        private BsonDocument languagePhraseInfoDocument;
        private List<string> availableLanguages = new List<string>();
        private string currentLanguage;
        private bool isErrorInitialize = false;
        public bool isInitialized;
        private Action<string> statusCallback;
        private Action<ApplicationErrorCode> errorCallback;
        private string localizationAssetBundleServerPath = string.Empty;
        private string localizationAssetBundleLocalPath = string.Empty;
        private float localAssetBundleInfoProgress;
        private float languangePhraseProgress;
        private float updateAssetBundlesProgress;

        /// <summary>
        /// With the language list and phrase info fetched but the bundle not yet loaded, this reads
        /// 0.2 + 0.2 + 0 = 0.4.
        /// </summary>
        public float Progress { get { return .2f * localAssetBundleInfoProgress + .2f * languangePhraseProgress + .6f * updateAssetBundlesProgress; } }
        
        public LocalizationAssetFactory()
        {
        }

        /// <summary>
        /// Fetches the language list first, then switches to the language saved in ApplicationData.
        /// An unknown saved language ends initialization with InvalidLanguage.
        /// </summary>
        public IEnumerator Initialize(Action<string> statusCallback, Action<ApplicationErrorCode> errorCallback)
        {
            localizationAssetBundleServerPath = ApplicationData.ApplicationConfigurationObject.assetBundleConfiguration.localizationAssetBundleServerAddress + "/";
            localizationAssetBundleLocalPath = Application.persistentDataPath + "/LocalizationAssetBundle/";
            this.statusCallback = statusCallback;
            this.errorCallback = errorCallback;
            
            localAssetBundleInfoProgress = 0;
            languangePhraseProgress = 0;
            updateAssetBundlesProgress = 0;
            isErrorInitialize = false;
            
            yield return GetLocalizationAssetBundleInfo().StartQualetraCoroutine();
            if (isErrorInitialize)
            {
                yield break;
            }

            yield return SetLanguage(ApplicationData.Language).StartQualetraCoroutine();
        }

        private IEnumerator GetLocalizationAssetBundleInfo()
        {
            WWWHelper localizationAssetBundleInfoRequest = new WWWHelper(localizationAssetBundleServerPath + "LocalizationAssetBundleInfo.json");
            yield return localizationAssetBundleInfoRequest.StartQualetraCoroutine();
            if (localizationAssetBundleInfoRequest.IsError)
            {
                errorCallback.Invoke(localizationAssetBundleInfoRequest.ErrorCode);
                isErrorInitialize = true;
                localizationAssetBundleInfoRequest.Dispose();
                yield break;
            }

            localizationAssetBundleInfo = localizationAssetBundleInfoRequest.BSONResult;
            localizationAssetBundleArray = localizationAssetBundleInfo["Languages"].AsBsonArray;
            // Entries are appended to a list that is never cleared, so a repeated initialization
            // adds them again. SetLanguage only tests membership.
            for(int i=0; i<localizationAssetBundleArray.Count; ++i)
            {
                availableLanguages.Add((string)localizationAssetBundleArray[i]);
            }
            localizationAssetBundleInfoRequest.Dispose();
            localAssetBundleInfoProgress = 1;
            yield return null;
        }

        /// <summary>
        /// Public so the language can be switched after startup. It writes the choice into
        /// ApplicationData's document before anything is downloaded, and the choice reaches disk
        /// only when SaveGameData is called. Later network failures are reported through
        /// errorCallback.
        /// </summary>
        public IEnumerator SetLanguage(string targetLanguage)
        {
            if (availableLanguages.Contains(targetLanguage))
            {
                currentLanguage = targetLanguage;
                ApplicationData.Language = currentLanguage;
                yield return SetLanguagePhrase().StartQualetraCoroutine();
                if (isErrorInitialize)
                {
                    yield break;
                }

                yield return LoadLocalizationAssetBundle().StartQualetraCoroutine();
            }
            else
            {
                errorCallback.Invoke(ApplicationErrorCode.InvalidLanguage);
                isErrorInitialize = true;
            }
            yield return null;
        }

        private IEnumerator SetLanguagePhrase()
        {
            // For "en-us" the URL is the localization server path plus
            // "en-us/en-usPhraseInfo.json".
            WWWHelper languagePhraseInfoRequest = new WWWHelper(localizationAssetBundleServerPath + currentLanguage + "/" + currentLanguage + "PhraseInfo.json");
            yield return languagePhraseInfoRequest.StartQualetraCoroutine();
            if (languagePhraseInfoRequest.IsError)
            {
                errorCallback.Invoke(languagePhraseInfoRequest.ErrorCode);
                isErrorInitialize = true;
                languagePhraseInfoRequest.Dispose();
                yield break;
            }
            languagePhraseInfoDocument = languagePhraseInfoRequest.BSONResult;
            languagePhraseInfoRequest.Dispose();
            languangePhraseProgress = 1;
            yield return null;
        }

        /// <summary>
        /// Unloads the previous language bundle and the objects loaded from it. It then downloads
        /// the bundle again when the local info is missing, or when the recorded Hash or the
        /// bundle's computed hash no longer matches the server's. Finally it loads the bundle file
        /// from disk.
        /// </summary>
        private IEnumerator LoadLocalizationAssetBundle()
        {
            if (currentAssetBundle != null)
            {
                currentAssetBundle.Unload(true);
            }

            bool downloadLocalizationAssetBundle = false;
            string localLanguageAssetBundlePath = localizationAssetBundleLocalPath + currentLanguage + "/" + currentLanguage + ".bundle";
            // The server file is named AssetInfo, but the local copy is saved as AssetsInfo.
            // SaveLocalizationAssetBundle writes the same local name, so reads and writes match.
            string localLanguageAssetInfoPath = localizationAssetBundleLocalPath + currentLanguage + "/" + currentLanguage + "AssetsInfo.json";
            WWWHelper localizationAssetBundleInfoRequest = new WWWHelper(localizationAssetBundleServerPath + currentLanguage + "/" + currentLanguage + "AssetInfo.json");
            yield return localizationAssetBundleInfoRequest.StartQualetraCoroutine();
            if (localizationAssetBundleInfoRequest.IsError)
            {
                errorCallback.Invoke(localizationAssetBundleInfoRequest.ErrorCode);
                isErrorInitialize = true;
                localizationAssetBundleInfoRequest.Dispose();
                yield break;
            }

            BsonDocument latestLocalizationAssetBundleInfoDoc = localizationAssetBundleInfoRequest.BSONResult;
            localizationAssetBundleInfoRequest.Dispose();
            if (File.Exists(localLanguageAssetInfoPath) && File.Exists(localLanguageAssetBundlePath))
            {
                BsonDocument localLanguageAssetBundleInfo = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(localLanguageAssetInfoPath));
                if (localLanguageAssetBundleInfo["Hash"].AsString != latestLocalizationAssetBundleInfoDoc["Hash"].AsString || HashCalculator.CalculateHash(File.ReadAllBytes(localLanguageAssetBundlePath)) != latestLocalizationAssetBundleInfoDoc["FileHash"].AsString)
                {
                    File.Delete(localLanguageAssetBundlePath);
                    downloadLocalizationAssetBundle = true;
                }
                else
                {
                    downloadLocalizationAssetBundle = false;
                }
            }
            else
            {
                // Without the info file, a bundle that is present can't be checked, so it is
                // deleted and downloaded again.
                if (File.Exists(localLanguageAssetBundlePath))
                {
                    File.Delete(localLanguageAssetBundlePath);
                }
                downloadLocalizationAssetBundle = true;
            }

            if (downloadLocalizationAssetBundle)
            {
                WWWHelper localizationAssetBundleRequest = new WWWHelper(localizationAssetBundleServerPath + currentLanguage + "/" + currentLanguage + ".bundle");
                localizationAssetBundleRequest.StartQualetraCoroutine();
                while (!localizationAssetBundleRequest.IsDone)
                {
                    statusCallback.Invoke("Downloading language AssetBundle (" + localizationAssetBundleRequest.DownloadProgress + "%)");
                    yield return null;
                }

                if (localizationAssetBundleRequest.IsError)
                {
                    errorCallback.Invoke(localizationAssetBundleRequest.ErrorCode);
                    isErrorInitialize = true;
                    localizationAssetBundleRequest.Dispose();
                    yield break;
                }
                
                // The bundle and the server's info JSON are saved together, so the next run
                // compares against the info that matches these bytes.
                SaveLocalizationAssetBundle(localizationAssetBundleRequest.ByteResult, latestLocalizationAssetBundleInfoDoc.ToString());
                localizationAssetBundleRequest.Dispose();
            }
            
            AssetBundleCreateRequest loadLocalizationAssetBundleRequest = AssetBundle.LoadFromFileAsync(localLanguageAssetBundlePath);
            while (!loadLocalizationAssetBundleRequest.isDone)
            {
                statusCallback.Invoke("Loading language AssetBundle (" + loadLocalizationAssetBundleRequest.progress.ToString("P1") + ")");
                yield return null;
            }
            
            // Stored even when loading failed and the result is null. RequestLocalizedAsset then
            // returns null.
            currentAssetBundle = loadLocalizationAssetBundleRequest.assetBundle;
            updateAssetBundlesProgress = 1;
        }

        /// <summary>
        /// Creates the language folder on first use, then writes the bundle and its info under the
        /// names LoadLocalizationAssetBundle reads.
        /// </summary>
        private void SaveLocalizationAssetBundle(byte[] bytes, string infoJson)
        {
            if (!Directory.Exists(localizationAssetBundleLocalPath + currentLanguage))
            {
                Directory.CreateDirectory(localizationAssetBundleLocalPath + currentLanguage);
            }
            
            File.WriteAllBytes(localizationAssetBundleLocalPath + currentLanguage + "/" + currentLanguage + ".bundle", bytes);
            File.WriteAllText(localizationAssetBundleLocalPath + currentLanguage + "/" + currentLanguage + "AssetsInfo.json", infoJson);
        }
        
        public AssetBundle GetAssetBundle()
        {
            return currentAssetBundle;
        }
    }
}
