namespace JalnoVik.Data {

	using System.Collections.Generic;
	using MongoDB.Bson;

	//data for gym on the game
	public class GymData {

		/// <summary>
		/// Set only by SetGymData; every static getter below reads it without a check, so calling
		/// any of them before the first load throws NullReferenceException.
		/// </summary>
		private static GymData instance;

		public static GymData Instance {
			get {
				return instance;
			}
		}

		public GymStatusData [] gymStatus;
		public GymRoomData gymRoom;

		private Dictionary<int, int> gymEquipmentTimeCost;
		public Dictionary<int, GymEquipmentStatusData []> gymEquipmentStatus;

		//set gym data
		public static void SetGymData (BsonDocument data)
		{
			if (instance == null) instance = new GymData ();

			BsonArray gymStatusArray = data ["GymData"].AsBsonArray;

			// The array is allocated on the first load and again whenever the "GymData" array
			// length changes. A later load of the same length writes into the same array.
			if (instance.gymStatus == null || instance.gymStatus.Length != gymStatusArray.Count) instance.gymStatus = new GymStatusData[gymStatusArray.Count];

			// Each load builds fresh status objects, replacing the ones already in those slots.
			for (int i = 0; i < gymStatusArray.Count; i++) {
				instance.gymStatus [i] = new GymStatusData ();
				instance.gymStatus [i].SetStatusData (gymStatusArray[i].AsBsonDocument);
			}

			if (instance.gymRoom == null) instance.gymRoom = new GymRoomData ();
			// The room data object is reused and overwritten on every load.
			instance.gymRoom.SetRoomData (data["RoomData"].AsBsonDocument);

			BsonArray gymEquipmentData = data ["EquipmentData"].AsBsonArray;

			if (instance.gymEquipmentStatus == null) instance.gymEquipmentStatus = new Dictionary<int,GymEquipmentStatusData[]> ();
			if (instance.gymEquipmentTimeCost == null) instance.gymEquipmentTimeCost = new Dictionary<int,int> ();

			// Equipment IDs already present are skipped, so for a duplicate ID or a repeated load
			// the first status array and time cost stay in place.
			for (int i = 0; i < gymEquipmentData.Count; i++)
			{
				// The position of each entry in "EquipmentStatus" is the level index that
				// GetEquipmentStatus looks up.
				BsonArray testEquipmentStatusArray = gymEquipmentData [i] ["EquipmentStatus"].AsBsonArray;
				GymEquipmentStatusData [] gymEquipmentStatusArray = new GymEquipmentStatusData[testEquipmentStatusArray.Count];

				for (int j = 0; j < testEquipmentStatusArray.Count; j++) {
					GymEquipmentStatusData gymEquipmentStatusData = new GymEquipmentStatusData ();
					gymEquipmentStatusData.SetStatusData (testEquipmentStatusArray [j].AsBsonDocument);

					gymEquipmentStatusArray [j] = gymEquipmentStatusData;
				}

				if (!instance.gymEquipmentStatus.ContainsKey (gymEquipmentData [i] ["ID"].AsInt32)) {
					instance.gymEquipmentStatus.Add (gymEquipmentData [i] ["ID"].AsInt32, gymEquipmentStatusArray);
				}

				if (!instance.gymEquipmentTimeCost.ContainsKey (gymEquipmentData [i] ["ID"].AsInt32)) {
					instance.gymEquipmentTimeCost.Add (gymEquipmentData [i] ["ID"].AsInt32, gymEquipmentData[i]["TimeCost"].AsInt32);
				}
			}
		}

		/// <summary>
		/// Gets the gym room count.
		/// </summary>
		/// <returns>The gym room count.</returns>
		/// <param name="gymLevel">Gym level.</param>
		public static int GetGymRoomCount(int gymLevel)
		{
			// Each entry in gymLevelRequirement that gymLevel meets adds one room to the base
			// count. Example: base 2 with requirements [3, 5, 8] at gym level 5 gives 2 + 2 = 4.
			int result = instance.gymRoom.baseRoomCount;

			for (int i = 0; i < instance.gymRoom.gymLevelRequirement.Length; i++)
			{
				if (gymLevel >= instance.gymRoom.gymLevelRequirement [i]) result += 1;
			}

			return result;
		}

		/// <summary>
		/// Gets the gym status.
		/// </summary>
		/// <returns>The gym status.</returns>
		/// <param name="gymLevel">Gym level.</param>
		public static GymStatusData GetGymStatus(int gymLevel)
		{
			// Gym level 2 maps to index 0, so level L reads entry L - 2. A level below 2, or one
			// past the loaded count, throws IndexOutOfRangeException.
			return instance.gymStatus [gymLevel - 2];
		}

		/// <summary>
		/// Gets the equipment time cost.
		/// </summary>
		/// <returns>The equipment time cost.</returns>
		/// <param name="equipmentID">Equipment I.</param>
		public static int GetEquipmentTimeCost(int equipmentID)
		{
			// Throws KeyNotFoundException for an ID that was not in "EquipmentData".
			return instance.gymEquipmentTimeCost [equipmentID];
		}

