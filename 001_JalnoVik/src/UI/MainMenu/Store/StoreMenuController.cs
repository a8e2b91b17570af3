/*
 * Loads the store's avatar goods from the server at most once per calendar day and shows the store
 * on its main tab. ShowMenu checks the cached load date. If that date is not today, it sends a GET
 * request instead, and StoreDataCallback parses the reply into set and part goods arrays, passes
 * them to the UI controller and calls ShowMenu again, which now passes the check. A failed reply
 * leaves the date unchanged and shows an error popup, so the next ShowMenu retries. While input is
 * accepted, store button events switch between the three tabs.
 */
using System;
using UnityEngine;
using MongoDB.Bson;
using CyroNix.UI;
using CyroNix.Utility;
using CyroNix.Networking;
using JalnoVik.Data;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.Store
{
	public class StoreMenuController : BaseMenuController
	{
		private	StoreMenuUIController	storeMenuUIController;
		private	DateTime				dataDateTime;
		private	AvatarSetGoodsData[]	avatarSetData;
		private	AvatarPartGoodsData[]	avatarPartData;

		public	 StoreMenuController()
		{
		}

		/// <summary>
		/// storeMenuUIController is assigned only here, so ShowMenu, the callback and the input
		/// methods depend on this having run first; the isInitialized guard keeps the listener from
		/// being added twice.
		/// </summary>
		public override void InitializeController()
		{
			if(isInitialized == false)
			{
				base.InitializeController();

				// The serialized UI controller must really be a StoreMenuUIController, because the
				// as-cast yields null otherwise and the next line would fail.
				storeMenuUIController = menuUIController as StoreMenuUIController;
				storeMenuUIController.Initialize();

				Messenger.AddListener<ButtonHandler, ButtonState>("StoreButtonEvent", StoreButtonEventHandler);
			}
		}

		/// <summary>
		/// Removes the subscription added in InitializeController so the handler is not left
		/// registered after this object is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("StoreButtonEvent", StoreButtonEventHandler);
		}

		public override void ShowMenu()
		{
			// Only the calendar day counts: data fetched at 23:50 is stale if the menu is reopened
			// at 00:05 the next day.
			if(IsStoreDataValid(DateTime.Now) == true)
			{
				storeMenuUIController.SetStoreTab(0);
				base.ShowMenu();
			}
			else
			{
				HttpNetwork.Get(ServerUrls.GetUrl("/api/store/avatar-data"), StoreDataCallback);
			}
		}

		public override void ActivateInput()
		{
			base.ActivateInput();
			
			storeMenuUIController.ActivateInput();
		}

		public override void DeactivateInput()
		{
			base.DeactivateInput();
			
			storeMenuUIController.DeactivateInput();
		}

		/// <summary>
		/// Returns true only if data has been loaded (dataDateTime is still DateTime.MinValue
		/// before the first successful load) and that load happened on the same date as the given
		/// time.
		/// </summary>
		private bool IsStoreDataValid(DateTime dateTime)
		{
			if(dataDateTime != DateTime.MinValue)
			{
				if(dataDateTime.Date == dateTime.Date)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		private void StoreDataCallback(BsonDocument data)
		{
			if(data["Result"].AsBoolean == true)
			{
				// The date is set before ShowMenu is called at the end, so that call shows the
				// menu rather than requesting the data again.
				dataDateTime = DateTime.Now;

				BsonArray avatarSetArray = data["AvatarSetData"].AsBsonArray;
				avatarSetData = new AvatarSetGoodsData[avatarSetArray.Count];
				for(int i = 0; i < avatarSetArray.Count; i++)
				{
					avatarSetData[i] = new AvatarSetGoodsData();
					avatarSetData[i].SetGoodsData(avatarSetArray[i].AsBsonDocument);
				}

				BsonArray avatarArray = data["AvatarData"].AsBsonArray;
				avatarPartData = new AvatarPartGoodsData[avatarArray.Count];
				for(int i = 0; i < avatarArray.Count; i++)
				{
					avatarPartData[i] = new AvatarPartGoodsData();
					avatarPartData[i].SetGoodsData(avatarArray[i].AsBsonDocument);
				}

				storeMenuUIController.SetupMainStoreData(avatarSetData);
				storeMenuUIController.SetupAvatarStoreData(avatarPartData);

				ShowMenu();
			}
			else
			{
				// Uses the server's ErrorMessage when the reply has one, otherwise a generic text.
				string errorMessage = string.Empty;
				if(data.Contains("ErrorMessage") == true)
				{
					errorMessage = data["ErrorMessage"].AsString;
				}
				else
				{
					errorMessage = "Network Error";
				}
				
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(errorMessage, null, null, PopupEffect.Elastic, PopupEffect.Elastic);
				Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
			}
		}

		/// <summary>
		/// Maps button names to tab indices 0, 1 and 2; other names and any event that arrives
		/// while AcceptInput is false are ignored.
		/// </summary>
		private void StoreButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState) 
		{
			if(AcceptInput == true)
			{
				if(buttonObject.name == "StoreMainButton")
				{
					storeMenuUIController.SetStoreTab(0);
				}
				else if(buttonObject.name == "StoreCostumeButton")
				{
					storeMenuUIController.SetStoreTab(1);
				}
				else if(buttonObject.name == "StoreRecruitButton")
				{
					storeMenuUIController.SetStoreTab(2);
				}
			}
		}
	}

	/// <summary>
	/// Holds the fields shared by both goods kinds, filled by the subclasses' SetGoodsData from the
	/// server's goods documents.
	/// </summary>
	public class GoodsData
	{
		public string	goodsID;
		public int		priceType;
		public int		price;

		public GoodsData()
		{
		}
	}

	public class AvatarSetGoodsData : GoodsData
	{
		public AvatarSetDetail	avatarSetDetail;

		public AvatarSetGoodsData()
		{
		}

		/// <summary>
		/// goodsID must be assigned before the detail lookup, which uses it as the key.
		/// </summary>
		public void SetGoodsData(BsonDocument data)
		{
			goodsID		= data["AvatarID"].AsString;
			avatarSetDetail	= AvatarData.GetAvatarSetData(goodsID);
			priceType	= data["AvatarPriceType"].AsInt32;
			price		= data["AvatarPrice"].AsInt32;
		}
	}

	public class AvatarPartGoodsData : GoodsData
	{
		public AvatarDetail	avatarDetail;

		public AvatarPartGoodsData()
		{
		}

		public void SetGoodsData(BsonDocument data)
		{
			goodsID		= data["AvatarID"].AsString;
			avatarDetail	= AvatarData.GetAvatarData(goodsID);
			priceType	= data["AvatarPriceType"].AsInt32;
			price		= data["AvatarPrice"].AsInt32;
		}
	}
}
