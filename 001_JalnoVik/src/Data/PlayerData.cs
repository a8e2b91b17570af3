/*
 * Holds the signed-in player's profile in one static instance, which SetupPlayerData builds from a
 * server BSON document. Every static accessor reads that instance, so SetupPlayerData must run
 * first. Loading hands parts of the document to helper objects (avatar, units, friends, inventory,
 * achievements, gym, mail, boosts, tournament), and most static methods forward to them. Energy is
 * not kept as a ticking counter. A seconds-until-full timer and a start time from
 * Time.unscaledTime are stored, and Energy, EnergyTimer and NextEnergyTimer compute live values
 * from them. AddResources and ExpendResources shift that timer by 300 seconds per point.
 */
using UnityEngine;
using System.Security.Cryptography;
using MongoDB.Bson;
using System.Linq;
using System.Collections.Generic;
using System;
using JalnoVik.UI;
using Vuforia;

namespace JalnoVik.Data
{
    public class PlayerData
    {
        #region PRIVATE VARIABLES
        /// <summary>
        /// Single shared instance, created by the first SetupPlayerData call and reloaded in place
        /// afterwards; every static member dereferences it without a null check.
        /// </summary>
        private static PlayerData instance;

        private string dalvevanID;
        private string username;
        private string userID;
        private int nationality;
        private int money;
        private int diamond;
        private int level;
        /// <summary>
        /// Level cap; AddExperiencePlayer adds nothing once level reaches it.
        /// </summary>
        private int maxLevel = 50;
        private int rank;
        private int rankStar;
        private int conquestMedal;
        private int experience;
        private int energy;

        /// <summary>
        /// Seconds still needed, counted from energyStartingTime, to refill energy to MaxEnergy;
        /// zero means full or nothing pending.
        /// </summary>
        private int energyTimer;
        /// <summary>
        /// Seconds to the next single point as read from the server; the live value comes from
        /// NextEnergyTimer instead.
        /// </summary>
        private int nextEnergyTimer;

        private DateTime lastDailyGacha;

        private Avatar playerAvatar;
        private Unit playerUnit;
        private Inventory inventory;
        private Gym gym;
        private Friend friend;
        private TournamentProgressData currentTournament;
        /// <summary>
        /// Conquest progress keyed by ConquestID. It is filled only by SetConquestProgressData, and
        /// the conquest lookups below throw KeyNotFoundException for IDs it has not added.
        /// </summary>
        Dictionary<int, ConquestProgressData> conquestProgressList = new Dictionary<int, ConquestProgressData>();
        List<string> claimedConquestRewardList = new List<string>();
        Dictionary<string, bool> tournamentLockData = new Dictionary<string, bool>();
        private Achievement achievement;
        private Boost boost;

        /// <summary>
        /// Time.unscaledTime at which energyTimer was last anchored. Elapsed real seconds since
        /// then are subtracted from the timer, so Time.timeScale does not affect regeneration.
        /// </summary>
        public float energyStartingTime;

        private string facebookID = string.Empty;

        private List<MailData> mailList = new List<MailData>();

        #endregion

        #region PUBLIC FUNCTIONS

        public PlayerData()
        {
            
        }

        public static PlayerData Instance
        {
            get { return instance; }
        }

        public static string DalvevanID
        {
            get{ return instance.dalvevanID; }
        }

        public static string FacebookID
        {
            get { return instance.facebookID; }
        }
   
        public static string Username
        {
            get{ return instance.username; }
        }

        public static string UserID
        {
            get{ return instance.userID; }
        }

        public static int Nationality
        {
            get{ return instance.nationality; }
        }

        public static int Money
        {
            get{ return instance.money; }
        }

        public static int Diamond
        {
            get{ return instance.diamond; }
        }

        public static int Level
        {
            get{ return instance.level; }
        }

        public static int MaxLevel
        {
            get { return instance.maxLevel; }
        }