		/// <summary>
		/// Gets the equipment status.
		/// </summary>
		/// <returns>The equipment status.</returns>
		/// <param name="equipmentID">Equipment I.</param>
		/// <param name="equipmentLevel">Equipment level.</param>
		public static GymEquipmentStatusData GetEquipmentStatus(int equipmentID, int equipmentLevel)
		{
			// equipmentLevel is an array index into "EquipmentStatus", not the stored level field.
			return instance.gymEquipmentStatus [equipmentID] [equipmentLevel];
		}

		/// <summary>
		/// Gets the all equipment status.
		/// </summary>
		/// <returns>The all equipment status.</returns>
		/// <param name="gymLevel">Gym level.</param>
		public static Dictionary<int, GymEquipmentStatusData> GetAllEquipmentStatus(int gymLevel)
		{
			// For each equipment, picks the highest status whose gymLevelRequirement is not above
			// gymLevel. This assumes the status arrays are ordered by ascending requirement.
			// Example: requirements [1, 3, 5] give index 1 at gym level 4, index 2 at level 6, and
			// a zeroed status at level 0. An equipment with an empty status array gets no entry.
			Dictionary<int,GymEquipmentStatusData> result = new Dictionary<int, GymEquipmentStatusData> ();

			foreach (KeyValuePair<int, GymEquipmentStatusData[]> iteratingEquipmentStatus in instance.gymEquipmentStatus)
			{
				for (int i = 0; i < iteratingEquipmentStatus.Value.Length; i++)
				{
					//select index greater than gym level, or if the iteration already reach the largest index, choose the largest index
					if (iteratingEquipmentStatus.Value [i].gymLevelRequirement >= gymLevel || i == iteratingEquipmentStatus.Value.Length - 1) {
						//if index reach a greater gym level than the current gym level, 
						//choose the index below the current iterated index or index 0
						if (i > 0) {
							// This branch is also reached on the last index when every requirement
							// is below gymLevel, so the top status is kept.
							if (iteratingEquipmentStatus.Value [i].gymLevelRequirement <= gymLevel) {
								result.Add (iteratingEquipmentStatus.Key, iteratingEquipmentStatus.Value [i]);
							}
							else {
								result.Add (iteratingEquipmentStatus.Key, iteratingEquipmentStatus.Value [i - 1]);
							}
						}
						//if index already 0, set it as our current index
						else {
							if (iteratingEquipmentStatus.Value [i].gymLevelRequirement <= gymLevel)
							{
								result.Add (iteratingEquipmentStatus.Key, iteratingEquipmentStatus.Value [i]);
							}
							else {
								//this happens when current gym level is below 1
								GymEquipmentStatusData gymEquipmentData = new GymEquipmentStatusData ();
								// A fresh zeroed object, not shared with the stored data, so
								// callers can change it.
								gymEquipmentData.SetZeroStatus ();

								result.Add (iteratingEquipmentStatus.Key, gymEquipmentData);
							}
						}

						//break it since we already proccessed it
						break;
					}
				}
			}

			return result;
		}
	}

	//data for gym rule status
	public class GymStatusData
	{
		public int cost;
		public string gainType;
		public int gain;

		//gets the gym status
		public void SetStatusData(BsonDocument data)
		{
			cost = data ["Cost"].AsInt32;
			gainType = data ["GainType"].AsString;
			gain = data ["Gain"].AsInt32;
		}
	}

	//data for gym room
	public class GymRoomData
	{
		public int baseRoomCount;
		public int[] gymLevelRequirement;

		//get the gym room data
		public void SetRoomData(BsonDocument data)
		{
			baseRoomCount = data ["BaseRoomCount"].AsInt32;

			BsonArray gymLevelReqArray = data ["GymLevelRequirement"].AsBsonArray;
			gymLevelRequirement = new int[gymLevelReqArray.Count];
			for (int i = 0; i < gymLevelRequirement.Length; i++)
			{
				gymLevelRequirement [i] = gymLevelReqArray [i].AsInt32;
			}
		}
	}

	//data for gym equipment status
	public class GymEquipmentStatusData
	{
		public int level;
		public int gymLevelRequirement;
		public int minExperienceGain;
		public int maxExperienceGain;

		//set the equipment data
		public void SetStatusData(BsonDocument data)
		{
			level = data ["Level"].AsInt32;
			gymLevelRequirement = data ["GymLevelRequirement"].AsInt32;
			minExperienceGain = data ["MinExperienceGain"].AsInt32;
			maxExperienceGain = data ["MaxExperienceGain"].AsInt32;
		}

		public void SetZeroStatus()
		{
			level = 0;
			gymLevelRequirement = 0;
			minExperienceGain = 0;
			maxExperienceGain = 0;
		}
	}
}
