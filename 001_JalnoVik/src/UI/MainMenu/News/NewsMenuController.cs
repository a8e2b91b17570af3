/*
 * Controls the news menu. Showing it requests the news list from the server with input off. A
 * successful reply activates the object, builds the tabs through NewsMenuUIController and turns
 * input back on. A failed reply broadcasts an error popup whose close loads the login scene. Tab
 * and news button events are handled only while AcceptInput is true, and the news button loads the
 * QR scene additively only while tab "NWS0001" is selected. Listeners are added once in
 * InitializeController and removed in OnDestroy.
 */
using System;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using Assets.Script.JalnoVik;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalnoVik.UI.MainMenu.News 
{
	public class NewsMenuController : BaseMenuController
	{
		private NewsMenuUIController newsMenuUIController;

		public override void InitializeController()
		{
			if(!isInitialized)
			{
				base.InitializeController();
				newsMenuUIController = menuUIController as NewsMenuUIController;
				newsMenuUIController.Initialize();
				Messenger.AddListener<ButtonHandler, ButtonState>("NewsTabButtonEvent", NewsTabButtonEventHandler);
				Messenger.AddListener<ButtonHandler, ButtonState>("NewsButtonEvent", NewsButtonEventHandler);
			}
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("NewsTabButtonEvent", NewsTabButtonEventHandler);
			Messenger.RemoveListener<ButtonHandler, ButtonState>("NewsButtonEvent", NewsButtonEventHandler);
		}

		public override void ShowMenu()
		{
			// The request is sent before base.ShowMenu and DeactivateInput, and input stays off
			// until NewsDataCallback succeeds.
			HttpNetwork.Get(ServerUrls.GetUrl("/api/news"), NewsDataCallback);
			base.ShowMenu();
			DeactivateInput();
		}
		
		public override void ActivateInput()
		{	
			base.ActivateInput();
			newsMenuUIController.ActivateInput();
		}

		public override void DeactivateInput()
		{	
			base.DeactivateInput();
			newsMenuUIController.DeactivateInput();
		}

		private void NewsDataCallback(BsonDocument data)
		{
			if(data["Result"].AsBoolean)
			{
				gameObject.SetActive(true);
				newsMenuUIController.SetupNewsTab(data["News"].AsBsonArray);
				ActivateInput();
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(
					data["ErrorMessage"].AsString, null, delegate 
					{
						SceneManager.LoadScene("LoginScene");
					}, PopupEffect.Elastic, PopupEffect.Elastic
				);
				Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
		}
		
		private void NewsTabButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if(AcceptInput)
			{
				newsMenuUIController.SetNewsTab(buttonObject.name);
			}
		}

		private void NewsButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if(AcceptInput)
			{
				if(buttonObject.name == "NewsButton" && newsMenuUIController.currentTabID == "NWS0001")
				{
					Messenger.Broadcast("ShowLoadingEvent", "Loading QR Scene");
					LoadQRScene();
				}
			}
		}

		private void LoadQRScene()
		{
			SceneController.LoadScene(
				"QRScene", LoadType.Additive,
				delegate {
					// Callback given to the additive scene load: it deactivates the main menu and
					// hides the loading screen raised by NewsButtonEventHandler.
					Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenu");
					Messenger.Broadcast("HideLoadingEvent");
				}, 0f
			);
		}
	}

	/// <summary>
	/// Plain data holder for an event's ID, name and start date.
	/// </summary>
	public class EventData
	{
		public string eventID;
		public string eventName;
		public DateTime startDate;
	}
}
