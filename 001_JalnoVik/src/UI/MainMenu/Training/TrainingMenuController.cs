/*
 * Handles the training menu's button events. InitializeController registers three Messenger
 * listeners and OnDestroy removes them. A sport button records the sport ID and opens the
 * selection popup with main-menu input off. The manual and auto buttons check energy against
 * TrainingData costs, post the sport (and book size for auto) to the server and show loading.
 * Their callbacks spend energy only when Result is true, then start a training game or show the
 * won experience book, and otherwise show the server's error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using CyroNix.Utility;
using CyroNix.UI;
using CyroNix.Networking;

using MongoDB.Bson;

using Assets.Script.JalnoVik;
using JalnoVik.Data;
using JalnoVik.Game;

using MenuUIController = JalnoVik.UI.MainMenu.Training.TrainingMenuUIController;

namespace JalnoVik.UI.MainMenu.Training
{
	public class TrainingMenuController : BaseMenuController
	{
		private MenuUIController trainingMenuUIController;

		/// <summary>
		/// Set by the sport button handler and read by both training requests and their callbacks;
		/// it keeps its last value until another sport is chosen.
		/// </summary>
		private int selectedSportID;

		/// <summary>
		/// BookSize of the requested auto training, or -1 when the button's parent name matches
		/// none; the callback reads it to charge the same cost that was checked.
		/// </summary>
		private int autoTrainingType;

		public override void InitializeController()
		{
			// Listeners are registered only while isInitialized is false.
			if(!isInitialized)
			{
				base.InitializeController ();

				// The as-cast yields null unless menuUIController is a TrainingMenuUIController,
				// in which case the Initialize call throws.
				trainingMenuUIController = menuUIController as MenuUIController;
				trainingMenuUIController.Initialize ();

				Messenger.AddListener<ButtonHandler, ButtonState, int>("TrainingSportButtonEvent", TrainingSportButtonEventHandler); 

				Messenger.AddListener<ButtonHandler, ButtonState>("TrainingManualButtonEvent", TrainingManualEventHandler); 

				Messenger.AddListener<ButtonHandler, ButtonState>("TrainingAutoButtonEvent", TrainingAutoEventHandler); 
			}
		}

		private void OnDestroy ()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState, int>("TrainingSportButtonEvent", TrainingSportButtonEventHandler);

			Messenger.RemoveListener<ButtonHandler, ButtonState>("TrainingManualButtonEvent", TrainingManualEventHandler); 

			Messenger.RemoveListener<ButtonHandler, ButtonState>("TrainingAutoButtonEvent", TrainingAutoEventHandler); 
		}

		private void TrainingSportButtonEventHandler (ButtonHandler buttonObject, ButtonState buttonState, int sportID)
		{
			// Events arriving while AcceptInput is false are dropped without changing the selected
			// sport.
			if(AcceptInput)
			{
				selectedSportID = sportID;

				PopupDetail popupDetail = new PopupDetail ();
				popupDetail.SetPopupDetail (string.Empty, null, () => { 
					Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);

				trainingMenuUIController.ShowTrainingSelectionPopup (popupDetail, selectedSportID);

				// Main-menu input stays off until the selection popup's callback broadcasts
				// ActivateMainMenuInput.
				Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
			}
		}

		private void TrainingManualEventHandler (ButtonHandler buttonObject, ButtonState buttonState)
		{
			//Check if player has enough energy for training
			if(PlayerData.Energy >= TrainingData.ManualTrainingCost)
			{
				//Send Training Info to Server
				BsonDocument postData = new BsonDocument();
				// Only the sport ID is posted; energy is not spent until the server answers with
				// success.
				postData["SportID"] = selectedSportID;
				HttpNetwork.Post (ServerUrls.GetUrl ("/api/training/participate"), postData, TrainingManualDataCallback);

				Messenger.Broadcast<string>("ShowLoadingEvent", "Loading Game...");
			}
			else
			{
                PopupDetail popupDetail = new PopupDetail ();
                popupDetail.SetPopupDetail("Train", null, () => {
					Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<string, PopupDetail> ("ShowInsufficientResourcePopupEvent", "Energy", popupDetail);

				// With too little energy the selection popup is hidden, and the
				// insufficient-resource popup's callback restores main-menu input.
				trainingMenuUIController.HideTrainingSelectionPopup ();
			}
		}

		private void TrainingManualDataCallback (BsonDocument data)
		{
			// Energy is deducted locally only after the server accepts, so a refused request costs
			// nothing.
			if (data ["Result"].AsBoolean) 
			{
				PlayerData.ExpendResources(ResourceType.Energy, TrainingData.ManualTrainingCost);

				Messenger.Broadcast<string>("HeaderEvent", "Reset");

				// Game type and sport must be set before StartLoadGame; the sport ID is cast
				// straight to Sport, so it must be one of that enum's values.
				GameManager.GameType = GameType.Training;
				GameManager.SportType = (Sport)selectedSportID;
				GameManager.StartLoadGame();
			}
			else
			{
                // Input is turned off while the error popup shows, and its callback turns it back
                // on.
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                PopupDetail popupDetail = new PopupDetail ();
                popupDetail.SetPopupDetail(
                    data["ErrorMessage"].AsString,
                    null,
                    () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); },
                    PopupEffect.Elastic,
                    PopupEffect.Elastic
                );
                Messenger.Broadcast<PopupDetail> ("ShowPopupEvent", popupDetail);
			}

			// The loading overlay shown with the request is hidden for both outcomes.
			Messenger.Broadcast("HideLoadingEvent");
		}

		private void TrainingAutoEventHandler (ButtonHandler buttonObject, ButtonState buttonState)
		{
			autoTrainingType = -1;
			// The book size comes from the name of the button's parent object, so the three
			// auto-training objects must keep these exact names.
			if (buttonObject.transform.parent.name == "SmallTrainingAuto")
			{
				autoTrainingType = (int)BookSize.Small;
			}
			else if (buttonObject.transform.parent.name == "MediumTrainingAuto")
			{
				autoTrainingType = (int)BookSize.Medium;
			}
			else if (buttonObject.transform.parent.name == "LargeTrainingAuto")
			{
				autoTrainingType = (int)BookSize.Large;
			}

			//Check if energy is enough
			if (PlayerData.Energy >= TrainingData.AutoTrainingCost[autoTrainingType])
			{
				//Call to server to start auto training
				BsonDocument postData = new BsonDocument();
				postData["SportID"] = selectedSportID;
				postData["TrainingType"] = autoTrainingType;
				HttpNetwork.Post (ServerUrls.GetUrl ("/api/training/participate-auto"), postData, TrainingAutoDataCallback);

				Messenger.Broadcast<string>("ShowLoadingEvent", "Loading...");
			}
			else
			{
                PopupDetail popupDetail = new PopupDetail ();
                popupDetail.SetPopupDetail("Train", null, () => {
					Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				Messenger.Broadcast<string, PopupDetail> ("ShowInsufficientResourcePopupEvent", "Energy", popupDetail);

				trainingMenuUIController.HideTrainingSelectionPopup ();
			}
		}

		private void TrainingAutoDataCallback (BsonDocument data)
		{
			if (data ["Result"].AsBoolean) 
			{
				PlayerData.ExpendResources(ResourceType.Energy, TrainingData.AutoTrainingCost[autoTrainingType]);

				Messenger.Broadcast<string>("HeaderEvent", "Reset");

				// The reward is the experience book for the chosen sport and size. It is added to
				// the inventory only inside the popup's callback, so the item is granted when that
				// callback runs.
				ItemDetail itemDetail = ItemData.GetExpBookDetail (selectedSportID, (BookSize)autoTrainingType);

				PopupDetail popupDetail = new PopupDetail ();
				popupDetail.SetPopupDetail (string.Empty, null, () => {
					PlayerData.AddItem (itemDetail, 1);
					Messenger.Broadcast<string> ("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);

				trainingMenuUIController.ShowTrainingAutoResultPopup (popupDetail, itemDetail);
			}
			else
			{
                PopupDetail popupDetail = new PopupDetail ();
                popupDetail.SetPopupDetail(
                    data["ErrorMessage"].AsString,
                    null,
                    () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); },
                    PopupEffect.Elastic,
                    PopupEffect.Elastic
                );
                Messenger.Broadcast<PopupDetail> ("ShowPopupEvent", popupDetail);
			}

			Messenger.Broadcast("HideLoadingEvent");
		}
	}
}
