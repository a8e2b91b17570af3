/*
 * Runs the loading screen. It initializes the application, and on success sets up audio and loads
 * static data while showing progress and status every frame. Once both finish, a tap on
 * InstructionBox opens the login scene. Failures, disconnects, server announcements and
 * out-of-date notices each show a common popup whose button retries, reloads, quits or opens a
 * store page.
 */
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using JalnoVik.UI.MainMenu;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalnoVik.UI.Loading
{
	public class LoadingSceneController : MonoBehaviour
	{
		[SerializeField] private LoadingSceneUIController loadingSceneUIManager;
		/// <summary>
		/// isLoading stays true until static data loads and gates the login tap. isLoadingData
		/// chooses whose status text Update shows. isLoadingScene makes the login load happen only
		/// once.
		/// </summary>
		private bool isLoading = true;
		private bool isLoadingData = false;
		private bool isLoadingScene = false;
		private float loadingProgress;
		private int serverStatus = 0;

		private void Start()
		{
			StaticDataLoader.Initialize();
			ApplicationManager.Instance.Initialize(InitializeApplicationCallback);
			Messenger.AddListener("DisconnectEvent", DisconnectEventHandler);
			Messenger.AddListener<ButtonHandler, ButtonState>("LoadingButtonEvent", LoadingButtonEventHandler);
			Messenger.AddListener<int, string>("ServerAnnouncementEvent", ServerAnnouncementEventHandler);
			Messenger.AddListener("ApplicationOutOfDateEvent", ApplicationOutOfDateEventHandler);
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener("DisconnectEvent", DisconnectEventHandler);
			Messenger.RemoveListener<ButtonHandler, ButtonState>("LoadingButtonEvent", LoadingButtonEventHandler);
			Messenger.RemoveListener<int, string>("ServerAnnouncementEvent", ServerAnnouncementEventHandler);
			Messenger.RemoveListener("ApplicationOutOfDateEvent", ApplicationOutOfDateEventHandler);
		}

		private void InitializeApplicationCallback(ApplicationErrorCode errorCode)
		{
			if(errorCode == ApplicationErrorCode.None)
			{
				AudioManager.InitializeAudioManager();
				// Saved volumes default to 1 when no preference is stored.
				AudioManager.SetBGMVolume(PlayerPrefs.GetFloat("BGMVolume", 1f));
				AudioManager.SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume", 1f));
				isLoadingData = true;
				loadingSceneUIManager.UpdateLoadingText("Connecting to server");
				StaticDataLoader.LoadData(StaticDataLoaderCallback);
			}
			else if(errorCode != ApplicationErrorCode.ServerMaintenance && errorCode != ApplicationErrorCode.ApplicationOutOfDate)
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(errorCode.GetDescriptionValue(), null, () =>
				{
					ReinitializedApplication();
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				loadingSceneUIManager.ShowCommonPopup(popupDetail, "RETRY");
			}
		}

		private void ReinitializedApplication()
		{
			AssetBundleManager.Instance.UnloadAssetBundle();
			ApplicationManager.Instance.Initialize(InitializeApplicationCallback);
		}

		private void StaticDataLoaderCallback(ApplicationErrorCode errorCode)
		{
			// A failed data load keeps the scene in loading and shows a popup whose button retries
			// the load.
			if(errorCode == ApplicationErrorCode.None)
			{
				isLoading = false;
				isLoadingData = false;
				loadingSceneUIManager.FinishLoading();
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(errorCode.GetDescriptionValue(), null, () =>
				{
					StaticDataLoader.LoadData(StaticDataLoaderCallback);
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				loadingSceneUIManager.ShowCommonPopup(popupDetail, "RETRY");
			}
		}

		private void Update()
		{
			if(AssetBundleManager.Instance != null)
			{
				// Each source counts for half: bundles at 1 and data at 0.4 give 0.5 + 0.2 = 0.7.
				loadingProgress = (AssetBundleManager.Progress / 2f) + (StaticDataLoader.Progress / 2f);
				loadingSceneUIManager.UpdateProgressBar(loadingProgress);
				// Bundle status is shown until bundle progress is exactly 1, then data status
				// while data loads; otherwise the text is left unchanged.
				if(AssetBundleManager.Progress != 1f)
				{
					loadingSceneUIManager.UpdateLoadingText(AssetBundleManager.Status);
				}
				else if(isLoadingData)
				{
					loadingSceneUIManager.UpdateLoadingText(StaticDataLoader.Status);
				}
			}
		}

		private void DisconnectEventHandler()
		{
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail("Network Disconnected", null, () =>
			{
				// Retry reloads the whole loading scene, which starts initialization over.
				SceneManager.LoadScene("LoadingScene");
			}, PopupEffect.Elastic, PopupEffect.Elastic);
			loadingSceneUIManager.ShowCommonPopup(popupDetail, "RETRY");
		}


		private void LoadingButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			// Any button state counts. The tap works only after loading has finished, and
			// isLoadingScene blocks a second load.
			if(buttonObject.name == "InstructionBox" && !isLoading && !isLoadingScene)
			{
				isLoadingScene = true;
				SceneController.LoadScene("LoginScene", LoadType.Overlay);
			}
		}

		private void ServerAnnouncementEventHandler(int serverStatus, string serverMessage)
		{
			// The status is stored, and the popup's only action quits the application.
			this.serverStatus = serverStatus;
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail(serverMessage, null, () =>
			{
				Application.Quit();
			}, PopupEffect.Elastic, PopupEffect.Elastic);
			loadingSceneUIManager.ShowCommonPopup(popupDetail, "EXIT");
		}

		private void ApplicationOutOfDateEventHandler()
		{
			PopupDetail popupDetail = new PopupDetail();
			popupDetail.SetPopupDetail("Your application is currently out of date. Please update it through google play store", null, () =>
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
			}, PopupEffect.Elastic, PopupEffect.Elastic);
			loadingSceneUIManager.ShowCommonPopup(popupDetail, "UPDATE");
		}
	}
}