        public static int Rank
        {
            get{ return instance.rank; }
        }
        
        public static int RankStar
        {
            get{ return instance.rankStar; }
        }

        public static int ConquestMedal
        {
            get { return instance.conquestMedal; }
        }

        public static int Experience
        {
            get{ return instance.experience; }
        }

        public static int ExperienceNeeded
        {
            // Experience needed to leave the current level is (level + 1) squared times 8, so
            // level 1 needs 32 and level 3 needs 128. The double from Math.Pow is cast to int
            // before multiplying.
            get { return (int)Math.Pow((instance.level + 1), 2) * 8; }
        }

        /// <summary>
        /// Derives the current energy from the remaining full-refill timer, writing the result back to
        /// the field. Each 300 seconds of timer still left is one missing point; with MaxEnergy 24
        /// and a timer of 700, ceil(700 / 300) = 3 gives energy 21.
        /// </summary>
        public static int Energy
        {
            get 
            {
                // The value is refreshed only while the stored energy is below the cap. Once it
                // reaches MaxEnergy, or goes past it after a level-up refill, the stored value is
                // returned unchanged until energy is spent.
                if (instance.energy < MaxEnergy)
                {
                    float time =  EnergyTimer;
                    int remainingMinute;

                    // A timer at zero means the refill is done, which yields exactly MaxEnergy.
                    if(time <= 0)
                    {
                        remainingMinute = 0;
                    }
                    else
                    {
                        remainingMinute = Mathf.CeilToInt(time / 300);

                    }
                    instance.energy = MaxEnergy - remainingMinute;
                }
                return instance.energy;

            }
        }

        public static int MaxEnergy
        {
            // The cap grows by one per level: 20 at level 1, 24 at level 5.
            get { return 20 + instance.level - 1;  }
        }

        public static int EnergyTimer
        {
            get
            {
                // Whole seconds elapsed since the anchor are subtracted, and the result is clamped
                // at zero. With a timer of 1020 and 400 seconds passed, 620 remain.
                int passed = (int)(Time.unscaledTime - instance.energyStartingTime);

                if (passed >= instance.energyTimer)
                {
                    return 0;
                }

                return instance.energyTimer - passed;

            }
        }

        public static int NextEnergyTimer
        {
            get
            {
                int passed = (int)(Time.unscaledTime - instance.energyStartingTime);

                if (passed >= instance.energyTimer)
                {
                    return 0;
                }

                // Seconds until the next single point are the remaining total modulo 300, so 620
                // remaining gives 20.
                return (instance.energyTimer - passed) % 300;

            }
        }

        public static System.DateTime LastDailyGacha
        {
            get { return instance.lastDailyGacha; }
            set{ instance.lastDailyGacha = value; }
        }

        public static Avatar PlayerAvatar
        {
            get{ return instance.playerAvatar;}
        }

        public static Unit PlayerUnit
        {
            get{ return instance.playerUnit; }
        }

        public static Inventory Inventory
        {
            get{ return instance.inventory;}
        }

        public static Gym Gym
        {
            get { return instance.gym; }
        }

        public static TournamentProgressData CurrentTournament
        {
            get { return instance.currentTournament; }
        }

        public static Achievement Achievement
        {
            get { return instance.achievement; }
        }
        
        public static Boost Boost
        {
            get { return instance.boost; }
        }

        #endregion

        #region PLAYER DATA

        /// <summary>
        /// Expects the reply to wrap the profile in a "PlayerData" subdocument; later calls reload
        /// the existing object instead of replacing it.
        /// </summary>
        public static void SetupPlayerData(BsonDocument data)
        {
            if (instance == null)
            {
                instance = new PlayerData();
            }

            instance.SetPlayerData (data ["PlayerData"].AsBsonDocument);
        }

