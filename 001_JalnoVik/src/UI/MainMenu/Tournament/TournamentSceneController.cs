/*
 * Drives the tournament menu by turning button events from the Messenger into HTTP requests
 * against the tournament API, whose callbacks update PlayerData, GameManager and the UI
 * controller. ShowMenu starts a first load: tournament data comes first, and room data follows
 * only when the player is already in a tournament. Flags shared between the callbacks and Update
 * stop the 5-second refresh from overlapping a pending load. Main menu input is switched off
 * around each request and switched back on by the matching callback or by the close action of its
 * popup. The four listeners added in InitializeController are removed again in OnDestroy.
 */
#region Library

using Assets.Script.JalnoVik;
using JalnoVik.Data;
using JalnoVik.Game;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using MongoDB.Bson;
using System;
using UnityEngine;

#endregion

namespace JalnoVik.UI.MainMenu.Tournament
{
    public class TournamentSceneController : BaseMenuController
    {
        #region Property
        /// <summary>
        /// Cast from the base menuUIController at initialization; every UI change in this
        /// controller goes through it.
        /// </summary>
        private TournamentSceneUIController tournamentSceneUIController;

        /// <summary>
        /// Tournament sent by JoinTournament. It is set when an open panel is tapped, cleared by
        /// the periodic refresh, and reloaded from PlayerData.CurrentTournament when tournament
        /// data arrives, where empty means no joined tournament.
        /// </summary>
        private string tournamentID;
        private string tournamentRoomID;

        /// <summary>
        /// Seconds counted while the select menu is idle; Update resets it after passing 5.
        /// </summary>
        private float refreshTournamentDataTimer;

        /// <summary>
        /// True from the tournament-data request until it succeeds or its error popup closes; while
        /// it is set, a due refresh is skipped.
        /// </summary>
        private bool isUpdatingTournament;
        /// <summary>
        /// True from ShowMenu until the first load finishes. Only in that case do the callbacks
        /// reactivate main menu input, and while it is set the periodic refresh does not run.
        /// </summary>
        private bool isShowingMenu;

        /// <summary>
        /// Set when a leaderboard is requested and cleared by either leaderboard callback whatever
        /// the result, so the periodic refresh waits for the leaderboard.
        /// </summary>
        private bool isLoadingLeaderboard;
        #endregion

        #region Initialize

