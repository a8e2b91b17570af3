/*
 * Loads lootbox store goods from a BSON document into a static instance that is created on the
 * first load, and looks goods up by ID. SetLootboxStoreData must run before GetGoodsData, because
 * the static instance stays null until then. A later load refreshes existing entries in place and
 * adds new IDs, and entries missing from it are kept.
 */
namespace JalnoVik.Data {
	using System.Collections.Generic;
	using MongoDB.Bson;
	using JalnoVik.UI.MainMenu.Store;

	/// <summary>
	/// Lootbox data.
	/// </summary>
	public class LootboxStoreData {

		public Dictionary<string, LootboxGoodsData> storeGoodsListData = new Dictionary<string, LootboxGoodsData>();

		private static LootboxStoreData instance;

		public static LootboxStoreData Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Sets the lootbox data.
		/// </summary>
		/// <param name="data">Data.</param>
		public static void SetLootboxStoreData(BsonDocument data)
		{
			if (instance == null) instance = new LootboxStoreData ();

			int lootboxStoreListCount = data ["LootboxStoreData"].AsBsonArray.Count;

			for (int i = 0; i < lootboxStoreListCount; i++)
			{
				BsonDocument tempGoodsData = data ["LootboxStoreData"] [i].AsBsonDocument;
				string goodsID = tempGoodsData ["GoodsID"].AsString;

				// Reusing the existing object means any reference already handed out by
				// GetGoodsData sees the refreshed values.
				if (!instance.storeGoodsListData.ContainsKey (goodsID))
				{
					instance.storeGoodsListData.Add (goodsID, new LootboxGoodsData ());
				}

				instance.storeGoodsListData [goodsID].SetGoodsData (tempGoodsData);
			}
		}

		/// <summary>
		/// Gets the goods data.
		/// </summary>
		/// <returns>The goods data.</returns>
		/// <param name="goodsID">Goods I.</param>
		public static LootboxGoodsData GetGoodsData(string goodsID)
		{
			// An unknown goods ID makes the dictionary indexer throw KeyNotFoundException.
			return instance.storeGoodsListData [goodsID];
		}
	}

	/// <summary>
	/// Lootbox goods data.
	/// </summary>
	public class LootboxGoodsData : GoodsData
	{
		public string goodsName;

		public void SetGoodsData(BsonDocument data)
		{
			// goodsID, priceType and price are not declared here, so they come from the GoodsData
			// base class.
			goodsID = data ["GoodsID"].AsString;
			goodsName = data ["GoodsName"].AsString;
			priceType = data ["GoodsPriceType"].AsInt32;
			price = data ["GoodsPrice"].AsInt32;
		}
	}
}