        private void SetPlayerData(BsonDocument data)
        {
            // Each read uses the BsonDocument indexer and As* casts, so a missing key or an
            // unexpected BSON type throws and stops loading partway.
            this.userID = data["UserID"].AsString;

            this.username = data["Username"].AsString;

            this.dalvevanID = data["DalvevanID"].AsString;

            this.facebookID = data["FacebookID"].AsString;

            this.nationality = data["Nationality"].AsInt32;

            // Level has to be set before the energy block below, because MaxEnergy is computed
            // from it.
            this.level = data["Level"].AsInt32;

            this.rank = data["Rank"].AsInt32;

            this.rankStar = data["RankStar"].AsInt32;

            this.experience = data["Exp"].AsInt32;

            this.conquestMedal = data["ConquestMedal"].AsInt32;


            // Helper objects are rebuilt on every load, so a reference to an earlier one held
            // elsewhere no longer tracks player state.
            this.playerAvatar = new Avatar();
            this.playerAvatar.SetAvatar(data["AvatarDetails"].AsBsonDocument);

     
            this.playerUnit = new Unit();
            this.playerUnit.SetUnitData (data["Unit"].AsBsonArray);


            this.friend = new Friend();
            this.friend.SetFriendData(data["FriendList"].AsBsonArray, data["FriendRequest"].AsBsonArray);

            this.inventory = new Inventory ();
            this.inventory.SetAvatarSetInventory (data["AvatarSetList"].AsBsonArray);
            this.inventory.SetAvatarInventory (data["AvatarList"].AsBsonDocument);
            this.inventory.SetItemInventory (data["ItemList"].AsBsonArray);

            // Calculate Stamina Timer //

            this.energyStartingTime = Time.unscaledTime;
            // The timer is anchored at load time, so elapsed time is counted from here.
            this.energy =  data["Resource"]["Energy"].AsInt32;

            // At or above the cap both timers are zeroed. Below it, the full-refill timer is the
            // wait for the next point plus 300 seconds for each further missing point. For
            // example, MaxEnergy 24, energy 20 and next 120 give 120 + 3 × 300 = 1020.
            if (this.energy >= MaxEnergy)
            {
                this.nextEnergyTimer = 0;
                this.energyTimer = 0;
            }
            else
            {
                // SET NEXT ENERGY TIMER //
                this.nextEnergyTimer = data["Resource"]["TimeToNextEnergyRegen"].AsInt32;
                // SET TOTAL ENERGY RESTORE TIMER //
                this.energyTimer = this.nextEnergyTimer + ( (MaxEnergy - this.energy - 1) * 300);
            }

            // Calculate Free Gacha Timer //
            this.lastDailyGacha = data["LastDailyGacha"].ToUniversalTime();

            this.money = data["Resource"]["Money"].AsInt32;

            this.diamond = data["Resource"]["Diamond"].AsInt32;

            // JoinTournament writes through the static instance, which is this object on the
            // SetupPlayerData path.
            JoinTournament(data["CurrentTournament"].AsBsonDocument);

            this.achievement = new Achievement();
            this.achievement.SetClaimedTrophy(data["TrophyList"].AsBsonArray);
            this.achievement.SetEquippedTrophy(data["EquippedTrophy"].AsBsonArray);

            this.achievement.SetAchievementTracker(data["AchievementData"].AsBsonDocument);

            this.gym = new Gym();
            this.gym.SetGymLevel(data["GymLevel"].AsInt32);
            this.gym.SetGym(data["GymTrainingRoom"].AsBsonArray);

            this.SetMailData(data["Mail"].AsBsonArray);

            this.boost = new Boost();
            this.boost.SetBoostData(data["Boost"].AsBsonArray);

            // The tutorial flag is set only when the key is absent, so a value stored earlier on
            // this device is kept.
            if(!PlayerPrefs.HasKey("ShowTutorial"))
            {
                PlayerPrefs.SetInt("ShowTutorial", 1);
            }
        }

        #endregion

        #region EXPERIENCE