        public override void InitializeController()
        {
            // The guard keeps a second call from adding the four Messenger listeners again.
            if (!isInitialized)
            {
                base.InitializeController();

                tournamentSceneUIController = menuUIController as TournamentSceneUIController;

                tournamentSceneUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState, TournamentPanel>("TournamentPanelButtonEvent", TournamentPanelButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("LeaderboardButtonEvent", TournamentLeaderboardButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("TournamentButtonEvent", TournamentButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, SportGroup>("TournamentSportButtonEvent", TournamentSportButtonEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState, TournamentPanel>("TournamentPanelButtonEvent", TournamentPanelButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("LeaderboardButtonEvent", TournamentLeaderboardButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("TournamentButtonEvent", TournamentButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, SportGroup>("TournamentSportButtonEvent", TournamentSportButtonEventHandler);
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// A panel that is unlocked and not finished opens its details and records its ID for a
        /// later join; any other panel just flips to its other side.
        /// </summary>
        private void TournamentPanelButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, TournamentPanel tournamentPanel)
        {
            if (AcceptInput)
            {
				if (tournamentPanel.IsUnlocked && !tournamentPanel.isFinished)
                {
                    tournamentID = tournamentPanel.TournamentID;

                    tournamentSceneUIController.ShowTournamentDetailsPanel(tournamentID);
                }
                else
                {
                    tournamentPanel.DoChangeSide();
                }
            }
        }

        private void TournamentLeaderboardButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                isLoadingLeaderboard = true;

                // The request is chosen by the button's GameObject name. The loading text and the
                // main menu lock below are applied in any case, and the callbacks undo them.
                if (buttonObject.name == "TournamentLeaderboardButton")
                {
                    HttpNetwork.Get(ServerUrls.GetUrl("/api/tournament/leaderboard"), TournamentLeaderboardDataCallback);
                }
                else if (buttonObject.name == "EventLeaderboardButton")
                {
                    HttpNetwork.Get(ServerUrls.GetUrl("/api/tournament/leaderboard/tormenex"), EventLeaderboardDataCallback);
                }

                Messenger.Broadcast<string>("ShowLoadingEvent", "Loading Leaderboard");
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            }
        }

        private void TournamentSportButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, SportGroup sportGroup)
        {
            if (AcceptInput)
            {
                // Only sports not yet cleared can be selected.
                if (!sportGroup.IsCleared)
                {
                    tournamentSceneUIController.SetSelectedSport(sportGroup);
                }
            }
        }

        private void TournamentButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name == "JoinButton")
                {
                    // Joining needs TournamentTime above 120, and the same threshold gates
                    // PlayButton below.
                    if (tournamentSceneUIController.TournamentDetailPanel.TournamentTime > 120)
                    {
                        // Tournament "TUR401" needs head "HEA4001", a body from "BOD4001" to
                        // "BOD4008", pants from "PAN4001" to "PAN4008", and at least one "ITE4001"
                        // item. When both checks fail, the equipment message wins over the ticket
                        // message.
                        if(tournamentSceneUIController.TournamentDetailPanel.TournamentID == "TUR401")
                        {
                            bool hasEquipment = true;
                            bool hasTicket = true;

                            if(PlayerData.PlayerAvatar.HeadAvatar != "HEA4001")
                            {
                                hasEquipment = false;
                            }

                            if (PlayerData.PlayerAvatar.BodyAvatar != "BOD4001" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4002" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4003" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4004" &&
                                PlayerData.PlayerAvatar.BodyAvatar != "BOD4005" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4006" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4007" && PlayerData.PlayerAvatar.BodyAvatar != "BOD4008")
                            {
                                hasEquipment = false;
                            }

                            if (PlayerData.PlayerAvatar.PantsAvatar != "PAN4001" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4002" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4003" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4004" &&
                                PlayerData.PlayerAvatar.PantsAvatar != "PAN4005" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4006" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4007" && PlayerData.PlayerAvatar.PantsAvatar != "PAN4008")
                            {
                                hasEquipment = false;
                            }

                            if(PlayerData.GetItem("ITE4001").quantity <= 0)
                            {
                                hasTicket = false;
                            }

                            // Each refusal popup locks main menu input while it is open, and its
                            // close action unlocks it again.
                            if(!hasEquipment)
                            {
                                PopupDetail popupDetail = new PopupDetail();

                                popupDetail.SetPopupDetail("Please equip TORMENEX avatar to join this tournament", null, delegate ()
                                {
                                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                                }, PopupEffect.Elastic, PopupEffect.Elastic);
                                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);

                                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                            }
                            else if(!hasTicket)
                            {
                                PopupDetail popupDetail = new PopupDetail();

                                popupDetail.SetPopupDetail("You have no TORMENEX Tournament Ticket left", null, delegate ()
                                {
                                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                                }, PopupEffect.Elastic, PopupEffect.Elastic);
                                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);

                                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                            }
                            else
                            {
                                // One ticket is used locally before the join request is sent.
                                PlayerData.UseConsumableItem("ITE4001", 1);

                                JoinTournament();
                            }
                        }
                        else
                        {
                            JoinTournament();
                        }
                    }
                    else
                    {
                        PopupDetail popupDetail = new PopupDetail();

                        popupDetail.SetPopupDetail("Current Tournament is almost finished. Please wait for the next Tournament", null, delegate ()
                        {
                            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                        }, PopupEffect.Elastic, PopupEffect.Elastic);
                        Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);

                        Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                    }
                }
                else if (buttonObject.name == "PlayButton")
                {
                    if (tournamentSceneUIController.TournamentDetailPanel.TournamentTime > 120)
                    {
                        ParticipateTournament();
                    }
                    else
                    {
                        PopupDetail popupDetail = new PopupDetail();

                        popupDetail.SetPopupDetail("Current Tournament is almost finished. Please wait for the result", null, delegate ()
                        {
                            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                        }, PopupEffect.Elastic, PopupEffect.Elastic);
                        Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);

                        Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                    }
                }
                else if (buttonObject.name == "ResultButton")
                {
                    // The result callback reactivates main menu input, either directly on success
                    // or through the popup's close action.
                    HttpNetwork.Get(ServerUrls.GetUrl("/api/tournament/result"), TournamentResultRequestCallback);
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                }
            }
        }

        /// <summary>
        /// Locks this controller's input and posts the tournamentID field recorded by the panel
        /// handler, not the detail panel's ID.
        /// </summary>
        private void JoinTournament()
        {
            DeactivateInput();

            BsonDocument data = new BsonDocument
            {
                { "TournamentID", tournamentID}
            };

            HttpNetwork.Post(ServerUrls.GetUrl("/api/tournament/join"), data, JoinTournamentRequestCallback);
            Messenger.Broadcast<string>("ShowLoadingEvent", "Joining Tournament");
        }

        /// <summary>
        /// On success the server's "CurrentTournament" document is stored in PlayerData before the
        /// UI switches to the joined state. Either way a popup whose close action restores input is
        /// shown, and loading is hidden.
        /// </summary>
        private void JoinTournamentRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                PlayerData.JoinTournament(data["CurrentTournament"].AsBsonDocument);

                tournamentSceneUIController.JoinTournament();

                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail("Join Tournament Success", null, delegate ()
                {
                    ActivateInput();
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                // Errors show the server's "ErrorMessage" when the response has one and fall back
                // to "Network Error" otherwise; the other callbacks follow the same pattern.
                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail(message, null, delegate ()
                {
                    ActivateInput();
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

        private void ParticipateTournament()
        {
            // The request is sent only for a sport not yet cleared; otherwise a popup with no
            // close action is shown.
            if (!tournamentSceneUIController.isSportCleared)
            {
                Messenger.Broadcast<string>("ShowLoadingEvent", "Loading Game...");

                BsonDocument data = new BsonDocument
                {
                    {"SportID",tournamentSceneUIController.currSelectedSportID}
                };

                HttpNetwork.Post(ServerUrls.GetUrl("/api/tournament/participate"), data, ParticipateTournamentDataCallback);
            }
            else
            {
                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail("Already participate in this sport", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        private void ParticipateTournamentDataCallback(BsonDocument data)
        {
            Messenger.Broadcast("HideLoadingEvent");

            if (data["Result"].AsBoolean)
            {
                // The sport is marked cleared before the game loads, so the button cannot send it
                // again. The selected sport ID is cast straight to the Sport enum, so the IDs must
                // match its values.
                tournamentSceneUIController.isSportCleared = true;

                GameManager.GameType = GameType.Tournament;
                GameManager.SportType = (Sport)tournamentSceneUIController.currSelectedSportID;
                GameManager.StartLoadGame();

                PlayerData.Achievement.AddConditionValue("ParticipateTournament", 1);
            }
            else
            {
                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }

                // A failed attempt locks input until its error popup is closed.
                DeactivateInput();

                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail(message, null, delegate ()
                {
                    ActivateInput();
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

        /// <summary>
        /// The whole response is passed on to ShowTournamentResult, which reads its fields there.
        /// </summary>
        private void TournamentResultRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");

                tournamentSceneUIController.ShowTournamentResult(data);
            }
            else
            {
                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }

                ShowCommonPopup(message);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

        private void TournamentLeaderboardDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");

                // Expects both "CurrentSeasonLeaderboard" and "PreviousSeasonLeaderboard" arrays
                // in a successful response.
                tournamentSceneUIController.ShowTournamentLeaderboard(data["CurrentSeasonLeaderboard"].AsBsonArray, data["PreviousSeasonLeaderboard"].AsBsonArray);
            }
            else
            {
                ShowCommonPopup(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error");
            }

            isLoadingLeaderboard = false;

            Messenger.Broadcast("HideLoadingEvent");
        }

        private void EventLeaderboardDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");

                tournamentSceneUIController.ShowEventLeaderboard(data["CurrentTORMENEXSeasonLeaderboard"].AsBsonArray);
            }
            else
            {
                ShowCommonPopup(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error");
            }

            isLoadingLeaderboard = false;

            Messenger.Broadcast("HideLoadingEvent");
        }

        #endregion

        #region Update Tournament Method

        /// <summary>
        /// First step of every load; its callback decides whether room data is fetched next.
        /// </summary>
        private void UpdateTournamentData()
        {
            isUpdatingTournament = true;

            HttpNetwork.Get(ServerUrls.GetUrl("/api/tournament/data"), UpdateTournamentDataCallback);
        }

        private void UpdateTournamentDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                isUpdatingTournament = false;

                // The ID is taken from PlayerData as it stands, before SetTournamentData applies
                // the new response.
                tournamentID = PlayerData.CurrentTournament.tournamentID;
                TournamentData.SetTournamentData(data);

                // An empty ID means no joined tournament, so the first load ends here and the room
                // request is skipped.
                if (tournamentID == string.Empty)
                {
                    tournamentSceneUIController.ShowTournamentPanel(tournamentID);

                    Messenger.Broadcast("HideLoadingEvent");

                    if (isShowingMenu)
                    {
                        isShowingMenu = false;
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    }
                }
                else
                {
                    UpdateTournamentRoomData();
                }
            }
            else
            {
                Messenger.Broadcast("HideLoadingEvent");

                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();

                // On failure the refresh flag stays set until the popup closes, which also hides
                // this menu.
                popupDetail.SetPopupDetail(message, null, delegate ()
                {
                    isUpdatingTournament = false;
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    tournamentSceneUIController.HideMenu();
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        private void UpdateTournamentRoomData()
        {
            // Shows the joined tournament's panel before the room request returns; the room's
            // active state is filled in by the callback.
            tournamentSceneUIController.ShowTournamentPanel(tournamentID);

            tournamentRoomID = PlayerData.CurrentTournament.tournamentRoomID;

            // The room ID is escaped as a single path segment after "/room-data", for example
            // "room 1" becomes "/room-data/room%201".
            HttpNetwork.Get(ServerUrls.GetUrl("/api/tournament/room-data") + "/" + Uri.EscapeDataString(tournamentRoomID), TournamentRoomDataRequestCallback);
        }

        private void TournamentRoomDataRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // On success the room's "IsActive" flag goes to the UI, controller input is
                // restored, and main menu input is restored only at the end of a first load.
                tournamentSceneUIController.SetTournamentRoomDetail(data["IsActive"].AsBoolean);

                Messenger.Broadcast("HideLoadingEvent");

                ActivateInput();

                if (isShowingMenu)
                {
                    isShowingMenu = false;
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                }
            }
            else
            {
                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error, Please Try Again";
                }

                Messenger.Broadcast("HideLoadingEvent");

                PopupDetail popupDetail = new PopupDetail();

                // Closing the popup ends the first load, so main menu input and the periodic
                // refresh resume.
                popupDetail.SetPopupDetail(message, null, delegate ()
                {
                    if (isShowingMenu)
                    {
                        isShowingMenu = false;
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    }
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        #endregion

        /// <summary>
        /// Locks main menu input and shows loading for the first load, which ends in whichever
        /// callback completes it.
        /// </summary>
        public override void ShowMenu()
        {
            base.ShowMenu();

            Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            Messenger.Broadcast<string>("ShowLoadingEvent", "Loading Tournament Data");

            isShowingMenu = true;
            UpdateTournamentData();
        }

        /// <summary>
        /// Resets the sport state and reloads without setting isShowingMenu, so the refresh never
        /// touches main menu input.
        /// </summary>
        public override void RefreshMenu()
        {
            tournamentSceneUIController.SetTournamentSportState();
            UpdateTournamentData();
        }

        #region Input Method

        /// <summary>
        /// Keeps the base controller and the UI controller in step on input; DeactivateInput below
        /// does the same.
        /// </summary>
        public override void ActivateInput()
        {
            base.ActivateInput();
            tournamentSceneUIController.ActivateInput();
        }

        public override void DeactivateInput()
        {
            base.DeactivateInput();
            tournamentSceneUIController.DeactivateInput();
        }
        #endregion

        #region Popup Method

        /// <summary>
        /// The close action reactivates main menu input, ending the lock set before the request.
        /// </summary>
        private void ShowCommonPopup(string message)
        {
            PopupDetail popupDetail = new PopupDetail();

            popupDetail.SetPopupDetail(message, null, delegate ()
            {
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
            }, PopupEffect.Elastic, PopupEffect.Elastic);
            Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
        }
        #endregion

        void Update()
        {
            // The timer runs only on the "TournamentSelect" menu with no first load or leaderboard
            // load pending. After passing 5 seconds it restarts even when a refresh is still in
            // flight, so the next attempt comes about 5 seconds later.
            if(tournamentSceneUIController.currTournamentMenu == "TournamentSelect" && !isShowingMenu && !isLoadingLeaderboard)
            {
                refreshTournamentDataTimer += Time.deltaTime;

                if (refreshTournamentDataTimer > 5.0f)
                {
                    refreshTournamentDataTimer = 0;

                    if (!isUpdatingTournament)
                    {
                        // Clearing isShowingMenu means the refresh callbacks leave main menu input
                        // untouched.
                        tournamentID = string.Empty;
                        isShowingMenu = false;
                        UpdateTournamentData();
                    }
                }
            }

            // Panel timers are updated every frame, whatever the refresh state.
            tournamentSceneUIController.UpdatePanelTimer();
        }
    }
}
