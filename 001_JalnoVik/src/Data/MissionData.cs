namespace  JalnoVik.Data {

	using System.Collections.Generic;
	using MongoDB.Bson;

	/// <summary>
	/// Mission data.
	/// </summary>
	public class MissionData {

		//mission detail list
		private Dictionary<string, MissionDetail> missionDetailList = new Dictionary<string, MissionDetail> ();
		//instance of the class
		private static MissionData instance;
		//accessor to the class static instance
		public static MissionData Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Setups the mission data.
		/// 
		/// To update our mission data from the server database
		/// </summary>
		/// <param name="missionData">Mission data.</param>
		public static void SetupMissionData(BsonDocument missionData)
		{
			if (instance == null) instance = new MissionData ();
			//iterate every mission data
			for (int i = 0; i < missionData ["MissionData"].AsBsonArray.Count; i++)
			{
				//get mission id
				string missionID = missionData ["MissionData"] [i] ["MissionID"].AsString;

				// A repeated MissionID reuses the existing detail and overwrites it, so the last
				// entry wins.
				if (!instance.missionDetailList.ContainsKey (missionID))
				{
					//create new one in mission detail list
					MissionDetail dictValue = new MissionDetail ();

					//enqueue it to our mission detail list
					instance.missionDetailList.Add (missionID, dictValue);
				}

				//setups the mission detail
				instance.missionDetailList [missionID].SetMissionDetail (missionData ["MissionData"] [i].AsBsonDocument);
			}
		}

		/// <summary>
		/// Gets the mission detail.
		/// </summary>
		/// <returns>The mission detail.</returns>
		/// <param name="missionID">Mission I.</param>
		public static MissionDetail GetMissionDetail(string missionID)
		{
			return instance.missionDetailList [missionID];
		}

		/// <summary>
		/// Gets the mission description.
		/// 
		/// To get the description of the mission with the condition attached to its condition type
		/// </summary>
		/// <returns>The mission description.</returns>
		/// <param name="missionID">Mission I.</param>
		/// <param name="conditionValue">Condition value.</param>
		public static string GetMissionDescription(string missionID, float[] conditionValue)
		{
			//get our mission detail
			MissionDetail missionDetail = GetMissionDetail (missionID);
			string missionDescription = string.Empty;

			//parse our mission description
			string[] parsed = missionDetail.missionDescription.Split ('#');

			// Counts the extra condition values consumed so far by result-type conditions. It
			// shifts every later lookup to the right.
			int typeAmountAccumulator = 0;

			// The text between each pair of '#' markers is copied in order, and after each piece
			// the next condition value is appended. Example: "Win # games in # days" with values
			// [3, 2] gives "Win 3 games in 2 days".
			for (int i = 0; i < parsed.Length; i++)
			{
				//add the rest of the description
				missionDescription += parsed [i];

				//replace mission description with mission data
				if (i < conditionValue.Length)
				{
					//if result, add one more index
					if (
                        missionDetail.missionType[i] == MissionType.BadmintonResult ||
                        missionDetail.missionType[i] == MissionType.PencakSilatResult ||
                        missionDetail.missionType[i] == MissionType.PoleVaultResult ||
                        missionDetail.missionType[i] == MissionType.FirstGoal
                        )
					{
						// Result-type conditions skip one value. With types [BadmintonResult, X]
						// and values [1, 4, 7], the first marker gets 4 and the second gets 7.
						typeAmountAccumulator++;
					}

					// Values that run out are left blank instead of throwing. missionType[i] must
					// still exist for every i below conditionValue.Length.
					if (i + typeAmountAccumulator < conditionValue.Length) missionDescription += conditionValue [i + typeAmountAccumulator];
				}
			}

			return missionDescription;
		}
	}

	/// <summary>
	/// Mission detail.
	/// </summary>
	public class MissionDetail
	{
		public string missionID;
		public List<MissionType> missionType;
		public string missionDescription;

		/// <summary>
		/// Sets the mission detail.
		/// 
		/// To setup from an instance of mission detail data
		/// </summary>
		/// <param name="missionDetailData">Mission detail data.</param>
		public void SetMissionDetail(BsonDocument missionDetailData)
		{
			missionID = missionDetailData ["MissionID"].AsString;

			missionType = new List<MissionType> ();

			for (int i = 0; i < missionDetailData ["Type"].AsBsonArray.Count; i++)
			{
				string parsedType = missionDetailData ["Type"] [i].AsString;
				// Enum.Parse is case-sensitive here and throws ArgumentException for a name that
				// MissionType lacks. An empty string becomes MissionType.Null, so positions stay
				// aligned with the '#' markers.
				if (parsedType != string.Empty) missionType.Add ((MissionType)System.Enum.Parse (typeof (MissionType), parsedType));
				else missionType.Add (MissionType.Null);
			}

			missionDescription = missionDetailData ["Description"].AsString;
		}
	}

}
