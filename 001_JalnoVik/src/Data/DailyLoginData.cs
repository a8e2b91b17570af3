/*
 * Keeps one static daily-login reward table, loaded from the DailyLoginData array of a BSON
 * document and stamped with the month and year of the date passed in. SetDailyLoginData creates
 * the holder on first use and refreshes the table in place; readers reach the table through
 * Instance.GetDailyLoginTable.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;
using System;

namespace JalnoVik.Data{
	public class DailyLoginData{
		private static DailyLoginData instance;
		private DailyRewardTable dailyRewardTable = new DailyRewardTable();
		public DailyLoginData () {

		}

		public static DailyLoginData Instance { get { return instance; } }

		public static void SetDailyLoginData(BsonDocument data, DateTime currentDate){
			if (instance == null) {
				instance = new DailyLoginData ();
			}

			instance.dailyRewardTable.SetRewardTable (data, currentDate);
		}

		public DailyRewardTable GetDailyLoginTable(){
			return dailyRewardTable;
		}
	}

	public class DailyRewardTable{
		public int month;
		public int year;
		List<DailyRewardDetails> dailyRewardList = new List<DailyRewardDetails> ();
		public DailyRewardTable () {

		}

		public void SetRewardTable(BsonDocument rewardData, DateTime currentDate){
			month = currentDate.Month;
			year = currentDate.Year;

			for (int i = 0; i < rewardData ["DailyLoginData"].AsBsonArray.Count; i++) {
				// Entries are reused by position and the list only grows, so a shorter reload
				// leaves old trailing rewards in place.
				if (i >= dailyRewardList.Count) {
					DailyRewardDetails newReward = new DailyRewardDetails ();
					dailyRewardList.Add (newReward);
				}

				dailyRewardList [i].SetReward (rewardData ["DailyLoginData"] [i].AsBsonDocument);
			}
		}

		public DailyRewardDetails GetRewardData(int index){
			// An index at or beyond the count returns null instead of throwing.
			if (index < dailyRewardList.Count) {
				return dailyRewardList [index];
			}

			return null;
		}
	}

	public class DailyRewardDetails{
		public string rewardType;
		public string rewardID;
		public int quantity;

		public ItemDetail itemDetail;
		public DailyRewardDetails () {

		}

		public void SetReward(BsonDocument rewardData){
			rewardType = rewardData ["RewardType"].AsString;
			rewardID = rewardData ["RewardID"].AsString;
			quantity = rewardData ["RewardQuantity"].AsInt32;

			// Only the "Item" type resolves an item, once at load time; other types clear any item
			// left from an earlier load of this entry.
			if (rewardType == "Item") {
				itemDetail = ItemData.GetItemData (rewardID);
			} else {
				itemDetail = null;
			}
		}
	}
}
