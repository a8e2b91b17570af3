namespace JalnoVik.Data {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using MongoDB.Bson;

	/// <summary>
	/// Resource source data.
	/// </summary>
	public class ResourceSourceData {

		/// <summary>
		/// Set only by SetupSourceData; the static getters throw NullReferenceException before the
		/// first load.
		/// </summary>
		private static ResourceSourceData instance;

		public static ResourceSourceData Instance {
			get {
				return instance;
			}
		}

		private Dictionary<int, int> conquestExperienceList = new Dictionary<int, int>();
		private Dictionary<int, int> conquestMoneyList = new Dictionary<int, int>();

		/// <summary>
		/// Setups the source data.
		/// </summary>
		/// <param name="conquestData">Conquest data.</param>
		public static void SetupSourceData(BsonDocument conquestData)
		{
			if (instance == null) instance = new ResourceSourceData ();

			for (int i = 0; i < conquestData ["ConquestSourceData"].AsBsonArray.Count; i++)
			{
				// The first entry for a ConquestID wins. Duplicates and repeated loads leave the
				// existing experience and money values unchanged.
				if (!instance.conquestExperienceList.ContainsKey (conquestData ["ConquestSourceData"] [i] ["ConquestID"].AsInt32))
				{
					instance.conquestExperienceList.Add (conquestData ["ConquestSourceData"] [i] ["ConquestID"].AsInt32, conquestData ["ConquestSourceData"] [i] ["ExperienceGained"].AsInt32);
				}

				if (!instance.conquestMoneyList.ContainsKey (conquestData ["ConquestSourceData"] [i] ["ConquestID"].AsInt32))
				{
					instance.conquestMoneyList.Add (conquestData ["ConquestSourceData"] [i] ["ConquestID"].AsInt32, conquestData ["ConquestSourceData"] [i] ["MoneyGained"].AsInt32);
				}
			}
		}

		public static Dictionary<int,int> GetConquestExperienceList()
		{
			// Returns the live dictionary, not a copy, so a caller that changes it changes what
			// the lookups below return.
			return instance.conquestExperienceList;
		}

		public static Dictionary<int,int> GetConquestMoneyList()
		{
			return instance.conquestMoneyList;
		}

		/// <summary>
		/// Gets the conquest experience gain.
		/// </summary>
		/// <returns>The conquest experience gain.</returns>
		/// <param name="conquestID">Conquest I.</param>
		public static int GetConquestExperienceGain(int conquestID)
		{
			// Throws KeyNotFoundException for a conquest absent from "ConquestSourceData".
			return instance.conquestExperienceList [conquestID];
		}

		/// <summary>
		/// Gets the conquest money gain.
		/// </summary>
		/// <returns>The conquest money gain.</returns>
		/// <param name="conquestID">Conquest I.</param>
		public static int GetConquestMoneyGain(int conquestID)
		{
			return instance.conquestMoneyList [conquestID];
		}
	}

	/// <summary>
	/// Resource store data.
	/// </summary>
	public class ResourceStoreData {

		public Dictionary<string, ResourceGoodsDetail> storeGoodsListData = new Dictionary<string, ResourceGoodsDetail>();

		/// <summary>
		/// Set only by SetResourceStoreData; GetGoodsData throws NullReferenceException before the
		/// first load.
		/// </summary>
		private static ResourceStoreData instance;

		public static ResourceStoreData Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Sets the resource store data.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void SetResourceStoreData(BsonDocument data)
		{
			if (instance == null) instance = new ResourceStoreData ();

			int experienceStoreListCount = data ["ResourceStoreData"].AsBsonArray.Count;

			for (int i = 0; i < experienceStoreListCount; i++)
			{
				BsonDocument tempGoodsData = data ["ResourceStoreData"] [i].AsBsonDocument;
				string goodsID = tempGoodsData ["GoodsID"].AsString;

				// A repeated GoodsID reuses the same ResourceGoodsDetail and overwrites it, so the
				// last entry wins.
				if (!instance.storeGoodsListData.ContainsKey (goodsID))
				{
					instance.storeGoodsListData.Add (goodsID, new ResourceGoodsDetail ());
				}

				instance.storeGoodsListData [goodsID].SetGoodsData (tempGoodsData);
			}
		}

		/// <summary>
		/// Gets the goods data.
		/// </summary>
		/// <returns>The goods data.</returns>
		/// <param name="goodsID">Goods I.</param>
		public static ResourceGoodsDetail GetGoodsData(string goodsID)
		{
			// Throws KeyNotFoundException for a GoodsID that was never loaded.
			return instance.storeGoodsListData [goodsID];
		}
	}

	/// <summary>
	/// Resource goods detail.
	/// </summary>
	public class ResourceGoodsDetail
	{
		public string goodsID;
		public string goodsName;

		public void SetGoodsData(BsonDocument data)
		{
			goodsID = data ["GoodsID"].AsString;

			goodsName = data ["GoodsName"].AsString;
		}
	}
}
