/*
 * Holds two static tables built from BSON. The first holds conquest entries keyed by ConquestID,
 * each with missions keyed by ConquestMissionID and a positional list of details per mission; the
 * second is a flat list of conquest rewards. SetupConquestData refreshes entries in place on
 * reload, while SetupConquestRewardData only appends entries beyond those already stored.
 * GetConquestStatus compares a stored medal requirement with PlayerData.ConquestMedal. Every
 * static getter reads an instance created by its Setup method, so setup must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Data{
	public class ConquestData{
		private static ConquestData instance;
		private Dictionary<int,ConquestDetail> conquestDetailList = new Dictionary<int, ConquestDetail> ();
		public ConquestData () {

		}

		public static ConquestData Instance{ get { return instance; } }
		/// <summary>
		/// Counts the stored conquest entries. The count never shrinks, because reloads only add or
		/// update entries.
		/// </summary>
		public static int ConquestNationNumber { get { return instance.conquestDetailList.Count; } }
		public static void SetupConquestData(BsonDocument conquestData){
			if (instance == null) {
				instance = new ConquestData ();
			}

			// A new entry is added when the ConquestID is not yet stored; a reload updates the
			// stored entries in place, whatever their position.
			for (int i = 0; i < conquestData ["ConquestData"].AsBsonArray.Count; i++) {
				int detailID = conquestData ["ConquestData"] [i] ["ConquestID"].AsInt32;
				if (!instance.conquestDetailList.ContainsKey (detailID)) {
					ConquestDetail newDetail = new ConquestDetail ();
					instance.conquestDetailList.Add (detailID, newDetail);
				}

				instance.conquestDetailList [detailID].SetConquestDetailData (conquestData ["ConquestData"] [i].AsBsonDocument);
			}
		}

		public static ConquestDetail GetConquestDetail(int conquestIndex){
			return instance.conquestDetailList [conquestIndex];
		}

		public static bool GetConquestStatus(int conquestIndex){
			// Returns true while the player has fewer medals than the entry needs: with 5 medals
			// and an UnlockCondition of 8 it is true, and with 8 or more it is false.
			bool conquestStatus = true;
			int playerProgress = PlayerData.ConquestMedal;
			int targetProgress = instance.conquestDetailList [conquestIndex].conquestMedalNeeded;
			if (playerProgress >= targetProgress) {
				conquestStatus = false;
			}

			return conquestStatus;
		}

		public static int GetTotalMissionByCountry(int conquestIndex){
			// Counts three per mission entry, so an entry with 4 missions gives 12. The factor is
			// fixed and does not read the Mission detail lists.
			return instance.conquestDetailList [conquestIndex].conquestMissionList.Count*3;
		}
	}

	public class ConquestDetail{
		public int conquestNationality;
		public int conquestMedalNeeded;
		/// <summary>
		/// Missions keyed by ConquestMissionID; a mission that is absent from a later load stays in
		/// the dictionary.
		/// </summary>
		public Dictionary<int,ConquestMission> conquestMissionList = new Dictionary<int, ConquestMission>();
		public ConquestDetail(){

		}

		public void SetConquestDetailData(BsonDocument conquestDetailData){
			// ConquestID is stored again here, so it matches the dictionary key the entry was
			// filed under.
			conquestNationality = conquestDetailData ["ConquestID"].AsInt32;
			conquestMedalNeeded = conquestDetailData ["UnlockCondition"].AsInt32;

			for (int i = 0; i < conquestDetailData ["ConquestMissionList"].AsBsonArray.Count; i++) {
				int missionID = conquestDetailData ["ConquestMissionList"] [i] ["ConquestMissionID"].AsInt32;
				// Same reuse by ID as the stage list.
				if (!conquestMissionList.ContainsKey (missionID)) {
					ConquestMission newMission = new ConquestMission ();
					conquestMissionList.Add (missionID, newMission);
				}

				conquestMissionList [missionID].SetConquestMission (conquestDetailData ["ConquestMissionList"] [i].AsBsonDocument);
			}
		}
	}

	public class ConquestMission{
		public int conquestMissionID;
		public int sportID;
		public int energyCost;
		public List<ConquestMissionDetail> conquestMissionDetailList= new List<ConquestMissionDetail>();
		public ConquestMission(){

		}

		public void SetConquestMission(BsonDocument conquestMissionData){
			conquestMissionID = conquestMissionData ["ConquestMissionID"].AsInt32;
			sportID = conquestMissionData ["SportID"].AsInt32;
			energyCost = conquestMissionData ["EnergyCost"].AsInt32;

			for (int i = 0; i < conquestMissionData ["Mission"].AsBsonArray.Count; i++) {
				// Details are matched by position, not by ID. The list grows to the longest array
				// seen and never shrinks, so after a reload with fewer items the trailing old
				// entries remain.
				if (i >= conquestMissionDetailList.Count) {
					ConquestMissionDetail newMission = new ConquestMissionDetail ();
					conquestMissionDetailList.Add (newMission);
				}

				conquestMissionDetailList [i].SetConquestMissionDetail (conquestMissionData ["Mission"] [i].AsBsonDocument);
			}
		}
	}

	[System.Serializable]
	public class ConquestMissionDetail{
		public string missionID;
		public float[] conditionValue;

		public ConquestMissionDetail(){

		}

		public void SetConquestMissionDetail(BsonDocument conquestMissionDetailData){
			missionID = conquestMissionDetailData ["MissionID"].AsString;
			// The array is reallocated on each call, so its length follows the current
			// ConditionValue array.
			conditionValue = new float[conquestMissionDetailData ["ConditionValue"].AsBsonArray.Count];
			for (int i = 0; i < conquestMissionDetailData ["ConditionValue"].AsBsonArray.Count; i++) {
				// AsDouble does not convert, so each value must be stored as a BSON double; an
				// integer value throws InvalidCastException. Values are narrowed to float.
				conditionValue [i] = (float)conquestMissionDetailData ["ConditionValue"] [i].AsDouble;
			}
		}
	}

	public class ConquestRewardData{
		private static ConquestRewardData instance;
		private List<ConquestRewardDetail> conquestRewardDetailList = new List<ConquestRewardDetail> ();
		public ConquestRewardData () {

		}

		public static ConquestRewardData Instance{ get { return instance; } }
		public static void SetupConquestRewardData(BsonDocument conquestRewardData){
			if (instance == null) {
				instance = new ConquestRewardData ();
			}

			for (int i = 0; i < conquestRewardData ["ConquestRewardData"].AsBsonArray.Count; i++) {
				// Only positions past the current count are filled. A reload leaves existing
				// rewards untouched and only appends extra ones, so changed data at an old
				// position is not picked up.
				if (i >= instance.conquestRewardDetailList.Count) {
					ConquestRewardDetail rewardDetail = new ConquestRewardDetail ();
					rewardDetail.SetConquestDetailData (conquestRewardData ["ConquestRewardData"] [i].AsBsonDocument);
					instance.conquestRewardDetailList.Add (rewardDetail);
				}
			}
		}

		public static List<ConquestRewardDetail> GetAllRewardData(){
			// Returns the stored list itself, so changes a caller makes to the list or its entries
			// alter the shared table.
			return instance.conquestRewardDetailList;
		}
	}

	public class ConquestRewardDetail{
		public string conquestRewardID;
		public int rewardRequirement;
		public string rewardType;
		public string rewardID;
		public int quantity;

		public ConquestRewardDetail(){

		}

		public void SetConquestDetailData(BsonDocument conquestRewardDetailData){
			conquestRewardID = conquestRewardDetailData ["ConquestRewardID"].AsString;
			rewardRequirement = conquestRewardDetailData ["RewardRequirement"].AsInt32;
			rewardType = conquestRewardDetailData ["RewardType"].AsString;
			rewardID = conquestRewardDetailData ["RewardID"].AsString;
			quantity = conquestRewardDetailData ["Quantity"].AsInt32;
		}
	}
}
