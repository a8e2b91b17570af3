/*
 * Brings a fixed set of static game-data JSON files up to date on the device and passes each one,
 * parsed into a BsonDocument, to the data class that consumes it. One coroutine chain runs the
 * steps in sequence. Each step sets a status text and asks CheckFileIntegrity whether the copy
 * under Application.persistentDataPath is missing or differs from its expected hash. If so, it
 * fetches the file through DownloadData, then reads the file back from disk and hands it on.
 * Progress is a weighted sum of per-area fractions that the steps raise as they finish. All state
 * lives on one static instance, so Initialize must run before LoadData, Status or Progress.
 */
using System;
using System.Collections;
using System.IO;
using CyroNix;
using CyroNix.Networking;
using CyroNix.Utility;
using JalnoVik.Character;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using UnityEngine;

namespace JalnoVik.Data
{
    /// <summary>
    /// State sits on a private singleton that callers reach only through static members. Status,
    /// Progress and LoadData all dereference instance, so each throws NullReferenceException until
    /// Initialize has created it.
    /// </summary>
    public class StaticDataLoader
    {
        // Singleton
        private static StaticDataLoader instance;

        // Error
        private ApplicationErrorCode errorCode;

        // HTTP Request
        private bool finishLoadData;

        // property
        private string status;
        private float progress;

        // Data
        private float conquestDataProgress;
        /// <summary>
        /// These fields hold 0-to-1 completion fractions that Progress weights and sums.
        /// Single-step areas such as mission data jump straight to 1. Conquest, trophy and avatar
        /// data rise in stages across several steps, because each of those fields is written by
        /// more than one loader.
        /// </summary>
        private float missionDataProgress;
        private float bestParticipantDataProgress;
        private float trophyDataProgress;
        private float trainingDataProgress;
        private float tournamentRankDataProgress;
        private float avatarDataProgress;
        private float costDataProgress;
        private float resourceStoreDataProgress;
        private float lootboxStoreDataProgress;
        private float itemDataProgress;
        private float gymDataProgress;
        private float tournamentDataProgress;
        private float additionalDataProgress;

        /// <summary>
        /// Each step sets this to its own text when it starts, and the text stays at the last
        /// step's value after the load ends. Before the first load it is the field's default, null.
        /// </summary>
        public static string Status
        {
            get { return instance.status; }
        }
        
        public static float Progress
        {
            get { 
                
                // Each area's fraction is scaled by its share. For example, with mission data done
                // (1 × 0.1) and conquest at 0.75 after its first step (0.75 × 0.2 = 0.15), the
                // result is 0.25. The value is computed on every read, so it always reflects the
                // fields as they stand.
                return instance.conquestDataProgress * 0.2f
                    + instance.missionDataProgress * 0.1f
                    + instance.bestParticipantDataProgress * 0.05f
                    + instance.trainingDataProgress * 0.05f
                    + instance.tournamentRankDataProgress * 0.05f
                    + instance.trophyDataProgress * 0.05f
                    + instance.avatarDataProgress * 0.1f
                    + instance.costDataProgress * 0.05f
                    + instance.resourceStoreDataProgress * 0.025f
                    + instance.lootboxStoreDataProgress * 0.025f
                    + instance.itemDataProgress * 0.1f
                    + instance.gymDataProgress * 0.15f
                    + instance.additionalDataProgress * 0.05f;
            }
        }

        /// <summary>
        /// Creates the singleton only on the first call. Later calls do nothing, so the existing
        /// instance and its fields are kept.
        /// </summary>
        public static void Initialize()
        {
            if (instance == null)
                instance = new StaticDataLoader();
        }

        public static void LoadData(Action<ApplicationErrorCode> callback)
        {
            // Returns at once. The result arrives later through callback, after every step in
            // DoLoadData has run. Two overlapping loads would write the same status, progress and
            // errorCode fields of the single instance.
            CoroutineHelper.StartQualetraCoroutine(instance.DoLoadData(callback));
        }

