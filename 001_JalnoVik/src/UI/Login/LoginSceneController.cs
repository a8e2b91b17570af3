/*
 * Drives the login scene. It listens for button, text-field and disconnect events through
 * Messenger and caches the typed email, password and username. It then starts sign-in, sign-up,
 * Facebook or password-reset requests through LoginManager. A successful provider callback passes
 * an ID and session to DoLogin, which posts them to the account login endpoint; LoginCallback then
 * stores the token and player data and loads the main menu, or shows an error. The last method and
 * credentials are kept in PlayerPrefs and mirrored into RelogData, and the IsRelogging flag
 * decides on start whether to sign in automatically or only prefill the form.
 */
namespace JalnoVik.UI.Login
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Facebook.Unity;
    using CyroNix;
    using CyroNix.Utility;
    using CyroNix.Networking;
    using CyroNix.Login;
    using MongoDB.Bson;
    using TMPro;
    using Data;
    using CyroNix.UI;
    using UI.MainMenu;
    using Assets.Script.JalnoVik;

    public class LoginSceneController : MonoBehaviour
    {
        [SerializeField] private LoginSceneUIController loginSceneUIManager = null;

        /// <summary>
        /// Copied from the stored IsRelogging value in Initialize; true means the scene was
        /// reopened after a disconnect or logout rather than a fresh start.
        /// </summary>
        private bool isRelogging = false;

        [SerializeField] private TextFieldHandler emailTextField = null;
        [SerializeField] private TextFieldHandler passwordTextField = null;

        /// <summary>
        /// When no relogging is pending, this lets Initialize sign in at once with the stored login
        /// method.
        /// </summary>
        [SerializeField] private bool isAutoLogin = true;

        /// <summary>
        /// These three hold the latest text reported by LoginTextEventHandler. The button handlers
        /// validate and send these cached values and never read the text fields directly.
        /// </summary>
        private string email = string.Empty;
        private string password = string.Empty;
        private string username = string.Empty;

        private bool isNetworkUpdate = true;
        private List<string> processDataList = new List<string>();

        private void Start()
        {
            // Each listener added here has a matching RemoveListener in OnDestroy with the same
            // event name and type parameters. Any change must be made in both places.
            Messenger.AddListener("DisconnectEvent", DisconnectEventHandler);
            Messenger.AddListener("DisconnectedEvent", DisconnectedEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("LoginButtonEvent", LoginButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("RegisterButtonEvent", RegisterButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("ForgotPasswordButtonEvent", ForgotPasswordButtonEventHandler);
            Messenger.AddListener<TextFieldHandler>("LoginTextEvent", LoginTextEventHandler);
            Messenger.AddListener<string>("AddToMainThread", AddToMainThread);

            // Listeners are registered before Initialize, so a sign-in that Initialize starts can
            // already be interrupted by a disconnect event.
            Initialize();
        }

        private void AddToMainThread(string message)
        {
            Debug.Log("AddToMainThread LoginScene");
        }

        private void Update()
        {
            if (isNetworkUpdate)
            {
                if (processDataList.Count > 0)
                {
                    ExecuteClientData(processDataList[0]);
                    processDataList.RemoveAt(0);
                }
            }
        }

        private void ExecuteClientData(string dataString)
        {
            if (dataString == "DisconnectedEvent")
            {
                DisconnectedEventHandler();
            }
        }

        private void Initialize()
        {
            loginSceneUIManager.Initialize();

            Debug.Log(PlayerPrefs.GetString("LoginID"));

            // Only a stored value of exactly 1 counts as relogging; a missing key reads as 0.
            isRelogging = PlayerPrefs.GetInt("IsRelogging", 0) == 1 ? true : false;

            RelogData.SetupRelogData();

            // Relogging with the DalvevanID method resets the flag and prefills both fields from
            // the stored credentials instead of signing in. For example, after a disconnect popup
            // sets the flag to 1, the user sees the form filled in and must press sign in again.
            if (isRelogging && PlayerPrefs.GetString("LoginMethod") == "DalvevanID")
            {
                Debug.Log("logout");
                PlayerPrefs.SetInt("IsRelogging", 0);
                email = PlayerPrefs.GetString("LoginID");
                password = PlayerPrefs.GetString("LoginPassword");
                emailTextField.Text = email;
                passwordTextField.Text = password;
            }
            else if (isRelogging && PlayerPrefs.GetString("LoginMethod") == "Facebook")
            {
                Debug.Log("logout facebook");
                PlayerPrefs.SetInt("IsRelogging", 0);
                LoginManager.LogoutFacebook();
                PlayerPrefs.SetString("LoginID", string.Empty);
                PlayerPrefs.SetString("LoginPassword", string.Empty);
                email = PlayerPrefs.GetString("LoginID");
                password = PlayerPrefs.GetString("LoginPassword");
                emailTextField.Text = email;
                passwordTextField.Text = password;
            }
            else
            {
                // Reached on a normal start. If LoginMethod is neither DalvevanID nor Facebook
                // (for example, empty after a failed login), AutoLogin does nothing and the login
                // form stays idle.
                if (isAutoLogin)
                {
                    AutoLogin();
                }
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("DisconnectEvent", DisconnectEventHandler);
            Messenger.RemoveListener("DisconnectedEvent", DisconnectedEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("LoginButtonEvent", LoginButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("RegisterButtonEvent", RegisterButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ForgotPasswordButtonEvent", ForgotPasswordButtonEventHandler);
            Messenger.RemoveListener<TextFieldHandler>("LoginTextEvent", LoginTextEventHandler);
            Messenger.RemoveListener<string>("AddToMainThread", AddToMainThread);
        }

        /// <summary>
        /// Reruns AutoLogin when the incoming code is NoError; any other code is shown as the
        /// description text of the ApplicationErrorCode value.
        /// </summary>
        private void DoAutoLogin(ApplicationErrorCode errorCode)
        {
            if (errorCode == ApplicationErrorCode.NoError)
            {
                AutoLogin();
            }
            else
            {
                loginSceneUIManager.ShowErrorPopup(EnumHelper.GetDescriptionValue<ApplicationErrorCode>(errorCode));
            }
        }

        /// <summary>
        /// Signs in with whichever method is stored in PlayerPrefs and copies the method, and for
        /// DalvevanID the ID and password, into RelogData first. QualetraLoginCallback or
        /// FacebookLoginCallback continues the flow.
        /// </summary>
        private void AutoLogin()
        {
            if (PlayerPrefs.GetString("LoginMethod") == "DalvevanID")
            {
                loginSceneUIManager.ShowLoading("Signing in...");
                RelogData.LoginMethod = "DalvevanID";
                RelogData.LoginID = PlayerPrefs.GetString("LoginID");
                RelogData.Password = PlayerPrefs.GetString("LoginPassword");
                LoginManager.LoginQualetra(PlayerPrefs.GetString("LoginID"), PlayerPrefs.GetString("LoginPassword"), QualetraLoginCallback);
            }
            else if (PlayerPrefs.GetString("LoginMethod") == "Facebook")
            {
                loginSceneUIManager.ShowLoading("Signing in...");
                RelogData.LoginMethod = "Facebook";
                LoginManager.LoginFacebook(FacebookLoginCallback);
            }
        }

        /// <summary>
        /// Hides any loading overlay and shows a one-button popup. Pressing OK sets IsRelogging to
        /// 1 before rerunning Initialize, so the form is prefilled (or cleared for Facebook)
        /// instead of signing in again automatically.
        /// </summary>
        private void DisconnectEventHandler()
        {
            loginSceneUIManager.HideLoading();

            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(
                "Network Disconnected",
                null,
                () =>
                {
                    PlayerPrefs.SetInt("IsRelogging", 1);
                    Initialize();
                    loginSceneUIManager.CancelPopupCallback();
                },
                PopupEffect.Elastic,
                PopupEffect.Elastic);
            loginSceneUIManager.ShowCommonPopup(popupDetail, "OK");
        }

        /// <summary>
        /// Does the same as DisconnectEventHandler for the DisconnectedEvent name, and is also
        /// reached through ExecuteClientData.
        /// </summary>
        private void DisconnectedEventHandler()
        {
            loginSceneUIManager.HideLoading();

            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(
                "Network Disconnected",
                null,
                () =>
                {
                    PlayerPrefs.SetInt("IsRelogging", 1);
                    Initialize();
                    loginSceneUIManager.CancelPopupCallback();
                },
                PopupEffect.Elastic,
                PopupEffect.Elastic);
            loginSceneUIManager.ShowCommonPopup(popupDetail, "OK");
        }

        /// <summary>
        /// Buttons are told apart only by their GameObject name, and the button state is not used.
        /// Email is checked before password, so if both are empty only the email error appears.
        /// </summary>
        private void LoginButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            Debug.Log("LoginButtonEventPressed");

            if (buttonObject.name == "SignInButton")
            {
                if (email == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Email cannot be empty");
                }
                else if (password == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Password cannot be empty");
                }
                else
                {
                    // Credentials are saved before the request is sent, so the next start can auto
                    // sign in with them. QualetraLoginCallback erases them again if the sign-in
                    // fails.
                    PlayerPrefs.SetString("LoginID", email);
                    PlayerPrefs.SetString("LoginPassword", password);
                    PlayerPrefs.SetString("LoginMethod", "DalvevanID");
                    RelogData.LoginID = email;
                    RelogData.Password = password;
                    RelogData.LoginMethod = "DalvevanID";
                    LoginManager.LoginQualetra(email, password, QualetraLoginCallback);
                    loginSceneUIManager.ShowLoading("Signing in...");
                }
            }
            else if (buttonObject.name == "FBButton")
            {
                // Unlike the sign-in branch, no loading overlay is shown while the Facebook login
                // runs.
                PlayerPrefs.SetString("LoginMethod", "Facebook");
                RelogData.LoginMethod = "Facebook";
                LoginManager.LoginFacebook(FacebookLoginCallback);
            }
            else if (buttonObject.name == "CreateNewAccountButton")
            {
                // ShowRegisterPanel blanks the register fields. The cached values are cleared too,
                // so text typed on the login panel cannot pass the sign-up empty checks unseen.
                loginSceneUIManager.ShowRegisterPanel();
                this.username = string.Empty;
                this.email = string.Empty;
                this.password = string.Empty;
            }
            else if (buttonObject.name == "ForgotPasswordButton")
            {
                loginSceneUIManager.ShowForgotPasswordPanel();
                // Only the email is reset, because the reset request uses nothing else.
                this.email = string.Empty;
            }
            else if (buttonObject.name == "BackButton")
            {
                loginSceneUIManager.ShowLoginPanel();
            }
        }

        private void RegisterButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // Requires username, email and password, checked in that order. On success the new
            // account is stored as the DalvevanID login method, so later starts auto sign in with
            // it.
            if (buttonObject.name == "SignUpButton")
            {
                if (username == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Username cannot be empty");
                }
                else if (email == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Email cannot be empty");
                }
                else if (password == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Password cannot be empty");
                }
                else
                {
                    PlayerPrefs.SetString("LoginID", email);
                    PlayerPrefs.SetString("LoginPassword", password);
                    PlayerPrefs.SetString("LoginMethod", "DalvevanID");
                    RelogData.LoginID = email;
                    RelogData.Password = password;
                    RelogData.LoginMethod = "DalvevanID";
                    LoginManager.SignUpQualetra(email, password, username, SignUpQualetraCallback);
                    loginSceneUIManager.ShowLoading("Signing up...");
                }
            }
        }

        private void ForgotPasswordButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (buttonObject.name == "ResetPasswordButton")
            {
                if (email == string.Empty)
                {
                    loginSceneUIManager.ShowErrorPopup("Email cannot be empty");
                }
                else
                {
                    // The request is sent before the loading overlay is shown.
                    // ForgotPasswordQualetraCallback hides it again.
                    LoginManager.ForgotPasswordQualetra(email, ForgotPasswordQualetraCallback);
                    loginSceneUIManager.ShowLoading("Processing data...");
                }
            }
        }

        /// <summary>
        /// Any field whose name matches none of the three is ignored. Fields on different panels
        /// that share a name all write the same cached value.
        /// </summary>
        private void LoginTextEventHandler(TextFieldHandler textField)
        {
            if (textField.name == "EmailTextField")
            {
                email = textField.Text;
            }
            else if (textField.name == "PasswordTextField")
            {
                password = textField.Text;
            }
            else if (textField.name == "UsernameTextField")
            {
                username = textField.Text;
            }
        }

        private void QualetraLoginCallback(ApplicationErrorCode errorCode, BsonDocument data)
        {
            // Loading is hidden first so the panels are active again in both branches.
            // ShowErrorPopup then locks them again while its popup is open.
            loginSceneUIManager.HideLoading();

            if (errorCode == ApplicationErrorCode.NoError)
            {
                // The response must carry DalvevanID and SessionID strings; these become the login
                // ID and session passed to DoLogin.
                RelogData.DalvevanID = data["DalvevanID"].AsString;
                DoLogin(data["DalvevanID"].AsString, "DalvevanID", data["SessionID"].AsString);
            }
            else
            {
                // Clears the stored and mirrored credentials and the HTTP token, so the next start
                // will not auto sign in with rejected credentials.
                PlayerPrefs.SetString("LoginID", string.Empty);
                PlayerPrefs.SetString("LoginPassword", string.Empty);
                PlayerPrefs.SetString("LoginMethod", string.Empty);
                RelogData.LoginID = string.Empty;
                RelogData.Password = string.Empty;
                RelogData.LoginMethod = string.Empty;
                HttpNetwork.SetToken(string.Empty);
                loginSceneUIManager.ShowErrorPopup(EnumHelper.GetDescriptionValue<ApplicationErrorCode>(errorCode));
            }
        }

        private void SignUpQualetraCallback(ApplicationErrorCode errorCode, BsonDocument data)
        {
            loginSceneUIManager.HideLoading();

            if (errorCode == ApplicationErrorCode.NoError)
            {
                RelogData.DalvevanID = data["DalvevanID"].AsString;
                DoLogin(data["DalvevanID"].AsString, "DalvevanID", data["SessionID"].AsString);
            }
            else
            {
                // On failure only the PlayerPrefs entries are cleared; the RelogData values set
                // before the request remain.
                PlayerPrefs.SetString("LoginID", string.Empty);
                PlayerPrefs.SetString("LoginPassword", string.Empty);
                PlayerPrefs.SetString("LoginMethod", string.Empty);
                loginSceneUIManager.ShowErrorPopup(EnumHelper.GetDescriptionValue<ApplicationErrorCode>(errorCode));
            }
        }

        private void FacebookLoginCallback(ApplicationErrorCode errorCode, BsonDocument data)
        {
            if (errorCode == ApplicationErrorCode.NoError)
            {
                // The Facebook ID taken from the response becomes the login ID, and the current
                // Facebook access token string is sent as the session ID.
                PlayerPrefs.SetString("LoginID", data["id"].AsString);
                RelogData.LoginID = data["id"].AsString;
                DoLogin(data["id"].AsString, "Facebook", AccessToken.CurrentAccessToken.TokenString);
                HttpNetwork.SetToken(string.Empty);
                Destroy(null);
            }
            else
            {
                PlayerPrefs.SetString("LoginID", string.Empty);
                PlayerPrefs.SetString("LoginPassword", string.Empty);
                PlayerPrefs.SetString("LoginMethod", string.Empty);
                RelogData.LoginID = string.Empty;
                RelogData.Password = string.Empty;
                RelogData.LoginMethod = string.Empty;
                loginSceneUIManager.ShowErrorPopup(EnumHelper.GetDescriptionValue<ApplicationErrorCode>(errorCode));
            }
        }

        private void ForgotPasswordQualetraCallback(ApplicationErrorCode errorCode, BsonDocument data)
        {
            loginSceneUIManager.HideLoading();
            if (errorCode == ApplicationErrorCode.NoError)
            {
                loginSceneUIManager.ShowErrorPopup("Email to reset your password has been sent, please check your inbox or your spam folder.");
            }
            else
            {
                loginSceneUIManager.ShowErrorPopup(EnumHelper.GetDescriptionValue<ApplicationErrorCode>(errorCode));
            }
        }

        /// <summary>
        /// Marks the session as not relogging, stores the session ID, and posts LoginID,
        /// LoginMethod and SessionID to the login endpoint. The loading overlay stays up until
        /// LoginCallback decides the outcome.
        /// </summary>
        private void DoLogin(string loginID, string method, string sessionID)
        {
            Debug.Log("DoLogin");
            loginSceneUIManager.ShowLoading("Logging in...");
            PlayerPrefs.SetInt("IsRelogging", 0);
            PlayerPrefs.SetString("SessionID", sessionID);
            RelogData.sessionID = sessionID;
            RelogData.IsLogin = true;

            BsonDocument dataSend = new BsonDocument();
            dataSend["LoginID"] = loginID;
            dataSend["LoginMethod"] = method;
            dataSend["SessionID"] = sessionID;

            HttpNetwork.Post(ServerUrls.GetUrl("/api/account/login"), dataSend, LoginCallback);
        }

        /// <summary>
        /// A true Result stores the returned Token, builds PlayerData from the same document and
        /// replaces this scene with MainMenuScene, which destroys this controller and removes its
        /// listeners.
        /// </summary>
        private void LoginCallback(BsonDocument data)
        {
            Debug.Log("LoginCallback, result : " + (data.Contains("Result") ? data["Result"].ToString() : string.Empty));

            if (data["Result"].AsBoolean)
            {
                HttpNetwork.SetToken(data["Token"].AsString);
                PlayerData.SetupPlayerData(data);
                RelogData.IsLogin = true;
                CyroNix.Utility.SceneController.LoadScene("MainMenuScene", LoadType.Single, null);
            }
            else
            {
                // The server's ErrorMessage is preferred; "Network Error" is used only when the
                // response has none.
                string errorMessage = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else
                {
                    errorMessage = "Network Error";
                }
                if (data.Contains("ErrorCode"))
                {
                    // An ErrorCode of 1000 loads RegisterScene without hiding the loading overlay
                    // or showing the message. Any other code, or none, shows the error popup.
                    if (data["ErrorCode"].AsInt32 == 1000)
                    {
                        CyroNix.Utility.SceneController.LoadScene("RegisterScene", LoadType.Single, null);
                    }
                    else
                    {
                        loginSceneUIManager.HideLoading();
                        loginSceneUIManager.ShowErrorPopup(errorMessage);
                    }
                }
                else
                {
                    loginSceneUIManager.HideLoading();
                    loginSceneUIManager.ShowErrorPopup(errorMessage);
                }
            }
        }
    }
}