        /// <summary>
        /// The gain is boosted before it is added. An "Exp" multiplier of 1 turns 50 into 100, and
        /// a multiplier of 0 leaves it unchanged. At MaxLevel nothing is added.
        /// </summary>
        public static void AddExperiencePlayer(int gainedExperience)
        {
            if (instance.level < instance.maxLevel)
            {
                gainedExperience += ( gainedExperience * PlayerData.GetBoostMultiplier("Exp"));

                instance.experience += gainedExperience;

                // The loop lets one large gain raise several levels, and each pass pays the
                // requirement of the current level before incrementing. At level 1 with 0
                // experience and 40 gained, 40 ≥ 32, so the player reaches level 2 with 8 left,
                // below the 72 now needed.
                while (instance.experience >= PlayerData.ExperienceNeeded)
                {
                    if (instance.level < instance.maxLevel)
                    {
                        instance.experience -= ExperienceNeeded;
                        instance.level++;

                        // Reaching the cap clears leftover experience, which also ends the loop,
                        // since the requirement is always positive.
                        if (instance.level == MaxLevel)
                        {
                            instance.experience = 0;
                        }

                        // Each level gained adds the new level's full MaxEnergy. This usually
                        // pushes energy over the cap, and AddResources then clears the refill
                        // timer.
                        AddResources(ResourceType.Energy, MaxEnergy);
                    }
                    else
                    {
                        // Clearing experience here ends the loop when the level is already at the
                        // cap.
                        instance.experience = 0;
                    }
                }
            }

        }

        #endregion

        #region RANK

        public static void ChangePlayerRank(int starGained)
        {
            // The requirement is the star count needed to leave the current rank.
            PlayerRankDetail currentRank = TournamentRankData.GetRankDetail(instance.rank);

            // Rank 22 has no promotion or demotion, so stars simply accumulate, negative gains
            // included.
            if (instance.rank == 22)
            {
                instance.rankStar += starGained;
            }
            else
            {
                //If demote on red -> nothing change
                if (instance.rank <= 3 && starGained < 0)
                {
                }
                else
                {
                    // One call moves at most one rank and carries leftover stars. With a
                    // requirement of 5, 4 stars and +2, the player reaches the next rank with 1
                    // star.
                    if (instance.rankStar + starGained >= currentRank.requirement)
                    {
                        instance.rank++;
                        instance.rankStar = instance.rankStar + starGained - currentRank.requirement;
                    }
                    else if (instance.rankStar + starGained < 0)
                    {
                        // When stars fall below zero, they are set to one less than the
                        // requirement read for the rank before the decrement, and then the rank
                        // drops by one.
                        instance.rankStar = TournamentRankData.GetRankDetail(instance.rank).requirement - 1;
                        instance.rank--;
                    }
                    else
                    {
                        instance.rankStar += starGained;
                    }
                }
            }
        }

        #endregion

        #region AVATAR

        /// <summary>
        /// Unrecognised avatarType values are ignored and nothing changes.
        /// </summary>
        public static void ChangeEquippedAvatar(string avatarType, string avatarID)
        {
            if (avatarType == "Head")
            {
                instance.playerAvatar.HeadAvatar = avatarID;
            }
            else if (avatarType == "Body")
            {
                instance.playerAvatar.BodyAvatar = avatarID;
            }
            else if (avatarType == "Pants")
            {
                instance.playerAvatar.PantsAvatar = avatarID;
            }
            else if (avatarType == "Accessory")
            {
                instance.playerAvatar.AccessoryAvatar = avatarID;
            }
        }

        public static List<AvatarEffect> GetAvatarStatus()
        {
            return instance.playerAvatar.GetAvatarStatus();
        }

        public static int GetAvatarStatus(string type)
        {
            return instance.playerAvatar.GetAvatarStatus(type);
        }

        #endregion

        #region ATHLETE
        
        /// <summary>
        /// The athlete methods forward to the Unit object created in SetPlayerData.
        /// </summary>
        public static UnitData GetUnit(string unitID, int sportID)
        {
            return instance.playerUnit.GetUnitData(unitID, sportID);
        }

