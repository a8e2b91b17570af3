/*
 * Holds the player's settings and the application's version, restores the settings from
 * GameData.json in the persistent data folder, and checks a server info document before the
 * application may go on. Each static setting property writes both its field and a key in one
 * shared BsonDocument, so that document mirrors the current values and SaveGameData can write it
 * out whole. InitializeApplicationData must run first: it loads or defaults the settings, stamps
 * the running version, loads the configuration asset and then runs LoadApplicationDataInfo, which
 * needs both.
 */
using System;
using System.Collections;
using CyroNix.Utility;
using CyroNix.Networking;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

namespace CyroNix
{
    public class ApplicationData : Manager<ApplicationData>
    {
        private float _version = 0;
        private string _language;
        private float _volumeBGM = 0;
        private float _volumeSFX = 0;
        private bool _muteBGM = false;
        private bool _muteSFX = false;
        private ApplicationConfigurationObject applicationConfigurationObject;
        private BsonDocument applicationDataInfo;
        private BsonDocument gameDataBSON;

        /// <summary>
        /// Every setter below follows this pattern: store the value, then copy it into GameDataBSON
        /// under a fixed key. Nothing reaches disk until SaveGameData is called. Here the key is
        /// GameVersion.
        /// </summary>
        public static float Version
        {
            get { return instance._version; }
            set
            {
                instance._version = value;
                GameDataBSON["GameVersion"] = instance._version;
            }
        }

        public static string Language
        {
            get { return instance._language; }
            set
            {
                instance._language = value;
                GameDataBSON["Language"] = instance._language;
            }
        }

        public static float VolumeBGM
        {
            get { return instance._volumeBGM; }
            set
            {
                instance._volumeBGM = value;
                GameDataBSON["VolumeBGM"] = instance._volumeBGM;
            }
        }

        public static float VolumeSFX
        {
            get { return instance._volumeSFX; }
            set
            {
                instance._volumeSFX = value;
                GameDataBSON["VolumeSFX"] = instance._volumeSFX;
            }
        }

        public static bool MuteBGM
        {
            get { return instance._muteBGM; }
            set
            {
                instance._muteBGM = value;
                GameDataBSON["MuteBGM"] = instance._muteBGM;
            }
        }

        public static bool MuteSFX
        {
            get { return instance._muteSFX; }
            set
            {
                instance._muteSFX = value;
                GameDataBSON["MuteSFX"] = instance._muteSFX;
            }
        }

        public static ApplicationConfigurationObject ApplicationConfigurationObject { get { return instance.applicationConfigurationObject; } }
        public static BsonDocument ApplicationDataInfo { get { return instance.applicationDataInfo; } }
        /// <summary>
        /// Created on first access, so the setters work even when no saved file existed and
        /// InitializeApplicationData left the document null.
        /// </summary>
        public static BsonDocument GameDataBSON
        {
            get
            {
                if (instance.gameDataBSON == null)
                {
                    instance.gameDataBSON = new BsonDocument();
                }
                return instance.gameDataBSON;
            }
        }

        /// <summary>
        /// Builds the manager on first access if none exists yet. The static properties above read
        /// the instance field directly and do not create it.
        /// </summary>
        public static ApplicationData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApplicationData();
                }
                return instance;
            }
        }

        public IEnumerator InitializeApplicationData()
        {
            if (File.Exists(Application.persistentDataPath + "/GameData.json"))
            {
                // The whole file is parsed as one BSON document, and the five keys read below must
                // then be present with matching types.
                gameDataBSON = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + "/GameData.json"));
            }

            if (gameDataBSON != null)
            {
                // Values go through the setters, which rewrite the same keys in the document they
                // were just read from. Volumes are stored as doubles and narrowed to float.
                Language = (string) gameDataBSON["Language"];
                VolumeBGM = (float) gameDataBSON["VolumeBGM"].AsDouble;
                VolumeSFX = (float) gameDataBSON["VolumeSFX"].AsDouble;
                MuteBGM = (bool) gameDataBSON["MuteBGM"];
                MuteSFX = (bool) gameDataBSON["MuteSFX"];
            }
            else
            {
                // With no saved file these defaults apply, and the first setter call creates the
                // document through GameDataBSON.
                Language = "en-us";
                VolumeBGM = 0.8f;
                VolumeSFX = 0.8f;
                MuteBGM = false;
                MuteSFX = false;
            }

            // Always replaces any saved GameVersion with the build's version string. It is parsed
            // with the invariant culture, so "1.2" yields 1.2 even where the locale uses a comma
            // as the decimal separator.
            Version = float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture);
            // The configuration asset must be loaded before LoadApplicationDataInfo, which reads
            // its offline flag and server address.
            yield return applicationConfigurationObject = Resources.Load("ApplicationConfiguration") as ApplicationConfigurationObject;
            yield return LoadApplicationDataInfo().StartQualetraCoroutine();
        }
        
        /// <summary>
        /// Sets initialized only in two cases: offline mode, or a reachable server that is not in
        /// maintenance and whose version is not newer. Each failure path sets errorCode instead and
        /// returns early.
        /// </summary>
        public IEnumerator LoadApplicationDataInfo()
        {
            if (ApplicationConfigurationObject.applicationConfiguration.isOffline)
            {
                initialized = true;
                yield break;
            }
                
            WWWHelper applicationDataInfoRequest = new WWWHelper(applicationConfigurationObject.applicationConfiguration.applicationDataServerAddress + "/ApplicationInfo.json");
            yield return applicationDataInfoRequest.StartQualetraCoroutine();
            if (applicationDataInfoRequest.IsError)
            {
                Debug.Log("Error " + applicationDataInfoRequest.ErrorMessage);
                errorCode = applicationDataInfoRequest.ErrorCode;
                applicationDataInfoRequest.Dispose();
                initialized = false;
                yield break;
            }

            applicationDataInfo = applicationDataInfoRequest.BSONResult;
            applicationDataInfoRequest.Dispose();

            // Compared as floats with Version: a latest version of 1.3 against a running 1.2
            // reports out of date, while equal versions pass.
            float latestApplicationVersion = (float)applicationDataInfo["Version"].AsDouble;

            // Status 1 is checked before the version, so maintenance is reported even for an
            // outdated build. On this path initialized is left as it was.
            if (applicationDataInfo["ServerStatus"].AsInt32 == 1)
            {
                Messenger.Broadcast("ServerAnnouncementEvent", applicationDataInfo["ServerStatus"].AsInt32, applicationDataInfo["ServerMessage"].AsString);
                errorCode = ApplicationErrorCode.ServerMaintenance;
                yield break;
            }
            
            if (Version < latestApplicationVersion)
            {
                Messenger.Broadcast("ApplicationOutOfDateEvent");
                errorCode = ApplicationErrorCode.ApplicationOutOfDate;
                yield break;
            }

            initialized = true;
            yield return null;
        }

        /// <summary>
        /// Writes the mirrored document as JSON text to the same path InitializeApplicationData
        /// reads on the next start.
        /// </summary>
        public static void SaveGameData()
        {
            File.WriteAllText(Application.persistentDataPath + "/GameData.json", GameDataBSON.ToString());
        }
    }
}
