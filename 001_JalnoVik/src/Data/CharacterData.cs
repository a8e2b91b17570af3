/*
 * Runtime models for parts of a player profile that are loaded from BSON documents. These are
 * timed boosts, three-flag conquest results keyed by mission ID, a friend list grouped by status
 * and sorted by name, and gym training rooms. Each class fills itself through a Set method that
 * reads fixed key names, and small mutators change the state afterwards. Boost timing uses
 * DateTime.Now, while gym rooms count down with Unity's Time.time, starting from when a room is
 * set. Gym code relies on GymData for room counts and costs and on PlayerData for units and the
 * current gym level.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Data
{
    /// <summary>
    /// Expired boosts are not pruned: expiry is worked out on each read through
    /// BoostDetail.IsActive.
    /// </summary>
    public class Boost
    {
        List<BoostDetail> boostList = new List<BoostDetail>();
        public Boost() { }

        /// <summary>
        /// Appends one entry per array element without clearing or merging, so loading twice keeps
        /// both copies. Each entry's countdown starts at this call.
        /// </summary>
        public void SetBoostData(BsonArray data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                BoostDetail newBoostData = new BoostDetail();
                newBoostData.SetBoostDetail(data[i].AsBsonDocument);
                boostList.Add(newBoostData);
            }
        }

        /// <summary>
        /// Returns the value of the first entry whose type matches exactly (case-sensitive), or 0
        /// if that entry has expired or nothing matches. A later entry with the same type is not
        /// consulted.
        /// </summary>
        public int GetBoostMultiplier(string boostType)
        {
            for (int i = 0; i < boostList.Count; i++)
            {
                if (boostList[i].BoostType == boostType)
                    if (boostList[i].IsActive)
                        return boostList[i].BoostValue;
                    else
                        return 0;
            }

            return 0;
        }

        /// <summary>
        /// Replaces the first entry whose type matches case-insensitively, or appends when none
        /// does. A replacement restarts that type's countdown from the new object's start time.
        /// </summary>
        public void AddBoost(BoostDetail boostData)
        {
            for (int i = 0; i < boostList.Count; i++)
            {
                if(boostList[i].BoostType.ToLower() == boostData.BoostType.ToLower())
                {
                    boostList[i] = boostData;
                    return;
                }
            }

            boostList.Add(boostData);
        }

        /// <summary>
        /// List.Remove matches by Equals, which BoostDetail does not override, so only the very
        /// objects held in the list are removed. Objects that are not in the list are ignored.
        /// </summary>
        public void RemoveBoost(List<BoostDetail> boostData)
        {
            for (int i = 0; i < boostData.Count; i++)
            {
                boostList.Remove(boostData[i]);
            }
        }

        public List<BoostDetail> BoostList
        {
            get {

                // A fresh list of the boosts active at this moment, so editing it leaves the
                // stored list untouched.
                List<BoostDetail> boostDetailList = new List<BoostDetail>();
                for (int i = 0; i < boostList.Count; i++)
                {
                    if (boostList[i].IsActive)
                        boostDetailList.Add(boostList[i]);
                }
                return boostDetailList;
            }
        }
    }

    public class BoostDetail
    {
        string boostType;
        int boostValue;
        System.DateTime startTime;
        int boostDuration;

        public BoostDetail() { }

        public string BoostType
        {
            get { return boostType; }
        }

        public int BoostValue
        {
            get { return boostValue; }
        }

        public System.DateTime StartTime
        {
            get { return startTime; }
        }

        public int BoostDuration
        {
            get { return boostDuration; }
        }

        /// <summary>
        /// Subtracts the whole seconds since startTime (truncated) from the duration and floors the
        /// result at 0. For example, a 600-second boost read 650.7 s after start gives 600 − 650 =
        /// −50, returned as 0, while after 100.4 s it gives 500.
        /// </summary>
        public int RemainingDuration
        {
            get
            {
                int timePast = (int)((System.DateTime.Now - startTime).TotalSeconds);
                if (boostDuration - timePast < 0)
                    return 0;
                else
                    return boostDuration - timePast;
            }
        }

        public bool IsActive
        {
            get
            {
                if (RemainingDuration <= 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// No start time is read from data: the countdown begins at this call.
        /// </summary>
        public void SetBoostDetail(BsonDocument data)
        {
            boostType = data["BoostName"].AsString;
            boostValue = data["BoostValue"].AsInt32;
            boostDuration = data["BoostDuration"].AsInt32;
            startTime = System.DateTime.Now;
        }

        /// <summary>
        /// An item whose effect type is not "boost" yields an empty type with zero duration, which
        /// IsActive reports as inactive at once.
        /// </summary>
        public void SetBoostDetail(ItemDetail itemDetail)
        {
            if(itemDetail.itemEffectType == "boost")
            {
                boostType = itemDetail.itemEffectName;
                boostValue = itemDetail.itemEffectValue;
                boostDuration = itemDetail.itemEffectDuration;
                startTime = System.DateTime.Now;
            }
            else
            {
                boostType = string.Empty;
                boostValue = 0;
                boostDuration = 0;
                startTime = System.DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Exactly three completion flags, all false at construction. GetCompletedMissionNumber reads
    /// indices 0 to 2.
    /// </summary>
    public class ConquestResult
    {
        public List<bool> missionCompleteList;

        public ConquestResult()
        {
            List<bool> missionStatus = new List<bool>();
            missionStatus.Add(false);
            missionStatus.Add(false);
            missionStatus.Add(false);
            missionCompleteList = missionStatus;
        }

        /// <summary>
        /// Sets each flag from its array slot: 0 becomes false and any other integer becomes true.
        /// A fourth element throws, because there are only three flags, and a shorter array leaves
        /// the remaining flags unchanged.
        /// </summary>
        public void SetConquestResult(BsonArray data)
        {
            for(int i = 0; i< data.Count;i++)
            {
                if (data[i].AsInt32 == 0)
                    missionCompleteList[i] = false;
                else
                    missionCompleteList[i] = true;
            }
        }

        /// <summary>
        /// Only turns flags on, so a mission recorded as complete stays complete, and false entries
        /// leave the current flag as it is.
        /// </summary>
        public void SetConquestResult(List<bool> data)
        {
            for(int i = 0; i < data.Count; i++)
            {
                if (data[i] == true)
                    missionCompleteList[i] = data[i];
            }
        }
    }

    public class ConquestProgressData
    {
        public Dictionary<int, ConquestResult> conquestResultList = new Dictionary<int, ConquestResult>();

        public ConquestProgressData() { }

        /// <summary>
        /// A new result is created when the mission ID is not yet a key.
        /// </summary>
        public void SetConquestProgressData(BsonDocument data)
        {
            // Results are keyed by ConquestMissionID. A repeated ID updates the same result in
            // array order, and the BSON overload writes false as well as true, so a later array
            // overwrites the flags of an earlier one.
            for (int i = 0; i < data["ConquestResult"].AsBsonArray.Count; i++)
            {
                int conquestMissionID = data["ConquestResult"][i]["ConquestMissionID"].AsInt32;
                if (!conquestResultList.ContainsKey(conquestMissionID))
                {
                    ConquestResult conquestResult = new ConquestResult();
                    conquestResultList.Add(conquestMissionID, conquestResult);
                }

                conquestResultList[conquestMissionID].SetConquestResult(data["ConquestResult"][i]["MissionResultList"].AsBsonArray);
            }
        }

        /// <summary>
        /// Counts true flags across all missions, three per mission. For example, [true, false,
        /// true] and [true, true, true] give 2 + 3 = 5.
        /// </summary>
        public int GetCompletedMissionNumber()
        {
            int completedMission = 0;
            foreach (ConquestResult value in conquestResultList.Values)
            {
                for(int i = 0; i < 3; i++)
                {
                    if (value.missionCompleteList[i])
                        completedMission++;
                }
            }

            return completedMission;
        }
    }

    /// <summary>
    /// friendList is rebuilt from unsortedFriendList by SortFriendList. Entries whose status is not
    /// 0, 1 or 2 stay in unsortedFriendList and never reach friendList.
    /// </summary>
    public class Friend
    {
        public List<FriendData> unsortedFriendList = new List<FriendData>();
        public List<FriendData> friendList = new List<FriendData>();
        public List<FriendData> friendRequestList = new List<FriendData>();

        public Friend() { }

        /// <summary>
        /// Clearing all three lists first makes a reload replace rather than append. Friend
        /// requests are kept in array order and are not sorted.
        /// </summary>
        public void SetFriendData(BsonArray friendListData, BsonArray friendRequest)
        {
            unsortedFriendList.Clear();
            friendList.Clear();
            friendRequestList.Clear();

            for (int i = 0; i < friendListData.Count; i++)
            {
                FriendData friendData = new FriendData();
                friendData.SetFriendData(friendListData[i].AsBsonDocument);
                unsortedFriendList.Add(friendData);
            }

            SortFriendList();

            for(int i = 0; i < friendRequest.Count;i++)
            {
                FriendData friendData = new FriendData();
                friendData.SetFriendData(friendRequest[i].AsBsonDocument);
                friendRequestList.Add(friendData);
            }
        }

        /// <summary>
        /// Three passes move the status 0, then 1, then 2 entries out of unsortedFriendList into
        /// buckets. Walking backwards keeps indices valid across RemoveAt but fills each bucket in
        /// reverse, which the Reverse calls undo. Each bucket is then sorted by Username with
        /// culture-aware string.Compare. friendList is not cleared here, so it relies on
        /// SetFriendData having cleared it.
        /// </summary>
        void SortFriendList()
        {
            List<FriendData> onlineFriendList = new List<FriendData>();
            List<FriendData> inGameFriendList = new List<FriendData>();
            List<FriendData> offlineFriendList = new List<FriendData>();

            for (int i = 0; i < 3; i++)
            {
                for (int j = unsortedFriendList.Count - 1; j >= 0; j--)
                {
                    if ( i == 0)
                    {
                        if (unsortedFriendList[j].UserStatus == 0)
                        {
                            onlineFriendList.Add(unsortedFriendList[j]);
                            unsortedFriendList.RemoveAt(j);
                        }
                    }
                    else if ( i == 1)
                    {
                        if (unsortedFriendList[j].UserStatus == 1)
                        {
                            inGameFriendList.Add(unsortedFriendList[j]);
                            unsortedFriendList.RemoveAt(j);
                        }
                    }
                    else if (i == 2)
                    {
                        if (unsortedFriendList[j].UserStatus == 2)
                        {
                            offlineFriendList.Add(unsortedFriendList[j]);
                            unsortedFriendList.RemoveAt(j);
                        }
                    }
                }
            }

            onlineFriendList.Reverse();
            inGameFriendList.Reverse();
            offlineFriendList.Reverse();

            onlineFriendList.Sort((FriendData x, FriendData y) => string.Compare(x.Username, y.Username));
            inGameFriendList.Sort((FriendData x, FriendData y) => string.Compare(x.Username, y.Username));
            offlineFriendList.Sort((FriendData x, FriendData y) => string.Compare(x.Username, y.Username));

            friendList.AddRange(onlineFriendList);
            friendList.AddRange(inGameFriendList);
            friendList.AddRange(offlineFriendList);
        }

        /// <summary>
        /// Searches only the sorted friendList, not requests or leftovers, and returns null when
        /// the ID is absent.
        /// </summary>
        public FriendData GetFriendData(string userID)
        {
            for(int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].UserID == userID)
                    return friendList[i];
            }

            return null;
        }

        public void SetFriendBlockStatus(string userID, bool isBlocked)
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].UserID == userID)
                    friendList[i].IsBlocked = isBlocked;
            }
        }
    }

    public class FriendData
    {
        string userID;
        string username;
        int nationality;
        int level;
        int rank;
        int userStatus;
        bool isBlocked;
        public Avatar avatar = new Avatar();
        public List<string> trophyList = new List<string>();

        public FriendData() { }

        public string UserID { get { return userID; } }
        public string Username { get { return username; } }
        public int Nationality { get { return nationality; } }
        public int Level { get { return level; } }
        public int Rank { get { return rank; } }
        public int UserStatus { get { return userStatus; } }

        public bool IsBlocked { get { return isBlocked; } set { isBlocked = value; } }

        /// <summary>
        /// Trophy IDs are appended without clearing trophyList, so each call on the same object
        /// adds to the trophies already held.
        /// </summary>
        public void SetFriendData(BsonDocument friendData)
        {
            userID = friendData["UserID"].AsString;
            username = friendData["Username"].AsString;
            userStatus = friendData["UserStatus"].AsInt32;
            nationality = friendData["Nationality"].AsInt32;
            level = friendData["Level"].AsInt32;
            rank = friendData["Rank"].AsInt32;
            isBlocked = friendData["IsBlocked"].AsBoolean;
            avatar.SetAvatar(friendData["AvatarDetails"].AsBsonDocument);

            for(int i = 0; i < friendData["EquippedTrophy"].AsBsonArray.Count; i++)
            {
                trophyList.Add(friendData["EquippedTrophy"][i].AsString);
            }
        }
    }

    /// <summary>
    /// listOfRoom stays null until SetGym runs, so every method that walks it needs SetGym called
    /// first.
    /// </summary>
    public class Gym
    {
        int level;
        List<GymTrainingRoom> listOfRoom;

        public Gym() { }

        public int Level { get { return level; } }
        public List<GymTrainingRoom> ListOfRoom { get { return listOfRoom; } }

        public void SetGymLevel(int data)
        {
            this.level = data;
        }

        /// <summary>
        /// Call SetGymLevel first, because the number of empty rooms comes from the current level.
        /// Saved rooms fill slots from index 0, an array longer than the room count throws, and a
        /// shorter one leaves the rest inactive.
        /// </summary>
        public void SetGym(BsonArray data)
        {
            listOfRoom = new List<GymTrainingRoom>();
            for (int i = 0; i < GymRoomCount; i++)
                AddRoomToGym();

            for (int i = 0; i < data.Count; i++)
            {
                listOfRoom[i].SetTrainingRoom(data[i].AsBsonDocument);
            }
        }

        public int GymRoomCount
        {
            get { return GymData.GetGymRoomCount(level); }
        }

        public Dictionary<int, GymEquipmentStatusData> AllEquipmentStatus
        {
            get { return GymData.GetAllEquipmentStatus(level); }
        }

        /// <summary>
        /// Raises the level by one and adds one empty room only when the new level's gainType is
        /// "Room".
        /// </summary>
        public void LevelUp()
        {
            level++;
            if (GymData.GetGymStatus(level).gainType == "Room")
                AddRoomToGym();
        }

        void AddRoomToGym()
        {
            GymTrainingRoom newTrainingRoom = new GymTrainingRoom();
            BsonDocument addRoomData = new BsonDocument();
            addRoomData["IsActive"] = false;
            newTrainingRoom.SetTrainingRoom(addRoomData);
            listOfRoom.Add(newTrainingRoom);
        }

        /// <summary>
        /// Fills the first inactive room only. When every room is active, the unit is not placed
        /// and nothing reports it.
        /// </summary>
        public void AddUnitToGym(UnitData unitData, GymEquipment gymEquipment)
        {
            for (int i = 0; i < listOfRoom.Count; i++)
            {
                if (!listOfRoom[i].IsActive)
                {
                    listOfRoom[i].SetTrainingRoom(unitData, gymEquipment);
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps active rooms packed at the front. From the removed unit's room onward, each room
        /// takes the next room's state, and the last room is emptied. For example, [A, B, C] with A
        /// removed becomes [B, C, empty]. A unit in no active room changes nothing.
        /// </summary>
        public void RemoveUnitFromGym(UnitData unitData)
        {
            bool tidyingRoom = false;
            for (int i = 0; i < listOfRoom.Count; i++)
            {
                if (listOfRoom[i].IsActive && listOfRoom[i].UnitData.UnitID == unitData.UnitID)
                    tidyingRoom = true;

                if (tidyingRoom)
                {
                    if (i + 1 < listOfRoom.Count)
                    {
                        BsonDocument trainingRoomInactiveData = new BsonDocument();
                        trainingRoomInactiveData["IsActive"] = false;
                        listOfRoom[i].SetTrainingRoom(trainingRoomInactiveData);
                        listOfRoom[i].MoveTrainingRoom(listOfRoom[i + 1]);
                    }
                    else if (i + 1 == listOfRoom.Count)
                    {
                        BsonDocument trainingRoomInactiveData = new BsonDocument();
                        trainingRoomInactiveData["IsActive"] = false;
                        listOfRoom[i].SetTrainingRoom(trainingRoomInactiveData);
                    }
                }
            }
        }

        public bool IsUnitTraining(UnitData unitData)
        {
            for (int i = 0; i < listOfRoom.Count; i++)
            {
                if (listOfRoom[i].UnitData != null &&  listOfRoom[i].UnitData.UnitID == unitData.UnitID)
                    return true;
            }

            return false;
        }
    }

    public class GymTrainingRoom
    {
        UnitData unitData;
        GymEquipment equipment;
        int equipmentLevel;
        int remainingTime;
        float startingTimer;
        bool isActive;

        public GymTrainingRoom() { }

        public UnitData UnitData { get { return unitData; } }
        public GymEquipment Equipment { get { return equipment; } }
        public int EquipmentLevel { get { return equipmentLevel; } }
        public int RemainingTime { get { return remainingTime; } }
        public float StartingTimer { get { return startingTimer; } }
        public bool IsActive { get { return isActive; } }

        /// <summary>
        /// When active, the unit comes from PlayerData.GetUnit and the countdown restarts at the
        /// current Time.time, so RemainingTime counts from load. When inactive, the room gets a
        /// null unit, GymEquipment.Null and -1 for level and time, and startingTimer keeps its old
        /// value.
        /// </summary>
        public void SetTrainingRoom(BsonDocument data)
        {
            if (data["IsActive"].AsBoolean)
            {
                unitData = PlayerData.GetUnit(data["UnitID"].AsString, data["SportID"].AsInt32);
                equipment = (GymEquipment)data["TrainingID"].AsInt32;
                equipmentLevel = data["TrainingLevel"].AsInt32;
                remainingTime = data["RemainingTime"].AsInt32;
                startingTimer = Time.time;
                isActive = data["IsActive"].AsBoolean;
            }
            else
            {
                unitData = null;
                equipment = GymEquipment.Null;
                equipmentLevel = -1;
                remainingTime = -1;
                isActive = false;
            }
        }

        /// <summary>
        /// Equipment level comes from the gym's current level through PlayerData.Gym, and the
        /// duration from the equipment's time cost. The countdown starts now.
        /// </summary>
        public void SetTrainingRoom(UnitData _unitData, GymEquipment _equipment)
        {
            this.unitData = _unitData;
            this.equipment = _equipment;
            GymEquipmentStatusData equipmentStatusData = GymData.GetAllEquipmentStatus(PlayerData.Gym.Level)[(int)_equipment];
            this.equipmentLevel = equipmentStatusData.level;
            remainingTime = GymData.GetEquipmentTimeCost((int) this.equipment);
            startingTimer = Time.time;
            isActive = true;
        }

        /// <summary>
        /// Copies another room's state, including its start time, so a shifted room keeps counting
        /// down from where it was.
        /// </summary>
        public void MoveTrainingRoom(GymTrainingRoom trainingRoom)
        {
            unitData = trainingRoom.UnitData;
            equipment = trainingRoom.Equipment;
            equipmentLevel = trainingRoom.EquipmentLevel;
            remainingTime = trainingRoom.RemainingTime;
            startingTimer = trainingRoom.StartingTimer;
            isActive = trainingRoom.IsActive;
        }

        /// <summary>
        /// Subtracts the whole seconds since startingTimer from remainingTime and floors the result
        /// at 0. For example, remainingTime 300 set at Time.time 10.0 and read at 75.6 gives 300 −
        /// 65 = 235, and an inactive room's −1 gives 0.
        /// </summary>
        public float GetTrainingTime()
        {
            int secondsElapsed = (int)(Time.time - startingTimer);
            if (secondsElapsed >= remainingTime)
                return 0;
            else
                return remainingTime - secondsElapsed;
        }
    }
}