        public static void EquipUnit(string unitID, int sportID)
        {
            instance.playerUnit.EquipUnit(unitID, sportID);
        }

        public static string GetEquippedUnit(int sportID)
        {
            return instance.playerUnit.GetEquippedUnit(sportID);
        }

        public static Dictionary<string, UnitData> GetAllUnit(int sportID)
        {
            return instance.playerUnit.GetAllUnitData(sportID);
        }

        public static void AddExperienceUnit(string unitID, int sportID, int gainedExperience)
        {
            instance.playerUnit.AddExperienceUnit(unitID, sportID, gainedExperience);
        }
        
        public static void PromoteUnit(string unitID, int sportID)
        {
            instance.playerUnit.PromoteUnit(unitID, sportID);
        }
        
        public static void RetireUnit(string unitID, int sportID)
        {
            instance.playerUnit.RetireUnit(unitID, sportID);
        }
        
        public static void AddUnit(UnitData data)
        {
            instance.playerUnit.AddUnit(data);
        }

        public static bool IsOwnAthleteRank(UnitRank unitRank)
        {
            return instance.playerUnit.IsOwnAthleteRank(unitRank);
        }

        #endregion

        #region FRIEND

        public static List<FriendData> FriendList
        {
            get
            {
                // Returns the live list held by Friend, so changes made by callers alter player
                // state.
                return instance.friend.friendList;
            }
        }

        public static List<FriendData> FriendRequestList
        {
            get
            {
                return instance.friend.friendRequestList;
            }
        }

        public static FriendData GetFriendData (string userID)
        {
            return instance.friend.GetFriendData (userID);
        }

        public static void ChangeFriendBlockStatus(string userID, bool isBlocked)
        {
            instance.friend.SetFriendBlockStatus (userID, isBlocked);
        }

        public static void SetupFriendData(BsonDocument data)
        {
            // Refreshes friends from a reply that nests both arrays under "FriendData". It needs a
            // prior SetupPlayerData, because the Friend object is created there.
            instance.friend.SetFriendData(data["FriendData"]["FriendList"].AsBsonArray, data["FriendData"]["FriendRequest"].AsBsonArray);
        }

        #endregion

        #region INVENTORY

        public static List<string> GetHeadAvatarList()
        {
            return instance.inventory.GetHeadAvatarList();
        }

        public static List<string> GetClothesAvatarList()
        {
            return instance.inventory.GetClothesAvatarList();
        }

        public static List<string> GetPantsAvatarList()
        {
            return instance.inventory.GetPantsAvatarList();
        }

        public static List<string> GetAccessoriesAvatarList()
        {
            return instance.inventory.GetAccessoriesAvatarList();
        }

        public static bool IsAvatarSetOwned(AvatarSetDetail avatarSetDetail)
        {
            return instance.inventory.IsAvatarSetOwned(avatarSetDetail);
        }

        public static bool IsAvatarOwned(AvatarDetail avatarDetail)
        {
            return instance.inventory.IsAvatarOwned(avatarDetail);
        }

        public static bool IsItemOwned(string itemID)
        {
            return instance.inventory.IsItemOwned(itemID);
        }
        
        public static OwnedItem GetItem(string itemID)
        {
            return instance.inventory.GetItem(itemID);
        }

        public static List<OwnedItem> GetItemList()
        {
            return instance.inventory.GetItemList();
        }

        public static void AddAvatarSet(string avatarSetID)
        {
            instance.inventory.AddAvatarSet(avatarSetID);
        }

        public static void AddAvatar(string avatarID)
        {
            // The ID is resolved to its detail through AvatarData before it is stored.
            instance.inventory.AddAvatar(AvatarData.GetAvatarData(avatarID));
        }

        public static void AddItem(ItemDetail itemDetail, int quantity)
        {
            instance.inventory.AddItem(itemDetail, quantity);
        }

