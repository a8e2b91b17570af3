/*
 * Inventory tab. ShowMenu reloads the owned item list from PlayerData into the UI. Tapping an item
 * while input is accepted blocks main menu input and opens a use-item popup. Confirming posts the
 * item ID to the server behind a loading screen. On success one unit is used locally, the list is
 * redrawn and the item's effect is applied by its effect type; on failure an error popup appears.
 * Cancelling the popup or closing the error re-enables main menu input.
 */
using System.Collections.Generic;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using Assets.Script.JalnoVik;
using JalnoVik.Data;
using JalnoVik.Gacha;
using MongoDB.Bson;

namespace JalnoVik.UI.MainMenu.Profile 
{
	public class InventoryTabController : BaseTabController
	{
		private InventoryTabUIController inventoryTabUIController;
		private List<OwnedItem> listOfOwnedItem;
		/// <summary>
		/// Item from the last tap; UseItemCallback and UseItemDataCallback read it after the popup
		/// and the server round trip.
		/// </summary>
		private OwnedItem selectedItem;

		public override void InitializeController()
		{
			if(!isInitialized)
			{
				base.InitializeController();
				inventoryTabUIController = tabUIController as InventoryTabUIController;
				inventoryTabUIController.Initialize();
				Messenger.AddListener<ButtonHandler, ButtonState, InventoryBox>("InventoryItemButtonEvent", SelectItemMenuButtonEventHandler);
			}
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState, InventoryBox>("InventoryItemButtonEvent", SelectItemMenuButtonEventHandler);
		}
		
		public override void ShowMenu()
		{
			listOfOwnedItem = PlayerData.Inventory.GetItemList();
			inventoryTabUIController.ShowMenu(listOfOwnedItem);
		}

		private void SelectItemMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, InventoryBox inventoryBox)
		{
			if(AcceptInput)
			{
				Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
				selectedItem = inventoryBox.itemData;
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(
					string.Empty,
					UseItemCallback,
					delegate {
						Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic
				);

				
				inventoryTabUIController.ShowUseItemPopup(selectedItem.itemDetail, popupDetail);
			}
		}
		
		private void UseItemCallback()
		{
			Messenger.Broadcast("ShowLoadingEvent", "Using item");
			var requestData = new BsonDocument();
			requestData["ItemID"] = selectedItem.itemID;
			HttpNetwork.Post(
				ServerUrls.GetUrl("/api/item/use"), requestData, UseItemDataCallback
			);
		}

		private void UseItemDataCallback(BsonDocument data)
		{
			
			if(data["Result"].AsBoolean)
			{
				// Local state changes by one unit, and only after the server confirms.
				PlayerData.UseConsumableItem(selectedItem.itemID, 1);
				ShowMenu();
				Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
				if(selectedItem.itemDetail.itemEffectType == "energy")
				{
					// Energy items add itemEffectValue to the player's energy and broadcast
					// "Reset" to the header.
					PlayerData.AddResources(ResourceType.Energy, selectedItem.itemDetail.itemEffectValue);
					Messenger.Broadcast("HeaderEvent", "Reset");
				}
				else if(selectedItem.itemDetail.itemEffectType == "boost")
				{
					BoostDetail boostDetail = new BoostDetail();
					boostDetail.SetBoostDetail(selectedItem.itemDetail);
					PlayerData.AddBoost(boostDetail);
				}
				else if(selectedItem.itemDetail.itemEffectType == "gachaAthlete")
				{
					// Each unit in GachaResult is added to the player and collected; then the main
					// menu is turned off and the gacha sequence plays those units.
					BsonArray unitArray = data["GachaResult"].AsBsonArray;
					List<UnitData> gachaUnit = new List<UnitData>();
					for(int i = 0; i < unitArray.Count; i++)
					{
						var unitData = new UnitData();
						unitData.SetUnitData(unitArray[i].AsBsonDocument);
						PlayerData.AddUnit(unitData);
						gachaUnit.Add(unitData);
					}
					
					Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenu");
					GachaManager.StartGachaSequence(gachaUnit);
				}
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(
					data["ErrorMessage"].AsString, null, delegate 
					{
						Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic
				);
				Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
			// Runs on both branches to close the loading screen opened in UseItemCallback.
			Messenger.Broadcast("HideLoadingEvent");
		}
	}
}
