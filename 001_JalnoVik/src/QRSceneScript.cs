/*
 * Runs the QR card scan scene: it keeps the Vuforia camera focusing, checks a scanned code with
 * the server, asks the player to register it and reports the outcome in popups. QRCodeFound posts
 * the code to the check endpoint, CheckQRCallback offers registration or shows an error, and
 * RegisterQRCode posts the registration; the popups' actions end in ReScanQRCode. The canScan flag
 * blocks new scans and leaving the scene from the moment a code is found until one second after
 * the flow ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;
using CyroNix;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.UI.MainMenu;
using Assets.Script.JalnoVik;

public class QRSceneScript : MonoBehaviour
{
	#region Fields
	public float durationToAutoFocus = 3;

	[SerializeField]
	private CommonPopupPanel qrScanPopupPanel;

	[SerializeField]
	private CommonPopupPanel confirmationPopupPanel;

	private float autofocusTimer;
	private string currQRCode;
	/// <summary>
	/// Cleared on the first accepted button press so the scene is unloaded only once.
	/// </summary>
	private bool acceptInput = true;
	private bool canScan = true;
	#endregion

	#region MonoBehaviour
	public void Start()
	{
		qrScanPopupPanel.SetButton("REGISTER", "RE-SCAN", false);
		confirmationPopupPanel.SetButton(string.Empty, string.Empty, false);
		Messenger.AddListener<ButtonHandler, ButtonState>("QRSceneButtonEvent", QRSceneButtonEventHandler);
	}

	public void OnDestroy()
	{
		Messenger.RemoveListener<ButtonHandler, ButtonState>("QRSceneButtonEvent", QRSceneButtonEventHandler);
	}

	/// <summary>
	/// A tap asks for a single autofocus, and every durationToAutoFocus seconds the mode is reset
	/// to continuous autofocus.
	/// </summary>
	private void Update()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
		}

		autofocusTimer += Time.deltaTime;

		if (autofocusTimer >= durationToAutoFocus)
		{
			autofocusTimer = 0;
			Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Any button on the QRSceneButtonEvent channel returns to the main menu, but only while no
	/// scan is in progress.
	/// </summary>
	public void QRSceneButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
	{
		if (canScan && acceptInput)
		{
			acceptInput = false;

			Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
			SceneController.UnloadScene(this.gameObject.scene);
		}
	}

	public void QRScanShowPopupEventHandler(PopupDetail popupDetail)
	{		
		qrScanPopupPanel.ShowPopup(popupDetail);
	}

	public void OneButtonShowPopupEventHandler(PopupDetail popupDetail)
	{
		confirmationPopupPanel.SetButton(string.Empty, "OK", false);
		confirmationPopupPanel.ShowPopup(popupDetail);
	}

	public void QRCodeFound(string qrCodeString)
	{
		// The first detection wins; later ones are dropped until ReactivateScanQRCode sets canScan
		// again.
		if (canScan)
		{
			canScan = false;
			currQRCode = qrCodeString;

			BsonDocument data = new BsonDocument();
			data["QRID"] = currQRCode;
			HttpNetwork.Post(ServerUrls.GetUrl(ServerUrls.CheckQRCard), data, CheckQRCallback);
		}
	}

	private void CheckQRCallback(BsonDocument data)
	{
		if (data["Result"].AsBoolean)
		{
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail("QR Code detected. Would you like to register this code to this account?", RegisterQRCode, ReScanQRCode,
				PopupEffect.Elastic, PopupEffect.Elastic);
			QRScanShowPopupEventHandler(popupDetail);
		}
		else
		{
			string errorMessage = string.Empty;
			// Failure replies without an ErrorMessage field are shown as a network error.
			if (data.Contains("ErrorMessage"))
			{
				errorMessage = data["ErrorMessage"].AsString;
			}
			else
			{
				errorMessage = "Network Error";
			}
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail(errorMessage, null, ReScanQRCode,
				PopupEffect.Elastic, PopupEffect.Elastic);
			OneButtonShowPopupEventHandler(popupDetail);
		}
	}

	private void RegisterQRCode()
	{
		BsonDocument data = new BsonDocument();
		data["QRID"] = currQRCode;
		HttpNetwork.Post(ServerUrls.GetUrl(ServerUrls.RegisterQRCard), data, RegisterQRCallback);
	}

	private void ReScanQRCode()
	{
		CoroutineHelper.StartQualetraCoroutine(ReactivateScanQRCode());
	}

	/// <summary>
	/// canScan turns true only after one second, so detections during that second are still
	/// dropped.
	/// </summary>
	private IEnumerator ReactivateScanQRCode()
	{
		yield return new WaitForSeconds(1.0f);
		canScan = true;
	}

	private void RegisterQRCallback(BsonDocument data)
	{
		if (data["Result"].AsBoolean)
		{
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail("Please claim your item through mail", null, delegate 
				{
					// Calls PlayerData.AddFakeMail before scanning resumes, and only after a
					// successful registration.
					JalnoVik.Data.PlayerData.AddFakeMail();
					ReScanQRCode();
				},
				PopupEffect.Elastic, PopupEffect.Elastic);
			OneButtonShowPopupEventHandler(popupDetail);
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
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail(errorMessage, null, delegate 
				{
					ReScanQRCode();
				},
				PopupEffect.Elastic, PopupEffect.Elastic);
			OneButtonShowPopupEventHandler(popupDetail);
		}
	}
	#endregion
}
