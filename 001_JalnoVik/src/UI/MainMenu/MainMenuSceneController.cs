/*
 * Runs the main menu scene. On Start, unless testing, it builds the player avatar, initializes
 * each page and popup controller, shows Home, requests daily-login and resource-store data, and
 * subscribes its handlers to Messenger events raised by other menus. Pages and popups are picked
 * by string name into currActiveMenu and currActivePopup, and later input, refresh and back
 * actions go through those references. Update polls the challenge endpoints on a countdown:
 * challengeState picks the endpoint, and the poll replies and ChallengeEvent messages move it
 * between None, Challenging, ChallengePlaying and ChallengeDone. OnDestroy removes each listener
 * that InitializeMenu added.
 */
using System;
using CyroNix.IAP;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using JalnoVik.UI.MainMenu.Conquest;
using JalnoVik.UI.MainMenu.DailyLogin;
using JalnoVik.UI.MainMenu.Gym;
using JalnoVik.UI.MainMenu.ResourceStore.Diamond;
using JalnoVik.UI.MainMenu.ResourceStore.Money;
using JalnoVik.UI.MainMenu.ResourceStore.Energy;
using JalnoVik.UI.MainMenu.Profile;
using JalnoVik.UI.MainMenu.Settings;
using JalnoVik.UI.MainMenu.Store;
using JalnoVik.UI.MainMenu.Team;
using Assets.Script.JalnoVik;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.SceneManagement;
using JalnoVik.UI.MainMenu.Challenge;
using JalnoVik.UI.MainMenu.Tournament;
using JalnoVik.UI.MainMenu.Training;
using JalnoVik.UI.MainMenu.News;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.UI.MainMenu
{
    public class MainMenuSceneController : MonoBehaviour
    {
        [SerializeField]
        private MainMenuSceneUIController mainMenuUIController;

        [Header("Menu Controller")]
        [SerializeField]
        private HeaderUIController headerUIController;
        [SerializeField]
        private HomeMenuController homeMenuController;
        [SerializeField]
        private ProfileMenuController profileMenuController;
        [SerializeField]
        private ConquestMenuController conquestMenuController;
        [SerializeField]
        private TournamentSceneController tournamentMenuController;
        [SerializeField]
        private ChallengeMenuController challengeMenuController;
        [SerializeField]
        private TrainingMenuController trainingMenuController;
        [SerializeField]
        private GymMenuController gymMenuController;
        [SerializeField]
        private StoreMenuController storeMenuController;
        [SerializeField]
        private TeamMenuController teamMenuController;
        [SerializeField]
        private NewsMenuController newsMenuController;

        /// <summary>
        /// Page that receives input activation, refresh and hide calls; it is null until the first
        /// ShowMenuEventHandler call, which InitializeMenu makes with "Home".
        /// </summary>
        private BaseMenuController currActiveMenu;
        /// <summary>
        /// Name last passed to ShowMenuEventHandler; "Home" makes the back button quit the
        /// application, and "Home", "Profile" and "Team" keep the avatar visible.
        /// </summary>
        private string currMenu = "Home";

        [Header("Popup Menu Controller")]
        [SerializeField]
        private DailyLoginMenuController dailyLoginMenuController;
        [SerializeField]
        private EnergyStoreMenuController energyStoreMenuController;
        [SerializeField]
        private MoneyStoreMenuController moneyStoreMenuController;
        [SerializeField]
        private DiamondStoreMenuController diamondStoreMenuController;
        [SerializeField]
        private SettingsMenuController settingsMenuController;

        private BaseMenuController currActivePopup;
        /// <summary>
        /// An empty value means no popup is open; the header, back and avatar button handlers
        /// ignore presses while it holds a name, and only HidePopupMenuEventHandler empties it
        /// again.
        /// </summary>
        private string currPopupMenu = string.Empty;

        [Header("")]
        [SerializeField]
        private CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;

        /// <summary>
        /// True for exitTime seconds after the first Escape press; a second press inside that
        /// window quits.
        /// </summary>
        private bool isExiting;

        [Header("Challenge")]
        private ChallengeState challengeState = ChallengeState.None;
        /// <summary>
        /// True when this player sent the challenge through ChallengeEvent, false when it arrived
        /// through the check poll; CheckChallengeScoreEventHandler uses it to decide which side of
        /// the result each score belongs to.
        /// </summary>
        private bool isChallenger;
        /// <summary>
        /// Appended to the check-status and check-score URLs; it is set to -1 once a result has
        /// been shown.
        /// </summary>
        private int challengeID;
        private int challengeSportID;
        private string challengeEnemyName;
        /// <summary>
        /// Filled by the "Done" action and paired with the opponent's score from the check-score
        /// reply.
        /// </summary>
        private int challengeSelfScore;

        [Header("Toast")]
        private float exitTime = 1f;

        /// <summary>
        /// Seconds until the next challenge poll; each poll sets it to 3 or 2 depending on the
        /// state that was polled.
        /// </summary>
        private float challengePingTime = 3f;

        /// <summary>
        /// While true the poll countdown is paused, not reset, so polling resumes from the
        /// remaining time once the status changes back.
        /// </summary>
        private bool isCurrentlyBusy;

        [Header("")]
        [SerializeField]
        private bool isTesting;
        [SerializeField]
        private GameObject testingObject;

        private void Start()
        {
            if (!isTesting)
            {
                InitializeMenu();
            }
        }

        /// <summary>
        /// Runs in the editor when inspector values change, so testingObject follows isTesting
        /// without entering play mode; testingObject must be assigned.
        /// </summary>
        private void OnValidate()
        {
            if (isTesting)
            {
                testingObject.gameObject.SetActive(true);
            }
            else
            {
                testingObject.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The avatar is created first because InitializeAvatar replaces characterController with
        /// the new instance, and the profile, gym and team controllers plus ShowMenuEventHandler
        /// all use that reference. The money and diamond stores are not initialized here; they get
        /// the server document in ResourceStoreDataCallback.
        /// </summary>
        public void InitializeMenu()
        {
            Debug.Log("<color=red>InitializeMenu</color>");
            AudioManager.PlayBGM("MainMenu", true);

            InitializeAvatar();

            mainMenuUIController.Initialize();

            headerUIController.SetHeaderData();

            IAPManager.InitializeIAP();

            homeMenuController.InitializeController();
            profileMenuController.InitializeController();
            profileMenuController.InitializeCharacter(characterController);
            conquestMenuController.InitializeController();
            tournamentMenuController.InitializeController();
            challengeMenuController.InitializeController();
            trainingMenuController.InitializeController();
            gymMenuController.InitializeController();
            gymMenuController.InitializeCharacter(characterController);
            storeMenuController.InitializeController();
            teamMenuController.InitializeController();
            teamMenuController.InitializeCharacter(characterController);

            energyStoreMenuController.InitializeController();

            settingsMenuController.InitializeController();

            dailyLoginMenuController.InitializeController();

            newsMenuController.InitializeController();

            // Showing Home before any listener is added gives currActiveMenu a value before a
            // menu, popup or input event can reach a handler that calls into it.
            ShowMenuEventHandler("Home");

            // Both requests run with callbacks, and their replies can arrive in either order; a
            // successful daily-login reply opens the DailyLogin popup through SetAttendance's
            // callback.
            HttpNetwork.Get(ServerUrls.GetUrl("/api/daily-login"), DailyLoginDataCallback);
            HttpNetwork.Get(ServerUrls.GetUrl("/api/store/resource-data"), ResourceStoreDataCallback);

            Messenger.AddListener<PopupDetail>("ShowPopupEvent", ShowPopupEventHandler);
            Messenger.AddListener<PopupDetail>("TournamentErrorEvent", ShowTournamentErrorPopupEventHandler);
            Messenger.AddListener<PopupDetail, string, string>("ShowConfirmationPopupEvent", ShowConfirmationPopupEventHandler);
            Messenger.AddListener<string, PopupDetail>("ShowInsufficientResourcePopupEvent", ShowInsufficientResourcePopupEventHandler);

            Messenger.AddListener<string>("ChangeHeaderTextEvent", ChangeHeaderTextEventHandler);

            Messenger.AddListener<string>("ShowLoadingEvent", ShowLoadingEventHandler);
            Messenger.AddListener("HideLoadingEvent", HideLoadingEventHandler);

            Messenger.AddListener<Action>("ShowSceneLoadingEvent", ShowSceneLoadingEventHandler);
            Messenger.AddListener("HideSceneLoadingEvent", HideSceneLoadingEventHandler);

            Messenger.AddListener<string>("ShowMenuEvent", ShowMenuEventHandler);
            Messenger.AddListener<string>("ShowPopupMenuEvent", ShowPopupMenuEventHandler);
            Messenger.AddListener("HidePopupMenuEvent", HidePopupMenuEventHandler);

            Messenger.AddListener<string>("HeaderEvent", HeaderEventHandler);
            Messenger.AddListener<string>("MainMenuEvent", MainMenuEventHandler);
            Messenger.AddListener<string>("ChangePlayerStatus", ChangePlayerStatusEventHandler);
            Messenger.AddListener<string, BsonDocument>("ChallengeEvent", ChallengeEventHandler);
            Messenger.AddListener("DisconnectEvent", DisconnectEventHandler);

            Messenger.AddListener<ButtonHandler, ButtonState>("HeaderButtonEvent", HeaderButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("BackButtonEvent", BackButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("AvatarMenuButtonEvent", AvatarMenuButtonEventHandler);
        }

        /// <summary>
        /// Mirrors the subscriptions in InitializeMenu one to one, with the same event names and
        /// handler signatures, so any listener added there needs a matching removal here.
        /// </summary>
        private void OnDestroy()
        {
            Messenger.RemoveListener<PopupDetail>("ShowPopupEvent", ShowPopupEventHandler);
            Messenger.RemoveListener<PopupDetail>("TournamentErrorEvent", ShowTournamentErrorPopupEventHandler);
            Messenger.RemoveListener<PopupDetail, string, string>("ShowConfirmationPopupEvent", ShowConfirmationPopupEventHandler);
            Messenger.RemoveListener<string, PopupDetail>("ShowInsufficientResourcePopupEvent", ShowInsufficientResourcePopupEventHandler);

            Messenger.RemoveListener<string>("ChangeHeaderTextEvent", ChangeHeaderTextEventHandler);

            Messenger.RemoveListener<string>("ShowLoadingEvent", ShowLoadingEventHandler);
            Messenger.RemoveListener("HideLoadingEvent", HideLoadingEventHandler);

            Messenger.RemoveListener<Action>("ShowSceneLoadingEvent", ShowSceneLoadingEventHandler);
            Messenger.RemoveListener("HideSceneLoadingEvent", HideSceneLoadingEventHandler);

            Messenger.RemoveListener<string>("ShowMenuEvent", ShowMenuEventHandler);
            Messenger.RemoveListener<string>("ShowPopupMenuEvent", ShowPopupMenuEventHandler);
            Messenger.RemoveListener("HidePopupMenuEvent", HidePopupMenuEventHandler);

            Messenger.RemoveListener<string>("HeaderEvent", HeaderEventHandler);
            Messenger.RemoveListener<string>("MainMenuEvent", MainMenuEventHandler);
            Messenger.RemoveListener<string>("ChangePlayerStatus", ChangePlayerStatusEventHandler);
            Messenger.RemoveListener <string, BsonDocument> ("ChallengeEvent",ChallengeEventHandler);
            Messenger.RemoveListener("DisconnectEvent", DisconnectEventHandler);

            Messenger.RemoveListener<ButtonHandler, ButtonState>("HeaderButtonEvent", HeaderButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("BackButtonEvent", BackButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("AvatarMenuButtonEvent", AvatarMenuButtonEventHandler);
        }

        /// <summary>
        /// The factory prefab is cloned under avatarHolder, and its CharacterController becomes the
        /// scene's avatar, replacing any inspector value. Its local transform is scaled by 4 on
        /// each axis, offset, and turned 180 degrees about Y. Then the saved avatar data from
        /// PlayerData is applied and the idle animation starts.
        /// </summary>
        public void InitializeAvatar()
        {
            characterController = Instantiate(CharacterFactory.GetCharacter(Gender.Null).GetComponent<CharacterController>(), avatarHolder.transform);
            characterController.transform.localScale = new Vector3(4f, 4f, 4f);
            characterController.transform.localPosition = new Vector3(0, -4, -2);
            characterController.transform.eulerAngles = new Vector3(0, 180, 0);
            characterController.InitializeCharacter(PlayerData.PlayerAvatar);
            characterController.SetIdleAnimation();
            characterController.PlayAnimation("CommonIdleStandard", 0);
        }

        /// <summary>
        /// On success the same document is passed to both the money and the diamond store
        /// controllers. On failure the server's ErrorMessage, or "Network Error" when it is absent,
        /// is shown in a popup whose confirm action loads LoginScene, so the menu cannot be used
        /// without store data.
        /// </summary>
        private void ResourceStoreDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                moneyStoreMenuController.InitializeController(data);
                diamondStoreMenuController.InitializeController(data);
            }
            else
            {
                string errorMessage = string.Empty;

                if (data.Contains("ErrorMessage") == true)
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else
                {
                    errorMessage = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(errorMessage, null, () =>
                {
                    SceneManager.LoadScene("LoginScene");
                },
                PopupEffect.Elastic, PopupEffect.Elastic);

                ShowPopupEventHandler(popupDetail);
            }
        }

        /// <summary>
        /// On success the attendance count in DailyLoginData goes to the daily-login controller
        /// together with DailyLoginCallback. On failure the popup's confirm action is empty, so the
        /// player stays on the main menu.
        /// </summary>
        private void DailyLoginDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                dailyLoginMenuController.SetAttendance(data["DailyLoginData"].AsInt32, DailyLoginCallback);
            }
            else
            {
                string errorMessage = string.Empty;

                if (data.Contains("ErrorMessage") == true)
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else
                {
                    errorMessage = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(errorMessage, null, () =>
                {

                },
                PopupEffect.Elastic, PopupEffect.Elastic);

                ShowPopupEventHandler(popupDetail);
            }
        }

        /// <summary>
        /// Goes through ShowPopupMenuEventHandler so the header and the current page lose input
        /// while the daily-login popup is open.
        /// </summary>
        private void DailyLoginCallback()
        {
            Debug.Log("DailyLoginCallback");
            ShowPopupMenuEventHandler("DailyLogin");
        }

        /// <summary>
        /// These loading and popup handlers pass each Messenger payload unchanged to
        /// mainMenuUIController, which owns the actual panels.
        /// </summary>
        private void ShowLoadingEventHandler(string message)
        {
            mainMenuUIController.ShowLoading(message);
        }

        private void HideLoadingEventHandler()
        {
            mainMenuUIController.HideLoading();
        }

        private void ShowSceneLoadingEventHandler(Action onCompleteCallback)
        {
            mainMenuUIController.ShowSceneLoading(onCompleteCallback);
        }

        private void HideSceneLoadingEventHandler()
        {
            mainMenuUIController.HideSceneLoading();
        }

        private void ShowPopupEventHandler(PopupDetail popupDetail)
        {
            mainMenuUIController.ShowPopup(popupDetail);
        }

        private void ShowReconnectPopupEventHandler(PopupDetail popupDetail)
        {
            mainMenuUIController.ShowReconnectPopup(popupDetail);
        }

        private void ShowTournamentErrorPopupEventHandler(PopupDetail popupDetail)
        {
            mainMenuUIController.ShowTournamentErrorPopup(popupDetail);
        }

        private void ShowConfirmationPopupEventHandler(PopupDetail popupDetail, string success, string cancel)
        {
            mainMenuUIController.ShowConfirmationPopup(popupDetail, success, cancel);
        }

        private void ShowInsufficientResourcePopupEventHandler(string resource, PopupDetail popupDetail)
        {
            mainMenuUIController.ShowInsufficientResourcePopup(resource, popupDetail);
        }

        private void ChangeHeaderTextEventHandler(string menuName)
        {
            headerUIController.SetHeaderText(menuName);
        }

        /// <summary>
        /// Names are compared exactly and are case-sensitive. For example, "Gym" selects
        /// gymMenuController, shows it, hides the avatar because Gym is not Home, Profile or Team,
        /// and then sets the header menu to "Gym".
        /// </summary>
        private void ShowMenuEventHandler(string menuName)
        {
            if (menuName == "Home")
            {
                currActiveMenu = homeMenuController;
            }
            else if (menuName == "Conquest")
            {
                currActiveMenu = conquestMenuController;
            }
            else if (menuName == "Challenge")
            {
                currActiveMenu = challengeMenuController;
            }
            else if (menuName == "Tournament")
            {
                currActiveMenu = tournamentMenuController;
            }
            else if (menuName == "Profile")
            {
                currActiveMenu = profileMenuController;
            }
            else if (menuName == "Training")
            {
                currActiveMenu = trainingMenuController;
            }
            else if (menuName == "Gym")
            {
                currActiveMenu = gymMenuController;
            }
            else if (menuName == "Store")
            {
                currActiveMenu = storeMenuController;
            }
            else if (menuName == "Team")
            {
                currActiveMenu = teamMenuController;
            }
            else if (menuName == "News")
            {
                Debug.Log("NewsButtonPressed");
                currActiveMenu = newsMenuController;
            }

            currMenu = menuName;
            currActiveMenu.ShowMenu();

            // The avatar restarts its standing idle each time one of these pages is shown, which
            // clears any pose started by the avatar button.
            if (currMenu == "Home"
                || currMenu == "Profile"
                || currMenu == "Team")
            {
                characterController.gameObject.SetActive(true);
                characterController.PlayAnimation("CommonIdleStandard", 0);
            }
            else
            {
                characterController.gameObject.SetActive(false);
            }

            headerUIController.SetHeaderMenu(currMenu);

        }

        /// <summary>
        /// The full Activate and Deactivate events also start or stop the menu music and toggle the
        /// whole menu UI. On activation the current page and the header data are refreshed. The
        /// "Input" variants only toggle header and page input. Any other event name is ignored.
        /// </summary>
        private void MainMenuEventHandler(string eventName)
        {
            if (eventName == "ActivateMainMenu")
            {
                AudioManager.PlayBGM("MainMenu", true);
                mainMenuUIController.ActivateMainMenu();
                currActiveMenu.ActivateInput();

                currActiveMenu.RefreshMenu();
                headerUIController.SetHeaderData();
            }
            else if (eventName == "DeactivateMainMenu")
            {
                AudioManager.StopBGM();
                mainMenuUIController.DeactivateMainMenu();
                currActiveMenu.DeactivateInput();
            }
            else if (eventName == "ActivateMainMenuInput")
            {
                headerUIController.ActivateHeader();
                currActiveMenu.ActivateInput();
            }
            else if (eventName == "DeactivateMainMenuInput")
            {
                headerUIController.DeactivateHeader();
                currActiveMenu.DeactivateInput();
            }
        }

        /// <summary>
        /// Only the exact string "Busy" pauses challenge polling; any other value resumes it.
        /// </summary>
        private void ChangePlayerStatusEventHandler(string action)
        {
            if (action == "Busy")
            {
                isCurrentlyBusy = true;
            }
            else
            {
                isCurrentlyBusy = false;
            }
        }

        /// <summary>
        /// This handles challenge events pushed from other menus. "Challenge" records an outgoing
        /// challenge sent by this player and starts status polling. The other actions mirror the
        /// poll replies handled in CheckChallengeStatusEventHandler; "Done" (from GameManager, once
        /// the score is submitted) records our score and starts the opponent's score poll.
        /// "Challenge" is a separate if from the Accepted/Rejected/Cancel/Done chain, so it never
        /// also triggers one of those.
        /// </summary>
        private void ChallengeEventHandler(string action, BsonDocument data = null)
        {
            if (action == "Challenge")
            {
                isChallenger = true;
                // data must be non-null for the "Challenge" and "Done" actions. The other actions
                // do not read it.
                challengeID = data["ChallengeID"].AsInt32;
                challengeSportID = data["SportID"].AsInt32;
                challengeEnemyName = data["ChallengerName"].AsString;
                challengeState = ChallengeState.Challenging;
            }

            // Input is switched back on before LoadChallengeGame, which then deactivates the main
            // menu UI.
            if (action == "Accepted")
            {
                challengeMenuController.HideWaitOpponentPanel();
                MainMenuEventHandler("ActivateMainMenuInput");

                LoadChallengeGame();
            }
            else if (action == "Rejected")
            {
                challengeMenuController.HideWaitOpponentPanel();

                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail("Challenge Rejected", null, () =>
                {
                    MainMenuEventHandler("ActivateMainMenuInput");
                },
                    PopupEffect.Elastic, PopupEffect.Elastic);

                mainMenuUIController.ShowPopup(popupDetail);
                // Going back to None makes Update resume polling for incoming challenges.
                challengeState = ChallengeState.None;
            }
            else if (action == "Cancel")
            {
                mainMenuUIController.HideChallengePopup();
                challengeMenuController.HideWaitOpponentPanel();

                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail("Challenge Canceled", null, () =>
                {
                    MainMenuEventHandler("ActivateMainMenuInput");
                },
                    PopupEffect.Elastic, PopupEffect.Elastic);

                mainMenuUIController.ShowPopup(popupDetail);
                challengeState = ChallengeState.None;
            }
            else if (action == "Done")
            {
                // ChallengeDone makes Update poll check-score for the opponent's result every 3
                // seconds.
                challengeSelfScore = data["Score"].AsInt32;
                challengeState = ChallengeState.ChallengeDone;
            }
        }

        /// <summary>
        /// Handles the reply to the poll made in the None state. A ChallengeID in the reply means
        /// another player challenged this one: the challenge details are stored with this player as
        /// the challenged side, the accept popup is shown, and the state moves to Challenging so
        /// Update switches to check-status polling. Without a ChallengeID the state stays None.
        /// </summary>
        private void CheckChallengeEventHandler(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                if (data.Contains("ChallengeID") == true)
                {
                    isChallenger = false;
                    challengeID = data["ChallengeID"].AsInt32;
                    challengeSportID = data["SportID"].AsInt32;
                    challengeEnemyName = data["ChallengerName"].AsString;
                    mainMenuUIController.ShowChallengePopup(challengeEnemyName, challengeSportID, challengeID);
                    challengeState = ChallengeState.Challenging;
                }
                else
                {
                    Debug.Log("No Challenge Currently");
                }
            }
            else
            {
                Debug.Log("Network Problem");
            }
        }

        /// <summary>
        /// Challenging is used by both the sender and the receiver, so the cancel path hides both
        /// the incoming-challenge popup and the wait panel. "Accepted" is checked before
        /// "Canceled", so a reply carrying both keys is treated as an answer. A reply with neither
        /// key leaves the state unchanged, and the next poll follows in 2 seconds.
        /// </summary>
        private void CheckChallengeStatusEventHandler(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                if (data.Contains("Accepted") == true)
                {
                    if (data["Accepted"].AsBoolean == true)
                    {
                        challengeMenuController.HideWaitOpponentPanel();
                        MainMenuEventHandler("ActivateMainMenuInput");
                        LoadChallengeGame();
                    }
                    else
                    {
                        challengeMenuController.HideWaitOpponentPanel();

                        PopupDetail popupDetail = new PopupDetail();
                        popupDetail.SetPopupDetail("Challenge Rejected", null, () =>
                        {
                            MainMenuEventHandler("ActivateMainMenuInput");
                        },
                            PopupEffect.Elastic, PopupEffect.Elastic);

                        mainMenuUIController.ShowPopup(popupDetail);
                        challengeState = ChallengeState.None;
                    }
                }
                else if (data.Contains("Canceled") == true)
                {
                    mainMenuUIController.HideChallengePopup();
                    challengeMenuController.HideWaitOpponentPanel();

                    PopupDetail popupDetail = new PopupDetail();

                    popupDetail.SetPopupDetail("Challenge Canceled", null, () =>
                    {
                        MainMenuEventHandler("ActivateMainMenuInput");
                    },
                        PopupEffect.Elastic, PopupEffect.Elastic);

                    mainMenuUIController.ShowPopup(popupDetail);
                    challengeState = ChallengeState.None;
                }
                else
                {
                    Debug.Log("No Reply yet");
                }
            }
            else
            {
                Debug.Log("Network Problem");
            }
        }

        /// <summary>
        /// Builds the result with the same layout for either role. For example, if this player sent
        /// the challenge and scored 120 while the reply's Score is 95, ChallengerScore is 120,
        /// ChallengedScore is 95, and ChallengerName is the local Username. The challenge fields
        /// are then cleared and the state returns to None, so polling goes back to checking for new
        /// challenges.
        /// </summary>
        private void CheckChallengeScoreEventHandler(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                if (data.Contains("Score"))
                {
                    BsonDocument doc = new BsonDocument();
                    doc["IsChallenger"] = isChallenger;

                    if (isChallenger)
                    {
                        doc["ChallengerScore"] = challengeSelfScore;
                        doc["ChallengedScore"] = data["Score"].AsInt32;
                        doc["ChallengerName"] = PlayerData.Username;
                        doc["ChallengedName"] = challengeEnemyName;
                    }
                    else
                    {
                        doc["ChallengerScore"] = data["Score"].AsInt32;
                        doc["ChallengedScore"] = challengeSelfScore;
                        doc["ChallengerName"] = challengeEnemyName;
                        doc["ChallengedName"] = PlayerData.Username;
                    }

                    mainMenuUIController.ShowChallengeResult(doc);
                    isChallenger = false;
                    challengeID = -1;
                    challengeSportID = -1;
                    challengeEnemyName = string.Empty;
                    challengeSelfScore = -1;
                    challengeState = ChallengeState.None;
                }
                else
                {
                    Debug.Log("Enemy Not Done Yet");
                }
            }
            else
            {
                Debug.Log("Network Problem");
            }
        }

        /// <summary>
        /// Loading is hidden and the panel is deactivated before the popup, so the popup is the
        /// only way forward. Its confirm action stores IsRelogging as 1 in PlayerPrefs, clears
        /// Messenger, unloads this scene and loads LoginScene.
        /// </summary>
        private void DisconnectEventHandler()
        {
            HideLoadingEventHandler();
            mainMenuUIController.DeactivatePanel();

            PopupDetail popupDetail = new PopupDetail();

            popupDetail.SetPopupDetail("Network Disconnected. Returning to Login Page", null, () =>
            {
                PlayerPrefs.SetInt("IsRelogging", 1);

                Messenger.Cleanup();
                SceneController.UnloadScene(gameObject.scene);

                SceneManager.LoadScene("LoginScene");
            },
                PopupEffect.Elastic, PopupEffect.Elastic);

            ShowPopupEventHandler(popupDetail);
        }

        /// <summary>
        /// Header and page input are turned off before the popup is shown, and
        /// HidePopupMenuEventHandler turns the page input back on. The names handled are
        /// DailyLogin, EnergyStore, MoneyStore, DiamondStore and Setting.
        /// </summary>
        private void ShowPopupMenuEventHandler(string popupMenuName)
        {
            headerUIController.DeactivateHeader();
            currActiveMenu.DeactivateInput();

            currPopupMenu = popupMenuName;

            if (currPopupMenu == "DailyLogin")
            {
                currActivePopup = dailyLoginMenuController;
            }

            if (currPopupMenu == "EnergyStore")
            {
                
                currActivePopup = energyStoreMenuController;
            }
            else if (currPopupMenu == "MoneyStore")
            {
                currActivePopup = moneyStoreMenuController;
            }
            else if (currPopupMenu == "DiamondStore")
            {
                currActivePopup = diamondStoreMenuController;
            }
            else if (currPopupMenu == "Setting")
            {
                currActivePopup = settingsMenuController;
            }

            currActivePopup.ShowMenu();
        }

        /// <summary>
        /// Clears the popup tracking so that the header, back and avatar button handlers accept
        /// presses again.
        /// </summary>
        private void HidePopupMenuEventHandler()
        {
            currActiveMenu.ActivateInput();
            currActivePopup = null;
            currPopupMenu = string.Empty;
        }

        private void HeaderEventHandler(string eventName)
        {
            if (eventName == "Reset")
            {
                headerUIController.SetHeaderData();
            }
        }

        /// <summary>
        /// The popup name comes from the button object's name with every "Button" removed; for
        /// example, "MoneyStoreButton" opens "MoneyStore". Presses are ignored while a popup is
        /// open.
        /// </summary>
        private void HeaderButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (currPopupMenu == string.Empty)
            {
                ShowPopupMenuEventHandler(buttonObject.name.Replace("Button", string.Empty));
            }
        }

        /// <summary>
        /// On Home the back button quits the application; on any other page it asks that page to
        /// hide itself.
        /// </summary>
        private void BackButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (currPopupMenu == string.Empty)
            {
                if (currMenu == "Home")
                {
                    Application.Quit();
                }
                else
                {
                    currActiveMenu.HideMenu();
                }
            }
        }

        /// <summary>
        /// Male avatars play the male pose and every other gender value plays the female pose; in
        /// both cases the standing idle is queued to follow.
        /// </summary>
        private void AvatarMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (currPopupMenu == string.Empty)
            {
                if (characterController.GetGender() == Gender.Male)
                {
                    characterController.PlayAnimation("CommonIdlePoseMale", 0);
                    characterController.QueueAnimation("CommonIdleStandard");
                }
                else
                {
                    characterController.PlayAnimation("CommonIdlePoseFemale", 0);
                    characterController.QueueAnimation("CommonIdleStandard");
                }
            }
        }

        /// <summary>
        /// The GameManager statics are set before StartLoadGame. The stored sport ID is cast
        /// directly to the Sport enum. Setting ChallengePlaying stops Update from sending poll
        /// requests while the game runs. The "ChallengeFriend" achievement counter goes up by 1 for
        /// both the sender and the receiver.
        /// </summary>
        private void LoadChallengeGame()
        {
            mainMenuUIController.DeactivateMainMenu();
            challengeState = ChallengeState.ChallengePlaying;

            GameManager.ChallengeID = challengeID;
            GameManager.GameType = GameType.Challenge;
            GameManager.SportType = (Sport)challengeSportID;
            GameManager.StartLoadGame();

            PlayerData.Achievement.AddConditionValue("ChallengeFriend", 1);
        }

        private void Update()
        {
            if(isCurrentlyBusy == false)
            {
                // For example, in Challenging with challengeID 42, a request to the check-status
                // URL ending in "/42" is sent and the timer is set to 2 seconds.
                challengePingTime -= Time.deltaTime;

                if (challengePingTime <= 0f)
                {
                    if (challengeState == ChallengeState.None)
                    {
                        challengePingTime = 3f;
                        HttpNetwork.Get(ServerUrls.GetUrl("/api/challenge/check"), CheckChallengeEventHandler);
                    }
                    else if (challengeState == ChallengeState.Challenging)
                    {
                        challengePingTime = 2f;
                        HttpNetwork.Get(ServerUrls.GetUrl("/api/challenge/check-status") + "/" + challengeID, CheckChallengeStatusEventHandler);
                    }
                    else if (challengeState == ChallengeState.ChallengePlaying)
                    {

                    }
                    else if (challengeState == ChallengeState.ChallengeDone)
                    {
                        challengePingTime = 3f;
                        HttpNetwork.Get(ServerUrls.GetUrl("/api/challenge/check-score") + "/" + challengeID, CheckChallengeScoreEventHandler);
                    }
                    Debug.Log(challengeState.ToString() + " wait " + challengePingTime + "s");
                }
            }


            // Escape handling runs only while exactly one scene is loaded.
            if (SceneManager.sceneCount == 1)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (isExiting == false)
                    {
                        exitTime = 1f;
                        isExiting = true;
                        Toast.Show("Press back again to close", false);
                    }
                    else
                    {
                        Application.Quit();
                    }
                }

                // Example: Escape at 0 seconds opens a 1-second window. A second press at 0.6
                // seconds quits. At 1.2 seconds isExiting is already false, so a press there shows
                // the toast again instead of quitting.
                if (isExiting == true)
                {
                    exitTime -= Time.deltaTime;

                    if (exitTime <= 0)
                    {
                        isExiting = false;
                    }
                }
            }
        }
    }
}
