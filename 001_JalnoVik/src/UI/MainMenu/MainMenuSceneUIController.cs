/*
 * Owns the main menu scene's panels, popups, loading screens and touch pointer effect, and exposes
 * a method to show each of them. Popups that block the menu first call DeactivatePanel, then pass
 * ActivatePanel, or a callback that calls it, as their close handlers, so the main panel comes
 * back however the popup ends. The insufficient-resource popup keeps the caller's callbacks in
 * fields until the user answers, then clears them. Initialize sets the fixed button labels once,
 * while ShowConfirmationPopup relabels its panel on each call.
 */
using System;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Gacha;
using JalnoVik.UI.MainMenu.Challenge;
using JalnoVik.UI.MainMenu.ResourceStore;
using MongoDB.Bson;
using UnityEngine;

namespace JalnoVik.UI.MainMenu 
{
	public class MainMenuSceneUIController : MonoBehaviour
	{
		[SerializeField]
		private PanelHandler mainMenuPanel = null;
		[SerializeField]
		private PanelHandler popupPanel = null;
		[SerializeField]
		private Camera uiCamera = null;
		[Header("")]
		[SerializeField]
		private ParticleSystem pointer = null;
		[Header("")]
		[SerializeField]
		private LoadingPanel loadingPanel = null;
		[SerializeField]
		private GameSceneLoadingPanel sceneLoadingPanel = null;
		
		[Header("Popup Panel")]
		[SerializeField]
		private CommonPopupPanel commonPopupPanel = null;
		[SerializeField]
		private BasePopupPanel insufficientResourcePopupPanel = null;
		[SerializeField]
		private BuyResourcePopupPanel buyResourcePopupPanel = null;
		[SerializeField]
		private CommonPopupPanel confirmationPopupPanel = null;
		[SerializeField]
		private CommonPopupPanel reconnectPopupPanel = null;
		[SerializeField]
		private CommonPopupPanel tournamentErrorPopupPanel = null;
		[SerializeField]
		private ChallengePopup challengePopup = null;
		[SerializeField]
		private ChallengeResultPopup challengeResultPopup = null;

		/// <summary>
		/// State for a single pending insufficient-resource popup; a second call before the first
		/// is answered overwrites it.
		/// </summary>
		private string insufficientResource = null;
		private Action successInsufficientResourceCallback = null;
		private Action cancelInsufficientResourceCallback = null;

		public void Initialize()
		{
			commonPopupPanel.SetButton(string.Empty, "OK", false);
			insufficientResourcePopupPanel.SetButton("OPEN STORE", "CANCEL");
			buyResourcePopupPanel.SetButton("BUY", "CANCEL");
			challengePopup.SetButton("ACCEPT", "REJECT");
			reconnectPopupPanel.SetButton(string.Empty, "RECONNECT", false);
			tournamentErrorPopupPanel.SetButton(string.Empty, "OK", false);
		}
		
		/// <summary>
		/// Drives the touch pointer particle: it starts on press and stops on release, and while
		/// the button is held it follows the pointer, converted to world space through the UI
		/// camera.
		/// </summary>
		public void Update()
		{
			if(Input.GetMouseButtonDown(0))
			{
				pointer.Play();
			}

			if(Input.GetMouseButtonUp(0))
			{
				pointer.Stop();
			}

			if(Input.GetMouseButton(0))
			{
				pointer.transform.position = uiCamera.ScreenToWorldPoint(Input.mousePosition) + new Vector3(0f, 0f, 1f);
			}
		}

		public void ShowPopup(PopupDetail popupDetail)
		{
			commonPopupPanel.ShowPopup(popupDetail);
		}

		public void ShowReconnectPopup(PopupDetail popupDetail)
		{
			reconnectPopupPanel.ShowPopup(popupDetail);
		}

		public void ShowTournamentErrorPopup(PopupDetail popupDetail)
		{
			tournamentErrorPopupPanel.ShowPopup(popupDetail);
		}
		
