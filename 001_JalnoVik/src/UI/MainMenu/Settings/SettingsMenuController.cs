/*
 * Drives the settings menu: handlers registered on the Messenger hub receive button, slider,
 * checkbox and text-field events, and all but the merge handler act only when AcceptInput is true.
 * They either update PlayerPrefs and the audio manager or ask the UI controller to switch panels.
 * Linking a second login runs in stages: a Facebook login, or a sign-up or sign-in with the typed
 * email, password and username, ends in a POST to the link endpoint. Its reply either shows a
 * popup or, when the login already belongs to another user, stores both user IDs and opens the
 * merge panel. The merge buttons then post those stored IDs, and a successful merge logs the
 * player out and loads the login scene.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;
using CyroNix.Networking;
using MongoDB.Bson;
using Assets.Script.JalnoVik;
using JalnoVik.Data;
using CyroNix.Login;
using Vuforia;
using Facebook.Unity;

namespace JalnoVik.UI.MainMenu.Settings{
    public class SettingsMenuController:BaseMenuController{
		/// <summary>
		/// Cast from the base menuUIController in InitializeController, and null until that method
		/// runs.
		/// </summary>
		SettingsMenuUIController settingsMenuUIController;

		float bgmVolume;
		float sfxVolume;

		float minVolumePosition = 0.7f;
		float maxVolumePosition = 4.8f;

		//LINK Account
		string username;
		/// <summary>
		/// Set field by field in LinkAccountTextEventHandler and passed unchanged to the sign-up
		/// and sign-in calls; each stays null until its own text field raises an event.
		/// </summary>
		string email;
		string password;

		/// <summary>
		/// Set by the link callbacks and read by MergeAccountEventHandler, so the merge payload
		/// only holds real IDs after a link reply in this instance; LogoutCallback resets all four
		/// to empty strings.
		/// </summary>
		[Header("Merging Temp Data")]
		string facebookID;
		string dalvevanID;
		string targetASN;
		string currentASN;

		public override void InitializeController(){
			// The guard stops a second call from casting and initializing the UI again and from
			// adding every listener a second time.
			if (!isInitialized) {
				base.InitializeController();

				settingsMenuUIController = (SettingsMenuUIController)menuUIController;
				settingsMenuUIController.Initialize ();

				Messenger.AddListener<ButtonHandler,ButtonState>("SettingsMenuButtonEvent",SettingsMenuButtonEventHandler);
				Messenger.AddListener<SliderHandler,ButtonState>("SettingsSoundButtonEvent",SettingsSoundButtonEventHandler);
				Messenger.AddListener<CheckboxButton,ButtonState>("SettingsTutorialButtonEvent",SettingsTutorialButtonEventHandler);

					//LINK ACCOUNT
				Messenger.AddListener<ButtonHandler,ButtonState>("LinkAccountButtonEvent",LinkAccountEventHandler);
				Messenger.AddListener<TextFieldHandler>("LinkAccountTextEvent",LinkAccountTextEventHandler);

				//MERGE ACCOUNT
				Messenger.AddListener<ButtonHandler,ButtonState>("MergeAccountEvent",MergeAccountEventHandler);
			}
		}

		/// <summary>
		/// Unregisters the same six event names, with the same type arguments and handlers, that
		/// InitializeController adds.
		/// </summary>
		void OnDestroy(){
			Messenger.RemoveListener<ButtonHandler,ButtonState>("SettingsMenuButtonEvent",SettingsMenuButtonEventHandler);
			Messenger.RemoveListener<SliderHandler,ButtonState>("SettingsSoundButtonEvent",SettingsSoundButtonEventHandler);
			Messenger.RemoveListener<CheckboxButton,ButtonState>("SettingsTutorialButtonEvent",SettingsTutorialButtonEventHandler);

			Messenger.RemoveListener<ButtonHandler,ButtonState>("LinkAccountButtonEvent",LinkAccountEventHandler);
			Messenger.RemoveListener<TextFieldHandler>("LinkAccountTextEvent",LinkAccountTextEventHandler);

			Messenger.RemoveListener<ButtonHandler,ButtonState>("MergeAccountEvent",MergeAccountEventHandler);
		}

		public override void ShowMenu(){
			base.ShowMenu ();
		}
		/// <summary>
		/// Hides any popup and turns main-menu input back on before hiding itself; callers that
		/// show an error popup afterwards broadcast DeactivateMainMenuInput again to undo that.
		/// </summary>
		public override void HideMenu(){
			Messenger.Broadcast ("HidePopupMenuEvent");
			Messenger.Broadcast<string>("MainMenuEvent","ActivateMainMenuInput");
			base.HideMenu ();
		}
		
		/// <summary>
		/// Dispatches on the sender's GameObject name, and any other name is ignored.
		/// DalvevanSignButton only switches to the Link panel, while FBSignButton starts the
		/// Facebook link flow at once.
		/// </summary>
		void SettingsMenuButtonEventHandler(ButtonHandler buttonObject,ButtonState buttonState){
			if (AcceptInput) {
				if (buttonObject.name.Equals ("CloseButton")) {
					HideMenu();
				}else if(buttonObject.name.Equals("DalvevanSignButton")){
					settingsMenuUIController.ShowPanel("Link");
				}else if(buttonObject.name.Equals("FBSignButton")){
					DoLinkAccountFacebook();
				}else if(buttonObject.name.Equals("LogoutButton")){
					LogoutCallback();
				}
			}
		}

		/// <summary>
		/// Each slider change is saved under its PlayerPrefs key and applied to the audio manager
		/// at once; the UI controller's ShowMenu reads these keys back when the menu reopens.
		/// </summary>
		void SettingsSoundButtonEventHandler(SliderHandler sliderObject,ButtonState buttonState){
			if (AcceptInput) {
				if (sliderObject.name.Equals ("BGM")) {
					PlayerPrefs.SetFloat("BGMVolume",sliderObject.SliderValue);
					AudioManager.SetBGMVolume(sliderObject.SliderValue);
				}else if(sliderObject.name.Equals("SFX")){
					PlayerPrefs.SetFloat("SFXVolume",sliderObject.SliderValue);
					AudioManager.SetSFXVolume(sliderObject.SliderValue);
				}
			}
		}

		void SettingsTutorialButtonEventHandler(CheckboxButton checkboxObject,ButtonState buttonState){
			if (AcceptInput) {
				if (checkboxObject.name.Equals ("TutorialButton")) {
					// Stored as 1 or 0; the UI controller reads a missing key as 1, so the
					// tutorial stays on until the box is unchecked.
					if (checkboxObject.IsChecked) {
						PlayerPrefs.SetInt("ShowTutorial",1);
					}else{
						PlayerPrefs.SetInt("ShowTutorial",0);
					}
				}
			}
		}

		void DoLinkAccountFacebook(){
			Debug.Log ("DoLinkAccountFacebook Called");
			// The result arrives in LinkFacebookLoginCallback, which builds the link request.
			LoginManager.LoginFacebook(LinkFacebookLoginCallback);
		}
		/// <summary>
		/// Only stores the text; nothing is sent until a SignUp or SignIn button is pressed.
		/// </summary>
		void LinkAccountTextEventHandler(TextFieldHandler textField){
			if (AcceptInput) {
				if(textField.name.Equals("EmailTextField")){
					email = textField.Text;
				}else if(textField.name.Equals("PasswordTextField")){
					password = textField.Text;
				}else if(textField.name.Equals("UsernameTextField")){
					username = textField.Text;
				}
			}
		}
		/// <summary>
		/// LoginButton only swaps the link panel from the register view to the login view;
		/// SignUpButton and SignInButton send whatever email, password and username were last
		/// typed.
		/// </summary>
		void LinkAccountEventHandler(ButtonHandler buttonObject, ButtonState buttonState) {
			Debug.Log ("LinkAccountEventHandler Called , "+buttonObject.transform.name);
			if (AcceptInput) {
				if (buttonObject.transform.name.Equals ("LoginButton")) {
					settingsMenuUIController.ShowLoginPanel();
				}else if (buttonObject.transform.name.Equals ("SignUpButton")) {
					LoginManager.SignUpQualetra(email,password,username,SignUpLinkAccountCallback);
				}else if (buttonObject.transform.name.Equals ("SignInButton")) {
					LoginManager.LoginQualetra(email,password,SignInLinkAccountCallback);

				}else if (buttonObject.transform.name.Equals ("CloseButton")) {
					HideMenu();
				}
			}
		}
		/// <summary>
		/// Handles the link endpoint's reply. A false Result carrying Data means the login belongs
		/// to another user: the current and other user IDs are kept for the merge buttons, and the
		/// merge panel is filled from Data. A false Result with only ErrorMessage closes the menu
		/// and shows the message, and a false Result with neither does nothing. A true Result
		/// closes the menu and shows a success popup.
		/// </summary>
		void LinkAccountCallBack(BsonDocument data){
			if (!data["Result"].AsBoolean) {
				if (data.Contains ("Data")) {
					BsonDocument targetData= data["Data"].AsBsonDocument;
					currentASN = PlayerData.UserID;
					targetASN = targetData["UserID"].AsString;
					settingsMenuUIController.ShowMergePanel(targetData);
				}else if(data.Contains("ErrorMessage")){
					HideMenu ();
					// HideMenu has just turned main-menu input back on, so it is switched off
					// while the popup is up and turned on again by the popup's close delegate.
					Messenger.Broadcast<string> ("MainMenuEvent", "DeactivateMainMenuInput");
					PopupDetail popupDetail = new PopupDetail ();
					popupDetail.SetPopupDetail (data ["ErrorMessage"].AsString, null, delegate() {
						Messenger.Broadcast<string> ("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic);
					Messenger.Broadcast<PopupDetail> ("ShowPopupEvent", popupDetail);
				}
			} else {
				HideMenu ();
				Messenger.Broadcast<string> ("MainMenuEvent", "DeactivateMainMenuInput");
				PopupDetail popupDetail = new PopupDetail ();
				popupDetail.SetPopupDetail ("Link Account Success!", null, delegate() {
					Messenger.Broadcast<string> ("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				Messenger.Broadcast<PopupDetail> ("ShowPopupEvent", popupDetail);
			}
		}

		/// <summary>
		/// Sign-up and sign-in give the same result: they build the link request from the returned
		/// DalvevanID and SessionID, with LoginMethod "DalvevanID", and keep the current FacebookID
		/// for a later merge.
		/// </summary>
		void SignUpLinkAccountCallback(ApplicationErrorCode errorCode,BsonDocument data){
			Debug.Log("SignUpLinkAccountCallback, errorCode : "+errorCode);
			if (errorCode == ApplicationErrorCode.Success) {
				BsonDocument linkData = new BsonDocument();
				linkData["LoginID"] = data["DalvevanID"].AsString;
				linkData["SessionID"] = data["SessionID"].AsString;
				linkData["LoginMethod"] = "DalvevanID";
				dalvevanID = data["DalvevanID"].AsString;
				facebookID = PlayerData.FacebookID;
				HttpNetwork.Post(ServerUrls.GetUrl("/api/account/link"),linkData,LinkAccountCallBack);
			} else {
				Debug.Log("Error SignUpLinkAccountCallback");
			}
		}

		void SignInLinkAccountCallback(ApplicationErrorCode errorCode,BsonDocument data){
			if (errorCode == ApplicationErrorCode.Success) {
				BsonDocument linkData = new BsonDocument();
				linkData["LoginID"] = data["DalvevanID"].AsString;
				linkData["SessionID"] = data["SessionID"].AsString;
				linkData["LoginMethod"] = "DalvevanID";
				dalvevanID = data["DalvevanID"].AsString;
				facebookID = PlayerData.FacebookID;
				HttpNetwork.Post(ServerUrls.GetUrl("/api/account/link"),linkData,LinkAccountCallBack);

			} else {
				Debug.Log("Error SignInLinkAccountCallback "+errorCode+" "+data);
			}
		}
		/// <summary>
		/// For Facebook, LoginID is the returned id field and SessionID is the SDK's current access
		/// token; the DalvevanID already on PlayerData is kept, so a later merge carries both IDs.
		/// </summary>
		void LinkFacebookLoginCallback(ApplicationErrorCode errorCode,BsonDocument data){
			if (errorCode == ApplicationErrorCode.Success) {
				Debug.Log("FacebookLoginAgainCallback data : "+data.ToString());
				BsonDocument linkData = new BsonDocument();
				linkData["LoginID"] = data["id"].AsString;
				linkData["SessionID"] = AccessToken.CurrentAccessToken.TokenString;
				linkData["LoginMethod"] = "Facebook";
				facebookID = linkData["LoginID"].AsString;
				dalvevanID = PlayerData.DalvevanID;
				HttpNetwork.Post(ServerUrls.GetUrl("/api/account/link"),linkData,LinkAccountCallBack);				
			} else {
				Debug.Log("Error");
				HideMenu();
				PopupDetail popupDetail = new PopupDetail ();
				popupDetail.SetPopupDetail ("Error Facebook Login", null, delegate() {
					Messenger.Broadcast<string> ("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				Messenger.Broadcast<PopupDetail> ("ShowPopupEvent", popupDetail);
			}
		}

		/// <summary>
		/// Player picks which account survives: the Current button keeps currentASN and drops
		/// targetASN, the Target button does the reverse. Both send the same DalvevanID and
		/// FacebookID from the link step that came before. This handler does not check AcceptInput.
		/// </summary>
		void MergeAccountEventHandler(ButtonHandler buttonObject, ButtonState buttonState){
			Debug.Log("MergeAccountEventHandler "+buttonObject.transform.name);
			if (buttonObject.transform.name.Equals ("MergeAccountCloseButton")) {
				HideMenu ();
			} else if (buttonObject.transform.name.Equals ("MergeAccountCurrentButton")) {
				BsonDocument data = new BsonDocument ();
				data ["SelectedUserID"] = currentASN;
				data ["AbandonedUserID"] = targetASN;
				// dalvevanID and facebookID come from the link callbacks: the newly linked login
				// plus the other ID already on PlayerData.
				data ["DalvevanID"] = dalvevanID;
				data ["FacebookID"] = facebookID;
				HttpNetwork.Post(ServerUrls.GetUrl("/api/account/merge"),data,MergeAccountCallback);
			} else if (buttonObject.transform.name.Equals ("MergeAccountTargetButton")) {
				BsonDocument data = new BsonDocument ();
				// Same payload as the Current button, with the selected and abandoned user IDs
				// swapped.
				data ["SelectedUserID"] = targetASN;
				data ["AbandonedUserID"] = currentASN;
				data ["DalvevanID"] = dalvevanID;
				data ["FacebookID"] = facebookID;
				HttpNetwork.Post(ServerUrls.GetUrl("/api/account/merge"),data,MergeAccountCallback);
			}
		}

		void LogoutCallback(){
			// IsRelogging is set first, then the saved login ID, password and method are emptied,
			// so no stored credentials remain in PlayerPrefs.
			PlayerPrefs.SetInt ("IsRelogging", 1);
			Messenger.Cleanup ();
			PlayerPrefs.SetString ("LoginID", string.Empty);
			PlayerPrefs.SetString ("LoginPassword", string.Empty);
			PlayerPrefs.SetString("LoginMethod",string.Empty);

			facebookID = string.Empty;
			dalvevanID = string.Empty;
			targetASN = string.Empty;
			currentASN = string.Empty;
			// Unloads the scene that holds this controller, then loads LoginScene.
			SceneController.UnloadScene (this.gameObject.scene);
			SceneController.LoadScene ("LoginScene");
		}

		void MergeAccountCallback(BsonDocument data){
			// A successful merge goes through the full logout, so the player signs in again. On
			// failure the menu closes and input is handed to the error popup, or it is turned back
			// on at once when there is no message.
			if (data["Result"].AsBoolean) {
				LogoutCallback ();
			} else {
				HideMenu();
				Messenger.Broadcast<string>("MainMenuEvent","DeactivateMainMenuInput");
				if(data.Contains("ErrorMessage")){
					PopupDetail popupDetail = new PopupDetail();
					popupDetail.SetPopupDetail(data["ErrorMessage"].AsString,null,delegate() {
						Messenger.Broadcast<string>("MainMenuEvent","ActivateMainMenuInput");
					},PopupEffect.Elastic,PopupEffect.Elastic);
					Messenger.Broadcast<PopupDetail>("ShowPopupEvent",popupDetail);
				}else{
					Messenger.Broadcast<string>("MainMenuEvent","ActivateMainMenuInput");
				}
			}
		}
	}
	}
