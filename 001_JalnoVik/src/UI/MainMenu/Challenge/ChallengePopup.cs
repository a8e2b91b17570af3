/*
 * Shows an incoming challenge from another player, with the sport's name and icon and a 20-second
 * countdown. Accepting or cancelling hides the popup and posts the challenge ID to the accept or
 * reject endpoint. When the countdown reaches zero, the cancel path is taken. A successful reply
 * is broadcast as a ChallengeEvent with Accepted or Rejected. A failed reply blocks main-menu
 * input and shows an error popup, and closing that popup restores input.
 */
using System;

using UnityEngine;
using TMPro;

using JalnoVik.Data;
using MongoDB.Bson;

using Assets.Script.JalnoVik;

using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;
using CyroNix.Networking;

namespace JalnoVik.UI.MainMenu.Challenge
{
	public class ChallengePopup : BasePopupPanel
	{
		[SerializeField] private TextMeshPro sportText;
		[SerializeField] private SpriteRenderer sportIcon;
		[SerializeField] private TextMeshPro timerText;

		/// <summary>
		/// Seconds before an unanswered challenge is rejected. It is copied into
		/// currentAutoRejectTime each time the popup opens.
		/// </summary>
		private float autoRejectTime = 20f;
		private int challengeID;

		private bool isTimerOn = false;
		private float currentAutoRejectTime = 0;

		public void ShowPopup(PopupDetail _popupDetail, string username, int sportID, int challengeID)
		{
			// A challenge that arrives while the popup is already active is ignored, so the
			// challengeID on screen is not overwritten.
			if (!isPopupActive)
			{
				popupDetail = _popupDetail;

				this.challengeID = challengeID;

				popupTextMessage.text = "<color=#50EE60>" + username + "</color> challenge you to play";
				sportText.text = EnumHelper.GetCustomDescription((Sport)sportID).Value1;
				// The icon asset name is the Sport enum name followed by Icon, loaded from the
				// ui/sporticon bundle.
				sportIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/sporticon", ((Sport)sportID).ToString() + "Icon");

				currentAutoRejectTime = autoRejectTime;
				isTimerOn = true;
				gameObject.SetActive(true);

				DoShowEffect(ActivatePopup);
			}
		}

		protected override void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (isPopupActive)
			{
				// Both buttons call DeactivatePopup, hide the popup and then post {ChallengeID} to
				// the server. The hide effect plays only if the matching isSuccessEffect or
				// isCancelEffect flag is set.
				if ((buttonObject == successButton) || (buttonObject == cancelButton))
				{
					DeactivatePopup();
					if (buttonObject == successButton)
					{
						if (isSuccessEffect)
						{
							DoHideEffect(() =>
							{
								gameObject.SetActive(false);
							});
						}
						else
						{
							gameObject.SetActive(false);
						}

						BsonDocument postData = new BsonDocument();
						postData["ChallengeID"] = challengeID;

						HttpNetwork.Post(ServerUrls.GetUrl("/api/challenge/accept"), postData, AcceptChallengeRequestCallback);
					}
					else
					{
						if (isCancelEffect)
						{
							DoHideEffect(() =>
							{
								gameObject.SetActive(false);
							});
						}
						else
						{
							gameObject.SetActive(false);
						}

						BsonDocument postData = new BsonDocument();
						postData["ChallengeID"] = challengeID;

						HttpNetwork.Post(ServerUrls.GetUrl("/api/challenge/reject"), postData, RejectChallengeRequestCallback);
					}
				}
			}
		}

		/// <summary>
		/// Assumes the reply holds "Result" and, on failure, may hold "ErrorMessage"; like the
		/// reject path, it falls back to a default text.
		/// </summary>
		private void AcceptChallengeRequestCallback(BsonDocument data)
		{
			if (data["Result"].AsBoolean)
			{
				BsonDocument challengeData = new BsonDocument();
				challengeData["ChallengeID"] = challengeID;

				Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", "Accepted", challengeData);
			}
			else
			{
				Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");

				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error", null,
					() =>
					{
						Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic);

				Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
			}
		}

		/// <summary>
		/// Same shape as the accept callback, except that a success broadcasts Rejected.
		/// </summary>
		private void RejectChallengeRequestCallback(BsonDocument data)
		{
			if (data["Result"].AsBoolean)
			{
				BsonDocument challengeData = new BsonDocument();
				challengeData["ChallengeID"] = challengeID;

				Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", "Rejected", challengeData);
			}
			else
			{
				string errorMessage = string.Empty;

				if (data.Contains("ErrorMessage"))
				{
					errorMessage = data["ErrorMessage"].AsString;
				}
				else
				{
					errorMessage = "Network Error";
				}

				Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");

				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(errorMessage, null,
					() =>
					{
						Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic);

				Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
			}
		}

		private void Update()
		{
			if (isPopupActive)
			{
				currentAutoRejectTime -= Time.deltaTime;

				// ToString("0") rounds, so 3.4 seconds shows a red 3, while 3.6 shows a plain 4.
				if (currentAutoRejectTime < 3.5f)
				{
					timerText.text = "<color=red>" + currentAutoRejectTime.ToString("0") + "</color>";
				}
				else
				{
					timerText.text = currentAutoRejectTime.ToString("0");
				}

				// At zero the countdown acts as a cancel press, which posts a reject for this
				// challenge to the server.
				if (currentAutoRejectTime <= 0)
				{
					isTimerOn = false;
					PopupButtonEventHandler(cancelButton, ButtonState.UpAsButton);
				}
			}
		}
	}
}
