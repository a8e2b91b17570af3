namespace JalnoVik.Data {

	using UnityEngine;
	using System.Collections;
	using System;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using MongoDB.Bson;

	/// <summary>
	/// Item.
	/// </summary>
	public class ItemData {

		/// <summary>
		/// Set only by SetItemData; the static getters throw NullReferenceException before the
		/// first load.
		/// </summary>
		private static ItemData instance;
		public static ItemData Instance {
			get {
				return instance;
			}
		}

		public Dictionary<string, ItemDetail> itemListData = new Dictionary<string, ItemDetail>();

		/// <summary>
		/// Sets the item data.
		/// 
		/// Setup all item data from the database
		/// </summary>
		/// <param name="data">Data.</param>
		public static void SetItemData(BsonDocument data)
		{
			if (instance == null) instance = new ItemData ();

			int itemListCount = data ["ItemData"].AsBsonArray.Count;

			for (int i = 0; i < itemListCount; i++)
			{
				var tempItemData = data ["ItemData"] [i].AsBsonDocument;
				string itemID = tempItemData ["ItemID"].AsString;

				// A repeated ItemID reuses the existing ItemDetail and overwrites it, so the last
				// entry in the data wins and references held elsewhere see the new values.
				if (!instance.itemListData.ContainsKey (itemID))
				{
					instance.itemListData.Add (itemID, new ItemDetail ());
				}

				instance.itemListData [itemID].SetItemDetail (tempItemData);
			}
		}

		/// <summary>
		/// Gets the item data.
		/// </summary>
		/// <returns>The item data.</returns>
		/// <param name="itemID">Item I.</param>
		public static ItemDetail GetItemData(string itemID)
		{
			// Throws KeyNotFoundException for an unknown ID. OwnedItem relies on this lookup, so
			// items must load before owned items.
			return instance.itemListData [itemID];
		}

		public static string GetExpBookID(int sportID, BookSize bookSize)
		{
			// Example: sportID 10 with book size value 0 gives "ITE" + 10 + 10 = "ITE1010".
			// sportID 20 with value 1 gives "ITE" + 11 + 20 = "ITE1120". The middle part is a
			// float, so only a sportID that is a multiple of 10 prints it as a whole number.
			return "ITE" + (10 + ((sportID / 10f) - 1f)) + (((int)bookSize + 1) * 10);
		}

		/// <summary>
		/// Gets the exp book detail.
		/// </summary>
		/// <returns>The exp book detail.</returns>
		/// <param name="sportID">Sport I.</param>
		/// <param name="bookSize">Book size.</param>
		public static ItemDetail GetExpBookDetail(int sportID, BookSize bookSize)
		{
			return instance.itemListData [GetExpBookID(sportID, bookSize)];
		}
	}

	//item detail
	[Serializable]
	public class ItemDetail {

		public string itemID;
		public string itemName;
		public string itemDescription;

		public string itemEffectType;
		public string itemEffectName;
		public int itemEffectValue;
		public int itemEffectDuration;

		//set every item detail from one data from database
		public void SetItemDetail(BsonDocument data)
		{
			itemID = data ["ItemID"].AsString;
			itemName = data ["ItemName"].AsString;
			itemDescription = data ["ItemDescription"].AsString;

			itemEffectType = data ["ItemEffectType"].AsString;
			itemEffectName = data ["ItemEffectName"].AsString;
			itemEffectValue = data ["ItemEffectValue"].AsInt32;
			itemEffectDuration = data ["ItemEffectDuration"].AsInt32;
		}
	}

	//owned item in our instance
	public class OwnedItem {

		public string itemID;
		public int quantity;

		public ItemDetail itemDetail;

		//setup from data from server
		public void SetOwnedItem(BsonDocument data)
		{
			itemID = data ["ItemID"].AsString;
			quantity = data ["ItemQuantity"].AsInt32;

			// Needs ItemData already loaded and holding this ID, otherwise it throws.
			itemDetail = ItemData.GetItemData (itemID);
		}

		//setup from user defined params
		public void SetOwnedItem(string _itemID, int _quantity)
		{
			itemID = _itemID;
			quantity = _quantity;

			itemDetail = ItemData.GetItemData (itemID);
		}
	}

	//custom sorter to sort item by id
	public class OwnedItem_SortByID : IComparer<OwnedItem> {

		public int Compare (OwnedItem x, OwnedItem y)
		{
			// Ordinal ordering is not guaranteed; String.Compare uses the current culture. A null
			// itemID sorts first.
			return String.Compare (x.itemID, y.itemID);
		}
	}
}