        /// <summary>
        /// Files load strictly in this order, each one finishing before the next starts. Reordering
        /// the steps changes the order the data classes are set up in, and makes the progress
        /// fields that several steps share move non-monotonically. The callback receives the error
        /// code of a download that failed during this load, or NoError.
        /// </summary>
        private IEnumerator DoLoadData(Action<ApplicationErrorCode> callback)
        {
            // Cleared first so a failure from an earlier load is not reported again. Each failed
            // download overwrites this field, so after several failures the callback sees the last
            // one.
            errorCode = ApplicationErrorCode.NoError;

            // Mission Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadMissionData());

            // Conquest Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadConquestData());

            // Conquest Reward Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadConquestRewardData());

            // Source Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadResourceSourceData());
            
            // Trophy Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadTrophyData());

            // Trophy Condition
            yield return CoroutineHelper.StartQualetraCoroutine(LoadTrophyConditionData());
            
            // Training Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadTrainingData());

            // Tournament Rank Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadTournamentRankData());

            // Avatar Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarData());
            
            // Avatar Component Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarAccessoriesComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarClothesComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarEyesComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarHairComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarPantsComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarShoesComponentData());
            yield return CoroutineHelper.StartQualetraCoroutine(LoadAvatarSkinComponentData());

            // Cost Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadTransactionCostData());

            // Resource Store
            yield return CoroutineHelper.StartQualetraCoroutine(LoadResourceStoreData());

            // Lootbox Store
            yield return CoroutineHelper.StartQualetraCoroutine(LoadLootboxStoreData());

            // Item Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadItemData());

            // Gym Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadGymData());

            // Additional Data
            yield return CoroutineHelper.StartQualetraCoroutine(LoadDailyLoginData());

            // Finish
            callback(errorCode);
        }

