/*
 * Keeps a player's claimed trophies, equipped trophies and achievement progress counters loaded
 * from BSON, and answers which trophy tier comes next in each series and whether a trophy can be
 * claimed. Trophy IDs are read as a six-character series prefix followed by a two-digit tier
 * suffix, and every query compares prefixes and parses suffixes that way. The Set methods replace
 * the stored collections wholesale and must run before the queries that read them. Condition
 * checks mix live PlayerData values with the tracked counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;
using JalnoVik.Data;
using JalnoVik;

public class Achievement
{
    /// <summary>
    /// Entries added through AddClaimedTrophy keep one ID per series prefix, and its suffix is the
    /// tier last added for that series.
    /// </summary>
    private List<string> claimedtrophyList = new List<string>();
    private List<string> equippedTrophyList = new List<string>();

    /// <summary>
    /// Keys are the condition type names used by trophy details. Several differ from the BSON field
    /// they are read from: ChallengeFriend comes from Challenge, and each sport Conquest key comes
    /// from its Mission field.
    /// </summary>
    private Dictionary<string, int> achievementConditionValue = new Dictionary<string, int>();

    private List<string> ClaimedtrophyList {
        get {
            return claimedtrophyList;
        }
    }

    private List<string> EquippedTrophyList {
        get
        {
            return equippedTrophyList;
        }
    }

    /// <summary>
    /// Each array element must be a BSON string, since AsString throws on any other type. The
    /// previous list is discarded rather than merged.
    /// </summary>
    public void SetClaimedTrophy(BsonArray data)
    {
        claimedtrophyList = new List<string>();
        for(int i = 0; i < data.Count; i++)
        {
            claimedtrophyList.Add(data[i].AsString);
        }
    }

    public void SetEquippedTrophy(BsonArray data)
    {
        equippedTrophyList = new List<string>();
        for (int i = 0; i < data.Count; i++)
        {
            equippedTrophyList.Add(data[i].AsString);
        }
    }

    /// <summary>
    /// Every listed field must exist and hold an Int32, or the lookup or AsInt32 throws and leaves
    /// the counters partly filled.
    /// </summary>
    public void SetAchievementTracker(BsonDocument data)
    {
        achievementConditionValue = new Dictionary<string, int>();

        achievementConditionValue.Add("PlayConquest", data["PlayConquest"].AsInt32);
        achievementConditionValue.Add("ParticipateTournament", data["ParticipateTournament"].AsInt32);
        achievementConditionValue.Add("ChallengeFriend", data["Challenge"].AsInt32);
        achievementConditionValue.Add("RecruitAthlete", data["RecruitAthlete"].AsInt32);
        achievementConditionValue.Add("PromoteAthlete", data["PromoteAthlete"].AsInt32);
        achievementConditionValue.Add("ObtainAvatar", data["ObtainAvatar"].AsInt32);
        achievementConditionValue.Add("DailyLogin", data["DailyLogin"].AsInt32);
        achievementConditionValue.Add("CollectMoney", data["CollectMoney"].AsInt32);
        achievementConditionValue.Add("SpendDiamond", data["SpendDiamond"].AsInt32);
        achievementConditionValue.Add("Rank1Tournament", data["Rank1Tournament"].AsInt32);
        achievementConditionValue.Add("ConsumeBook", data["ConsumeBook"].AsInt32);
        achievementConditionValue.Add("TrainUnit", data["TrainUnit"].AsInt32);
        achievementConditionValue.Add("SpendEnergy", data["SpendEnergy"].AsInt32);
        achievementConditionValue.Add("ArcheryConquest", data["ArcheryMission"].AsInt32);
        achievementConditionValue.Add("FootballConquest", data["FootballMission"].AsInt32);
        achievementConditionValue.Add("PoleVaultConquest", data["PoleVaultMission"].AsInt32);
        achievementConditionValue.Add("RowingConquest", data["RowingMission"].AsInt32);
        achievementConditionValue.Add("SynchronizeSwimmingConquest", data["SyncSwimMission"].AsInt32);
        achievementConditionValue.Add("TrampolineConquest", data["TrampolineMission"].AsInt32);
        achievementConditionValue.Add("PencakSilatConquest", data["PencakSilatMission"].AsInt32);
        achievementConditionValue.Add("BadmintonConquest", data["BadmintonMission"].AsInt32);
    }

    /// <summary>
    /// Walks the master trophy list once and emits one ID per series: the tier after the claimed
    /// one, or tier 01 when nothing in that series is claimed. The lock stops later entries of the
    /// same series from adding more. Series must be contiguous in the master list, because a prefix
    /// that reappears after a different one resets the lock and is emitted again.
    /// </summary>
    public List<string> GetUnclaimedTrophy()
    {
        List<string> tempList = new List<string>();
        List<string> tempAllTrophy = TrophyData.Instance.trophyIDList;

        string tempPrevTrophyType = string.Empty;
        bool tempDataLocked = false;
        bool tempTrophyFound = false;

        for(int i = 0; i < tempAllTrophy.Count; i++)
        {
            string tempCurrentTrophyType = tempAllTrophy[i].Substring(0, 6);
            if (tempPrevTrophyType != tempCurrentTrophyType)
            {
                tempPrevTrophyType = tempCurrentTrophyType;
                tempDataLocked = false;
            }
            if (!tempDataLocked)
            {
                tempTrophyFound = false;

                for (int j = 0; j < claimedtrophyList.Count; j++)
                {
                    if (claimedtrophyList[j].Substring(0, 6) == tempCurrentTrophyType)
                    {
                        // The next ID is built by incrementing the suffix, not looked up. For
                        // example, claimed "TRO00509" gives 9 + 1 = 10 and emits "TRO00510"; the
                        // "00" format pads single digits back to two.
                        int tempSuffix = (int.Parse(claimedtrophyList[j].Substring(claimedtrophyList[j].Length - 2, 2))) + 1;
                        tempList.Add(tempCurrentTrophyType + tempSuffix.ToString("00"));
                        tempTrophyFound = true;
                        tempDataLocked = true;
                        break;
                    }
                }

                if (!tempTrophyFound)
                {
                    tempList.Add(tempCurrentTrophyType + "01");
                    tempDataLocked = true;
                }
            }
        }

        return tempList;
    }

    public List<string> GetEquippedTrophy()
    {
        return equippedTrophyList;
    }

    public List<string> GetClaimedTrophy()
    {
        return claimedtrophyList;
    }

    /// <summary>
    /// Returns the current progress for a condition type, or -1 when the type is neither a live
    /// PlayerData value nor a tracked counter. OwnAthleteRank yields 1 or 0 as a flag instead of a
    /// count.
    /// </summary>
    public int GetConditionValue(string conditionType)
    {
        if (conditionType == "PlayerLevel")
        {
            return PlayerData.Level;
        }
        else if (conditionType == "ConquestMedal")
        {
            return PlayerData.ConquestMedal;
        }
        else if (conditionType == "OwnAthleteRank")
        {
            for(int i = 0; i < claimedtrophyList.Count; i++)
            {
                if (claimedtrophyList[i].Substring(0,6) == "TRO012")
                {
                    // Only the first TRO012 entry is checked. A claimed "TRO01201" gives 1 + 2 =
                    // 3, so the check asks whether an athlete of UnitRank value 3 is owned.
                    int tempConditionIndex = int.Parse(claimedtrophyList[i].Substring(claimedtrophyList[i].Length - 2, 2)) + 2;

                    if(PlayerData.IsOwnAthleteRank((UnitRank)tempConditionIndex))
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            return 0;
        }
        else if (conditionType == "GymLevel")
        {
            return PlayerData.Gym.Level;
        }
        else if (achievementConditionValue.ContainsKey(conditionType))
        {
            return achievementConditionValue[conditionType];
        }
        return -1;
    }

    /// <summary>
    /// An index at or beyond the equipped list's length is ignored, so this never grows the list.
    /// </summary>
    public void ChangeTrophy(int index, string trophyID)
    {
        if (index < equippedTrophyList.Count)
        {
            equippedTrophyList[index] = trophyID;
        }
    }

    /// <summary>
    /// Replaces the stored entry of the same series, whatever its tier, so the list keeps one entry
    /// per series; only an unseen prefix appends.
    /// </summary>
    public void AddClaimedTrophy(string trophyID)
    {
        string trophyPrefix = trophyID.Substring(0, 6);

        for (int i = 0; i < claimedtrophyList.Count; i++)
        {
            if (claimedtrophyList[i].Substring(0, 6) == trophyPrefix)
            {
                claimedtrophyList[i] = trophyID;
                return;
            }
        }
        claimedtrophyList.Add(trophyID);
    }

    /// <summary>
    /// Only counters loaded by SetAchievementTracker change. Other types, including the
    /// PlayerData-backed ones, are ignored.
    /// </summary>
    public void AddConditionValue(string conditionType, int value)
    {
        if (achievementConditionValue.ContainsKey(conditionType))
        {
            achievementConditionValue[conditionType] += value;
        }
    }

    /// <summary>
    /// The tier comparison is numeric. With "TRO00303" claimed, "TRO00301" through "TRO00303" count
    /// as claimed and "TRO00304" does not.
    /// </summary>
    public bool IsTrophyClaimed(string trophyID)
    {
        string trophyPrefix = trophyID.Substring(0, 6);

        for (int i = 0; i < claimedtrophyList.Count; i++)
        {
            if (claimedtrophyList[i].Substring(0, 6) == trophyPrefix &&
                int.Parse(claimedtrophyList[i].Substring(claimedtrophyList[i].Length - 2, 2)) >= int.Parse(trophyID.Substring(trophyID.Length - 2, 2)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks only the condition, not whether the trophy is already claimed. OwnAthleteRank casts
    /// the trophy's conditionValue straight to UnitRank. Every other type compares progress against
    /// conditionValue, and any type outside the named cases must be a tracked counter key, or the
    /// dictionary lookup throws.
    /// </summary>
    public bool IsTrophyClaimable (string trophyID)
    {
        TrophyDetail tempTrophy = TrophyData.GetTrophyDetail(trophyID);

        int tempCondition = 0;

        if (tempTrophy.conditionType == "PlayerLevel")
        {
            tempCondition = PlayerData.Level;
        }
        else if (tempTrophy.conditionType == "ConquestMedal")
        {
            tempCondition = PlayerData.ConquestMedal;
        }
        else if (tempTrophy.conditionType == "OwnAthleteRank")
        {
            if (PlayerData.IsOwnAthleteRank(((UnitRank)tempTrophy.conditionValue)))
            {
                return true;
            }
            return false;
        }
        else if(tempTrophy.conditionType == "GymLevel")
        {
            tempCondition = PlayerData.Gym.Level;
        }
        else
        {
            tempCondition = achievementConditionValue[tempTrophy.conditionType];
        }

        if (tempCondition >= tempTrophy.conditionValue)
        {
            return true;
        }
        return false;
    }
}