        public static void UseConsumableItem(string itemID, int quantity = 1)
        {
            instance.inventory.UseConsumableItem(itemID, quantity);
        }

        #endregion

        #region CONQUEST

        /// <summary>
        /// A repeated ConquestID updates the same entry, so later array items overwrite earlier
        /// ones. Countries already stored but absent from the array keep their data.
        /// </summary>
        public void SetConquestProgressData(BsonArray data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                int countryID = data[i]["ConquestID"].AsInt32;
                if (!conquestProgressList.ContainsKey(countryID))
                {
                    ConquestProgressData conquestProgressData = new ConquestProgressData();
                    conquestProgressList.Add(countryID, conquestProgressData);
                }
                conquestProgressList[countryID].SetConquestProgressData(data[i].AsBsonDocument);
            }
        }

        public void SetClaimedConquestRewardData(BsonArray data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // Appends without checking for duplicates, unlike DoClaimConquestReward, and keeps
                // earlier entries.
                claimedConquestRewardList.Add(data[i].AsString);
            }
        }

        public static int GetCountryCompletedMission(int countryID)
        {
            return instance.conquestProgressList[countryID].GetCompletedMissionNumber();
        }

        public static int TotalCompletedMission
        {
            get
            {
                int total = 0;
                // Sums over every CountryCode value, so each one needs a progress entry or the
                // lookup throws.
                Array allCountry = Enum.GetValues(typeof(CountryCode));
                for (int i = 0; i < allCountry.Length; i++)
                    total += instance.conquestProgressList[(int)allCountry.GetValue(i)].GetCompletedMissionNumber();
                return total;
            }
        }

        public static void AddCompleteMission(int countryID, int missionID, List<bool> conquestProgress)
        {
            instance.conquestProgressList[countryID].conquestResultList[missionID].SetConquestResult(conquestProgress);
            // The medal count is recomputed from all countries rather than incremented, so after
            // this call it equals the total of completed missions.
            instance.conquestMedal = TotalCompletedMission;
        }

        public static ConquestResult GetConquestResultData(int countryID, int missionID)
        {
            return instance.conquestProgressList[countryID].conquestResultList[missionID];
        }

        public static void DoClaimConquestReward(string conquestRewardID)
        {
            // A reward that is already claimed is not added again.
            if (!instance.claimedConquestRewardList.Contains(conquestRewardID))
                instance.claimedConquestRewardList.Add(conquestRewardID);
        }

        public static List<string> GetClaimedConquestRewardData()
        {
            // Returns the live list, not a copy.
            return instance.claimedConquestRewardList;
        }

        public static bool IsConquestRewardClaimed(string conquestRewardID)
        {
            return instance.claimedConquestRewardList.Contains(conquestRewardID);
        }

        #endregion

        #region Gym

        public static bool IsUnitTraining(UnitData unitData)
        {
            return instance.gym.IsUnitTraining(unitData);
        }

        #endregion

        #region Tournament

        public static void JoinTournament(BsonDocument data)
        {
            // Each join replaces the tournament object, so scores from a previous tournament are
            // dropped instead of merged.
            instance.currentTournament = new TournamentProgressData();
            instance.currentTournament.SetTournamentProgress(data);
        }

        public static void FinishTournament()
        {
            instance.currentTournament.FinishTournament();
        }

        public static void SetTournamentScore(BsonDocument data)
        {
            instance.currentTournament.SetTournamentScore(data);
        }

        public static int GetCurrentTournamentSportScore(int sportID)
        {
            // Throws KeyNotFoundException for a sport with no recorded score.
            return instance.currentTournament.sportScore[sportID];
        }
        #endregion


        #region Mail

        public static void AddFakeMail()
        {
            MailData mail = new MailData();
            mail.SetFakeMailData();

            instance.mailList.Add(mail);
        }

        public void SetMailData(BsonArray data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                MailData mail = new MailData();
                // Appends to the existing list without clearing it, so loading onto a filled list
                // adds duplicates.
                mail.SetMailData(data[i].AsBsonDocument);

                mailList.Add(mail);
            }
        }

        /// <summary>
        /// Removal matches each entry by MailID, and items not found are skipped.
        /// </summary>
        public static void RemoveMail(List<MailData> removedMail)
        {
            for (int i = 0; i < removedMail.Count; i++)
            {
                // An ID shared by several stored mails removes all of them in one pass.
                instance.mailList.RemoveAll(mail => mail.MailID == removedMail[i].MailID);
            }
        }

        public static List<MailData> MailList
        {
            get
            {
                return instance.mailList;
            }
        }


        #endregion

        #region Boost

        /// <summary>
        /// The multiplier is an integer added on top of the base amount, so callers end up with
        /// base × (1 + multiplier).
        /// </summary>
        public static int GetBoostMultiplier(string boostType)
        {
            return instance.boost.GetBoostMultiplier(boostType);
        }

        public static void AddBoost(BoostDetail boostData)
        {
            instance.boost.AddBoost(boostData);
        }

        public static void RemoveBoost(List<BoostDetail> boostData)
        {
            instance.boost.RemoveBoost(boostData);
        }

        public static List<BoostDetail> BoostList
        {
            get
            {
                return instance.boost.BoostList;
            }
        }
        #endregion

        #region RESOURCE

        public static void AddResources(ResourceType resourceType, int quantity)
        {
            switch (resourceType)
            {
                case ResourceType.Energy:
                    // Energy may exceed MaxEnergy. Above the cap the refill timer is cleared;
                    // otherwise it shrinks by 300 seconds per point, so a timer of 1020 with 2
                    // points added becomes 420.
                    instance.energy += quantity;

                    if (instance.energy > MaxEnergy)
                    {
                        instance.energyTimer = 0;
                    }
                    else
                    {
                        instance.energyTimer -= quantity * (5 * 60);
                    }

                    break;
                case ResourceType.Money:

                    // Only money is boosted. With multiplier 1, a gain of 100 credits 200, and the
                    // achievement records the boosted 200.
                    quantity += GetBoostMultiplier("Money") * quantity;
                    instance.money += quantity;

                    Achievement.AddConditionValue("CollectMoney", quantity);

                    break;
                case ResourceType.Diamond:
                    // Diamonds are added without any boost.
                    instance.diamond += quantity;
                    break;
            }
        }

        public static void ExpendResources(ResourceType resourceType, int quantity)
        {
            switch (resourceType)
            {
                case ResourceType.Energy:

                    // The achievement counts the requested amount before the balance changes.
                    Achievement.AddConditionValue("SpendEnergy", quantity);

                    bool isFull = false;

                    // Records whether energy was at or over the cap before spending.
                    if (instance.energy >= MaxEnergy)
                    {
                        isFull = true;
                    }

                    instance.energy -= quantity;

                    // If energy is still at or above the cap after spending, the timer is left
                    // untouched.
                    if (instance.energy < MaxEnergy)
                    {
                        if(isFull)
                        {
                            // Leaving a full state restarts the clock from now with an empty
                            // timer, since the old anchor may be long past; each spent point then
                            // adds 300 seconds. Spending 3 from a full 24 gives energy 21 and a
                            // timer of 900, which Energy reads back as 24 − 3 = 21.
                            instance.energyStartingTime = Time.unscaledTime;
                            Instance.energyTimer = 0;
                        }

                        instance.energyTimer += quantity * (5 * 60);
                    }
                    break;
                case ResourceType.Money:
                    // No balance check is made here, so money and diamonds are reduced by whatever
                    // is passed.
                    instance.money -= quantity;
                    break;
                case ResourceType.Diamond:

                    Achievement.AddConditionValue("SpendDiamond", quantity);

                    instance.diamond -= quantity;
                    break;
            }
        }

        #endregion
    }
}