        /// <summary>
        /// Every Load step below follows this pattern: set status, check the local file, download
        /// it if needed, then read and parse it from disk. The read happens in every case. If a
        /// download failed but an older local copy exists, that older copy is what gets parsed. If
        /// no copy existed, DownloadData does not finish until one has been saved.
        /// </summary>
        private IEnumerator LoadMissionData()
        {
            status = "Loading Mission Data";

            bool downloadMissionData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "MissionData";

            // Check Integrity
            downloadMissionData = CheckFileIntegrity(dataPath, dataType);
            // CheckFileIntegrity returns true for a missing file or a hash mismatch, so a present
            // copy whose hash matches is used without any network request.
            if (downloadMissionData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Mission Data
            var missionDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // BsonSerializer.Deserialize parses the file text as JSON, and text that is not valid
            // JSON throws before this line. The whole document is passed on, unlike the avatar
            // component steps, which pass only one array from it.
            MissionData.SetupMissionData(missionDataJson);
            // Mission data is a single step, so its fraction goes straight to 1, adding 0.1 to
            // Progress.
            missionDataProgress = 1f;
            // Lets one frame pass before DoLoadData moves on, so anything polling Status and
            // Progress can see this step's values before the next step overwrites status.
            yield return null;
        }

        private IEnumerator LoadConquestData()
        {
            status = "Loading Conquest Data";

            bool downloadConquestData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "ConquestData";

            // Check Integrity
            downloadConquestData = CheckFileIntegrity(dataPath, dataType);
            if (downloadConquestData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Conquest Data
            var conquestDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Conquest data runs before LoadConquestRewardData in DoLoadData's order.
            ConquestData.SetupConquestData(conquestDataJson);
            // The conquest area spans this step and the reward step. This half sets 0.75,
            // contributing 0.75 × 0.2 = 0.15 to Progress.
            conquestDataProgress = 0.75f;
            yield return null;
        }

        private IEnumerator LoadConquestRewardData()
        {
            status = "Loading Conquest Reward Data";

            bool downloadConquestRewardData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "ConquestRewardData";

            // Check Integrity
            downloadConquestRewardData = CheckFileIntegrity(dataPath, dataType);
            if (downloadConquestRewardData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Conquest Reward Data
            var conquestDataRewardJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // The reward data is set after ConquestData.SetupConquestData has already run for this
            // load.
            ConquestRewardData.SetupConquestRewardData(conquestDataRewardJson);
            // Completes the conquest share: 1 × 0.2 = 0.2, the largest single weight in Progress.
            conquestDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadResourceSourceData()
        {
            status = "Loading Source Data";

            bool downloadSourceData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "ResourceSourceData";

            // Check Integrity
            downloadSourceData = CheckFileIntegrity(dataPath, dataType);
            if (downloadSourceData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Source Data
            var sourceDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Source data counts toward no progress field, so Progress holds still during this
            // step.
            ResourceSourceData.SetupSourceData(sourceDataJson);
            yield return null;
        }

        private IEnumerator LoadTrophyData()
        {
            status = "Loading Trophy Data";

            bool downloadTrophyData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "TrophyData";

            // Check Integrity
            downloadTrophyData = CheckFileIntegrity(dataPath, dataType);
            if (downloadTrophyData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Trophy Data
            var trophyDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            TrophyData.SetTrophyData(trophyDataJson);
            // Trophy data is split across this step and LoadTrophyConditionData, both feeding
            // TrophyData. This half counts as 0.5, which is 0.5 × 0.05 = 0.025 of Progress.
            trophyDataProgress = 0.5f;
            yield return null;
        }

        private IEnumerator LoadTrophyConditionData()
        {
            status = "Loading Trophy Condition Data";

            bool downloadTrophyConditionData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "TrophyConditionData";

            // Check Integrity
            downloadTrophyConditionData = CheckFileIntegrity(dataPath, dataType);
            if (downloadTrophyConditionData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Trophy Data
            var trophyConditionDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Sent to the same TrophyData class after SetTrophyData, following DoLoadData's order.
            TrophyData.SetTrophyConditionData(trophyConditionDataJson);
            // Completes the trophy share, 1 × 0.05 = 0.05.
            trophyDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadTrainingData()
        {
            status = "Loading Training Data";

            bool downloadTrainingData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "TrainingData";

            // Check Integrity
            downloadTrainingData = CheckFileIntegrity(dataPath, dataType);
            if (downloadTrainingData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Training Data
            var trainingDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            TrainingData.SetTrainingData(trainingDataJson);
            // A single step, so training data adds its full 0.05 at once.
            trainingDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadTournamentRankData()
        {
            status = "Loading Tournament Rank Data";

            bool downloadTournamentRankData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "TournamentRankData";

            // Check Integrity
            downloadTournamentRankData = CheckFileIntegrity(dataPath, dataType);
            if (downloadTournamentRankData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Tournament Rank Data
            var tournamentRankDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            TournamentRankData.SetTournamentRankData(tournamentRankDataJson);
            // A single step adding 0.05 to Progress.
            tournamentRankDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadAvatarData()
        {
            status = "Loading Avatar Data";

            bool downloadAvatarData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "AvatarData";

            // Check Integrity
            downloadAvatarData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Avatar Data
            var avatarDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Avatar data opens an eight-step group that all write avatarDataProgress.
            AvatarData.SetAvatarData(avatarDataJson);
            // The group starts at 0.3. Each of the seven component steps then adds 0.1, reaching 1
            // after the skin step.
            avatarDataProgress = 0.3f;
            yield return null;
        }

        private IEnumerator LoadAvatarAccessoriesComponentData()
        {
            status = "Cleaning sport accessories";
            
            bool downloadAvatarAccessoriesData = true;
            // Component files sit in the AvatarComponent subfolder both locally and on the server.
            // DownloadData creates the local folder before its first save there.
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarAccessoriesData";

            // Check Integrity
            downloadAvatarAccessoriesData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarAccessoriesData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarAccessoriesDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Only the array stored under the key named like the file is passed on. BsonDocument's
            // indexer throws KeyNotFoundException if that key is absent, and AsBsonArray throws
            // InvalidCastException if the value is not an array. The same holds for the other
            // component steps.
            AvatarAccessories.LoadData(avatarAccessoriesDataJson["AvatarAccessoriesData"].AsBsonArray);
            // 0.4 of the avatar share is 0.4 × 0.1 = 0.04 of Progress.
            avatarDataProgress = 0.4f;
            yield return null;
        }

        private IEnumerator LoadAvatarClothesComponentData()
        {
            status = "Washing dirty clothes";
            
            bool downloadAvatarClothesData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarClothesData";

            // Check Integrity
            downloadAvatarClothesData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarClothesData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarClothesDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            AvatarClothes.LoadData(avatarClothesDataJson["AvatarClothesData"].AsBsonArray);
            // Each component step raises the avatar fraction by 0.1, which is 0.01 of Progress.
            avatarDataProgress = 0.5f;
            yield return null;
        }
        
        private IEnumerator LoadAvatarEyesComponentData()
        {
            status = "Checking athletes eyes";
            
            bool downloadAvatarEyesData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarEyesData";

            // Check Integrity
            downloadAvatarEyesData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarEyesData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarEyesDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // Eyes data is loaded after accessories and clothes and before hair, following
            // DoLoadData's order.
            AvatarEyes.LoadData(avatarEyesDataJson["AvatarEyesData"].AsBsonArray);
            avatarDataProgress = 0.6f;
            yield return null;
        }

        private IEnumerator LoadAvatarHairComponentData()
        {
            status = "Styling athlete hair";
            
            bool downloadAvatarHairData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarHairData";

            // Check Integrity
            downloadAvatarHairData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarHairData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarHairDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            AvatarHair.LoadData(avatarHairDataJson["AvatarHairData"].AsBsonArray);
            // Seventh of the eight avatar steps, at 0.7.
            avatarDataProgress = 0.7f;
            yield return null;
        }

        private IEnumerator LoadAvatarPantsComponentData()
        {
            status = "Fixing hole in a pants";
            
            bool downloadAvatarPantsData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarPantsData";

            // Check Integrity
            downloadAvatarPantsData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarPantsData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarPantsDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            AvatarPants.LoadData(avatarPantsDataJson["AvatarPantsData"].AsBsonArray);
            // Second to last component step, leaving 0.2 of the avatar share to go.
            avatarDataProgress = 0.8f;
            yield return null;
        }

        private IEnumerator LoadAvatarShoesComponentData()
        {
            status = "Polishing athlete shoes";
            
            bool downloadAvatarShoesData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarShoesData";

            // Check Integrity
            downloadAvatarShoesData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarShoesData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarShoesDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            AvatarShoes.LoadData(avatarShoesDataJson["AvatarShoesData"].AsBsonArray);
            // After this step avatar data contributes 0.9 × 0.1 = 0.09 to Progress.
            avatarDataProgress = 0.9f;
            yield return null;
        }

        private IEnumerator LoadAvatarSkinComponentData()
        {
            status = "Polishing athlete shoes";
            
            bool downloadAvatarSkinData = true;
            string dataPath = "/StaticDataJSON/AvatarComponent/";
            string dataType = "AvatarSkinData";

            // Check Integrity
            downloadAvatarSkinData = CheckFileIntegrity(dataPath, dataType);
            if (downloadAvatarSkinData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set data
            var avatarSkinDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            AvatarSkin.LoadData(avatarSkinDataJson["AvatarSkinData"].AsBsonArray);
            // The skin step ends the avatar group at 1, so the avatar share reaches its full 0.1.
            avatarDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadTransactionCostData()
        {
            status = "Cleaning chairs";
            
            bool downloadTransactionCostData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "TransactionCostData";

            // Check Integrity
            downloadTransactionCostData = CheckFileIntegrity(dataPath, dataType);
            if (downloadTransactionCostData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Transaction Cost Data
            var TransactionCostDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // The cost document is handed over whole, as with the other top-level data files.
            TransactionCostData.SetTransactionCostData(TransactionCostDataJson);
            // Transaction cost data adds its full 0.05 in this one step.
            costDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadResourceStoreData()
        {
            status = "Cleaning chairs";

            bool downloadResourceStoreData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "ResourceStoreData";

            // Check Integrity
            downloadResourceStoreData = CheckFileIntegrity(dataPath, dataType);
            if (downloadResourceStoreData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Resource Store Data
            var resourceStoreDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            ResourceStoreData.SetResourceStoreData(resourceStoreDataJson);
            // Resource store and lootbox store have the smallest weights, 0.025 each.
            resourceStoreDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadLootboxStoreData()
        {
            status = "Cleaning chairs";

            bool downloadLootboxStoreData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "LootboxStoreData";

            // Check Integrity
            downloadLootboxStoreData = CheckFileIntegrity(dataPath, dataType);
            if (downloadLootboxStoreData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Lootbox Store Data
            var lootboxStoreDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            LootboxStoreData.SetLootboxStoreData(lootboxStoreDataJson);
            // Together with the resource store step this brings the two store shares to 0.05 in
            // all.
            lootboxStoreDataProgress = 1f;
            yield return null;
        }
        
        private IEnumerator LoadItemData()
        {
            status = "Cleaning chairs";

            bool downloadItemData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "ItemData";

            // Check Integrity
            downloadItemData = CheckFileIntegrity(dataPath, dataType);
            if (downloadItemData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Item Data
            var itemDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            ItemData.SetItemData(itemDataJson);
            // Item data adds its full 0.1 in one step.
            itemDataProgress = 1f;
            yield return null;
        }

        private IEnumerator LoadGymData()
        {
            status = "Registering at the nearest gym";

            bool downloadItemData = true;
            string dataPath = "/StaticDataJSON/";
            string dataType = "GymData";

            // Check Integrity
            downloadItemData = CheckFileIntegrity(dataPath, dataType);
            if (downloadItemData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Gym Data
            var gymDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            GymData.SetGymData(gymDataJson);
            // Gym data carries a weight of 0.15, second only to conquest, and it arrives in this
            // one step.
            gymDataProgress = 1f;
            yield return null;
        }
        
        private IEnumerator LoadTournamentData()
        {
            status = "Cleaning stadium";

            HttpNetwork.Get(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/tournament/data"), RequestTournamentDataCallback);
            while (!finishLoadData)
                yield return null;

            finishLoadData = false;
            tournamentDataProgress = 1f;
            yield return null;
        }

        private void RequestTournamentDataCallback(BsonDocument data)
        {
            TournamentData.SetTournamentData(data);
            finishLoadData = true;
        }

        private IEnumerator LoadDailyLoginData()
        {
            status = "Cleaning stadium";

            // Current Data
            string dataPath = "/StaticDataJSON/DailyLogin/";
            // The file name is the UTC year followed by the month as two digits. For example, year
            // Y and month 7 give Y07. Each month therefore has its own local file in the
            // DailyLogin subfolder and its own entry for CheckFileIntegrity's hash lookup.
            string dataType = DateTime.UtcNow.Year.ToString() + DateTime.UtcNow.Month.ToString("00");
            bool downloadDailyLoginData = CheckFileIntegrity(dataPath, dataType);
            if (downloadDailyLoginData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );

            // Set Data 
            var dailyLoginDataJson = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllText(Application.persistentDataPath + dataPath + dataType + ".json"));
            // DailyLoginData receives the parsed month together with the current UTC time.
            DailyLoginData.SetDailyLoginData(dailyLoginDataJson, DateTime.UtcNow);
            
            // Pre-fetch Next Month
            if (DateTime.UtcNow.Month != 12)
            {
                // For months 1 to 11 the next file keeps the year and adds one to the month. For
                // example, month 11 gives Y12.
                dataType = DateTime.UtcNow.Year.ToString() + (DateTime.UtcNow.Month + 1).ToString("00");
            }
            else
            {
                // December rolls over to January of the next year, so Y12 is followed by (Y+1)01.
                // Without this branch, month + 1 would produce 13.
                dataType = (DateTime.UtcNow.Year + 1).ToString() + "01";
            }
            // Next month's file is only checked and downloaded, not parsed. A later run in that
            // month then finds it present and skips the download if its hash matches.
            downloadDailyLoginData = CheckFileIntegrity(dataPath, dataType);
            if (downloadDailyLoginData)
                yield return CoroutineHelper.StartQualetraCoroutine(
                    DownloadData(dataPath, dataType)
                );
            
            yield return null;
        }

        /// <summary>
        /// Answers whether a file needs downloading. It returns true when the file is missing or
        /// when its bytes hash to anything other than the value listed for dataType under
        /// ApplicationData.ApplicationDataInfo["Data"]. It returns false only when a present file
        /// matches. The lookup key is dataType alone, not the folder, so files in different folders
        /// need distinct names.
        /// </summary>
        private bool CheckFileIntegrity(string dataPath, string dataType)
        {
            if (File.Exists(Application.persistentDataPath + dataPath + dataType + ".json"))
            {
                // The whole file is read into memory to compute its hash.
                byte[] aData = File.ReadAllBytes(Application.persistentDataPath + dataPath + dataType + ".json");
                if (HashCalculator.CalculateHash(aData) != ApplicationData.ApplicationDataInfo["Data"][dataType])
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Fetches the file from the configured data server at the same dataPath and name used
        /// locally, so the server must mirror the local folder layout. A successful fetch
        /// overwrites any existing local copy.
        /// </summary>
        private IEnumerator DownloadData(string dataPath, string dataType)
        {
            Debug.Log("Download " + dataType);
            // Load Data From Server
            WWWHelper downloadDataRequest =
                new WWWHelper(ApplicationData.ApplicationConfigurationObject.applicationConfiguration.applicationDataServerAddress + dataPath + dataType + ".json");
            // Waits for the request to finish before checking its result.
            yield return CoroutineHelper.StartQualetraCoroutine(downloadDataRequest);
            if (downloadDataRequest.IsError)
            {
                // Records the error for the final callback. An existing local copy stays in place,
                // so the load goes on with it; with none, the download is tried again a second later.
                errorCode = downloadDataRequest.ErrorCode;
                // The request is disposed before any wait or retry, so each attempt uses a fresh
                // WWWHelper.
                downloadDataRequest.Dispose();
                if (!File.Exists(Application.persistentDataPath + dataPath + dataType + ".json"))
                {
                    yield return new WaitForSeconds(1f);
                    // The retry is a nested call that itself retries on failure, so the calling
                    // step waits here until a copy has been saved. A later success does not clear
                    // errorCode, so the final callback still reports this failure.
                    yield return CoroutineHelper.StartQualetraCoroutine(DownloadData(dataPath, dataType));
                }
                // With a local copy present the step ends here, and the caller parses that older
                // copy.
                yield break;
            }
            else
            {
                // Create Directory
                if (!Directory.Exists(Application.persistentDataPath + dataPath))
                {
                    // Subfolders such as AvatarComponent and DailyLogin do not exist on a first
                    // run. File.WriteAllBytes would throw DirectoryNotFoundException without them.
                    Directory.CreateDirectory(Application.persistentDataPath + dataPath);
                }

                // Save Data to Device
                File.WriteAllBytes(
                    Application.persistentDataPath + dataPath + dataType + ".json", 
                    downloadDataRequest.ByteResult);
                // Disposed only after the bytes have been written, since ByteResult is read from
                // this request.
                downloadDataRequest.Dispose();
            }
            yield return null;
        }
    }
}