		/// <summary>
		/// Wraps the caller's detail in a new yes/no popup. Resource "Gold" with message "buy this"
		/// reads "Your Gold is not enough to buy this.", and the show and hide effects carry over.
		/// The caller's callbacks are not given to the panel; they are stored and run by the two
		/// handlers below.
		/// </summary>
		public void ShowInsufficientResourcePopup(string resource, PopupDetail popupDetail)
		{
			insufficientResource = resource;
			successInsufficientResourceCallback = popupDetail.successCallback;
			cancelInsufficientResourceCallback = popupDetail.cancelCallback;
			DeactivatePanel();

			PopupDetail yesNoPopupDetail = new PopupDetail();
			yesNoPopupDetail.SetPopupDetail(
				"Your " + resource + " is not enough to " + popupDetail.message + ".",
				OnSuccessInsufficientResourceCallback, 
				OnCancelInsufficientResourceCallback,
				popupDetail.popupShowEffect,
				popupDetail.popupHideEffect
			);

			insufficientResourcePopupPanel.ShowPopup(yesNoPopupDetail);
		}

		/// <summary>
		/// Confirm path: re-enables the panel, runs the caller's success callback if there is one,
		/// then asks for that resource's store by broadcasting resource + "Store", e.g.
		/// "GoldStore".
		/// </summary>
		private void OnSuccessInsufficientResourceCallback()
		{
			ActivatePanel();
			if(successInsufficientResourceCallback != null)
			{
				successInsufficientResourceCallback();
			}
			Messenger.Broadcast("ShowPopupMenuEvent", insufficientResource + "Store");
			// Both callbacks are cleared so a later popup cannot run a stale one.
			successInsufficientResourceCallback = null;
			cancelInsufficientResourceCallback = null;
		}

		/// <summary>
		/// Cancel path does the same without the store broadcast.
		/// </summary>
		private void OnCancelInsufficientResourceCallback()
		{
			ActivatePanel();
			if(cancelInsufficientResourceCallback != null)
			{
				cancelInsufficientResourceCallback();
			}
			successInsufficientResourceCallback = null;
			cancelInsufficientResourceCallback = null;
		}

		/// <summary>
		/// Labels are set on every call, so those from a previous caller never carry over.
		/// </summary>
		public void ShowConfirmationPopup(PopupDetail popupDetail, string success, string cancel)
		{
			confirmationPopupPanel.SetButton(success, cancel, false);
			confirmationPopupPanel.ShowPopup(popupDetail);
		}

		public void ShowLoading(string message)
		{
			loadingPanel.ShowLoading(message);
		}

		public void HideLoading()
		{
			loadingPanel.HideLoading();
		}
		
		public void ShowSceneLoading(Action onCompleteCallback)
		{
			sceneLoadingPanel.ShowLoading(onCompleteCallback);
		}

		public void HideSceneLoading()
		{
			sceneLoadingPanel.HideLoading();
		}

		public void ActivateMainMenu()
		{
			ActivatePanel();
			mainMenuPanel.gameObject.SetActive(true);
			popupPanel.gameObject.SetActive(true);
			// Sets the "Character" layer's bit in the UI camera's culling mask, and
			// DeactivateMainMenu clears the same bit. OR and AND-NOT leave the other layers
			// unchanged, and repeated calls have no further effect.
			uiCamera.cullingMask = uiCamera.cullingMask | 1 << LayerMask.NameToLayer("Character");
		}

		public void DeactivateMainMenu()
		{
			DeactivatePanel();
			mainMenuPanel.gameObject.SetActive(false);
			popupPanel.gameObject.SetActive(false);
			uiCamera.cullingMask = uiCamera.cullingMask & ~(1 << LayerMask.NameToLayer("Character"));
		}

		public void ActivatePanel()
		{
			mainMenuPanel.ActivatePanel();
		}
		public void DeactivatePanel()
		{
			mainMenuPanel.DeactivatePanel();
		}

		/// <summary>
		/// Both close paths re-enable the main panel. The message is empty; the username and IDs go
		/// to the popup itself.
		/// </summary>
		public void ShowChallengePopup(
			string username, int sportID, int challengeID)
		{
			DeactivatePanel();
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail(
				string.Empty, ActivatePanel, 
				ActivatePanel, PopupEffect.Elastic, PopupEffect.Elastic
			);
			challengePopup.ShowPopup(popupDetail, username, sportID, challengeID);
		}

		public void HideChallengePopup()
		{
			challengePopup.HidePopup();
		}

		/// <summary>
		/// ActivatePanel goes to the result popup along with the data, pairing with the
		/// DeactivatePanel above.
		/// </summary>
		public void ShowChallengeResult(BsonDocument data)
		{
			DeactivatePanel();
			challengeResultPopup.ShowChallengeResult(data, ActivatePanel);
		}
	}
}
