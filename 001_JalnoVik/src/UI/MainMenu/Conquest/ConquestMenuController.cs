/*
 * Drives the conquest menu. It loads conquest progress once, then reacts to nation, mission,
 * challenge and reward buttons sent through Messenger, calls the server and passes the results to
 * ConquestMenuUIController for display. Choosing a mission stores its panel in currMissionPanel
 * and fetches that mission's best participant; the challenge handler and both participate
 * callbacks read that panel, so a mission must be picked first. A manual challenge fills
 * GameManager and starts loading the game, while an auto challenge stays in the menu and shows the
 * gains in a popup. Both successful paths deduct energy locally and add achievement counts.
 */
using System.Collections.Generic;
using UnityEngine;

using MongoDB.Bson;

using Assets.Script.JalnoVik;

using JalnoVik.Data;
using JalnoVik.Game;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.Conquest
{
    public class ConquestMenuController : BaseMenuController
    {
        /// <summary>
        /// The generic menuUIController, cast to the conquest type in InitializeController; every
        /// display call in this class goes through it.
        /// </summary>
        private ConquestMenuUIController conquestMenuUIController;
        /// <summary>
        /// Set when a mission button is pressed and read by the challenge, participate and
        /// best-participant code; it stays null until the first mission is chosen.
        /// </summary>
        private MissionPanel currMissionPanel;

        [Header("Conquest Mission Panel Component")]
        [SerializeField]
        private ScrollViewHandler countryScrollView = null;

        [Header("Conquest Mission List Component")]
        [SerializeField]
        private ScrollViewHandler missionScrollView = null;

        /// <summary>
        /// Once a data request succeeds and sets this, later ShowMenu calls skip the request and
        /// show the menu straight away.
        /// </summary>
        private bool isConquestDataLoaded = false;

        /// <summary>
        /// The isInitialized guard keeps the four listeners from being added twice; OnDestroy
        /// removes the same four.
        /// </summary>
        public override void InitializeController()
        {
            if (!isInitialized)
            {
                base.InitializeController();

                conquestMenuUIController = menuUIController as ConquestMenuUIController;
                conquestMenuUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState, ConquestNationPanel>("ConquestNationButtonEvent", ConquestNationButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, MissionPanel>("ConquestMissionButtonEvent", ConquestMissionButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("ConquestRewardButtonEvent", ConquestRewardButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("ConquestChallengeButtonEvent", ConquestChallengeButtonEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState, ConquestNationPanel>("ConquestNationButtonEvent", ConquestNationButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, MissionPanel>("ConquestMissionButtonEvent", ConquestMissionButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ConquestRewardButtonEvent", ConquestRewardButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ConquestChallengeButtonEvent", ConquestChallengeButtonEventHandler);
        }

        public override void ActivateInput()
        {
            base.ActivateInput();
        }

        public override void DeactivateInput()
        {
            base.DeactivateInput();
        }

        /// <summary>
        /// Runs without the AcceptInput check that the other handlers use. Locked panels are
        /// ignored. An unlocked panel with NationID 10 or above only gets a message popup; one
        /// below 10, say 3, sets GameManager.ConquestID to 3 and opens that nation's mission list.
        /// </summary>
        private void ConquestNationButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, ConquestNationPanel conquestNationPanel)
        {
            if(!conquestNationPanel.IsLocked)
            {
                if(conquestNationPanel.NationID >= 10)
                {
                    // Input stays locked while the popup is up and is unlocked by the popup's
                    // cancel callback.
                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                    PopupDetail popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("This Nation is Currently Locked", null, delegate ()
                    {
                        Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
                    }, PopupEffect.Elastic, PopupEffect.Elastic);
                    Messenger.Broadcast("ShowPopupEvent", popupDetail);
                }
                else
                {
                    GameManager.ConquestID = conquestNationPanel.NationID;
                    conquestMenuUIController.ShowConquestMissionList(conquestNationPanel.NationID);
                }
            }
        }

        /// <summary>
        /// Energy is checked locally first: with 4 energy and a cost of 5, the
        /// insufficient-resource popup opens and nothing is sent. Otherwise the loading screen is
        /// shown and the button's GameObject name chooses the endpoint. Only ChallengeButton and
        /// AutoButton send a request, and each of their callbacks hides the loading screen.
        /// </summary>
        private void ConquestChallengeButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (PlayerData.Energy < currMissionPanel.ConquestMission.energyCost)
                {
                    PopupDetail popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("Play Conquest", null, null, PopupEffect.Elastic, PopupEffect.Elastic);

                    Messenger.Broadcast("ShowInsufficientResourcePopupEvent", "Energy", popupDetail);
                }
                else
                {
                    Messenger.Broadcast("ShowLoadingEvent", "Loading Game...");

                    if (buttonObject.name == "ChallengeButton")
                    {
                        BsonDocument data = new BsonDocument();
                        // The manual request sends only the mission ID.
                        data["MissionID"] = currMissionPanel.ConquestMission.conquestMissionID;

                        HttpNetwork.Post(ServerUrls.GetUrl("/api/conquest/participate"), data, ParticipateConquestDataCallback);
                    }
                    else if (buttonObject.name == "AutoButton")
                    {
                        BsonDocument data = new BsonDocument();
                        // The auto request sends the sport ID as well as the mission ID.
                        data["SportID"] = currMissionPanel.ConquestMission.sportID;
                        data["MissionID"] = currMissionPanel.ConquestMission.conquestMissionID;
                        HttpNetwork.Post(ServerUrls.GetUrl("/api/conquest/participate-auto"), data, ParticipateConquestAutoDataCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Energy is deducted locally only after the server confirms the run. GameManager gets the
        /// game type, sport, conquest and mission before StartLoadGame is called.
        /// </summary>
        private void ParticipateConquestDataCallback(BsonDocument data)
        {
            Messenger.Broadcast("HideLoadingEvent");

            if (data["Result"].AsBoolean == true)
            {
                PlayerData.ExpendResources(ResourceType.Energy, currMissionPanel.ConquestMission.energyCost);

                Messenger.Broadcast("HeaderEvent", "Reset");

                GameManager.GameType = GameType.Conquest;
                GameManager.SportType = (Sport)currMissionPanel.ConquestMission.sportID;
                // ConquestID is taken from the mission panel, overwriting whatever value the
                // nation handler set.
                GameManager.ConquestID = currMissionPanel.ConquestID;
                GameManager.ConquestMission = currMissionPanel.ConquestMission;
                GameManager.StartLoadGame();

                // Every play counts toward PlayConquest; a sport missing from the switch adds no
                // sport-specific count.
                PlayerData.Achievement.AddConditionValue("PlayConquest", 1);
                switch (GameManager.SportType)
                {
                    case Sport.Archery:
                        {
                            PlayerData.Achievement.AddConditionValue("ArcheryConquest", 1);
                        }
                        break;
                    case Sport.Badminton:
                        {
                            PlayerData.Achievement.AddConditionValue("BadmintonConquest", 1);
                        }
                        break;
                    case Sport.Football:
                        {
                            PlayerData.Achievement.AddConditionValue("FootballConquest", 1);
                        }
                        break;
                    case Sport.PencakSilat:
                        {
                            PlayerData.Achievement.AddConditionValue("PencakSilatConquest", 1);
                        }
                        break;
                    case Sport.PoleVault:
                        {
                            PlayerData.Achievement.AddConditionValue("PoleVaultConquest", 1);
                        }
                        break;
                    case Sport.Rowing:
                        {
                            PlayerData.Achievement.AddConditionValue("RowingConquest", 1);
                        }
                        break;
                    case Sport.SynchronizeSwimming:
                        {
                            PlayerData.Achievement.AddConditionValue("SynchronizeSwimmingConquest", 1);
                        }
                        break;
                    case Sport.Trampoline:
                        {
                            PlayerData.Achievement.AddConditionValue("TrampolineConquest", 1);
                        }
                        break;
                }
            }
            else
            {
                // If the reply has no ErrorMessage, the popup falls back to Network Error. This
                // popup has no callbacks, so input is left as it was.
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
                popupDetail.SetPopupDetail(errorMessage, null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast("ShowPopupEvent", popupDetail);
            }
        }

        /// <summary>
        /// The auto run does not load a game. After deducting energy and counting achievements, it
        /// locks main menu input and opens the experience popup, whose cancel callback unlocks
        /// input again.
        /// </summary>
        private void ParticipateConquestAutoDataCallback(BsonDocument data)
        {
            Messenger.Broadcast("HideLoadingEvent");

            if (data["Result"].AsBoolean == true)
            {
                PlayerData.ExpendResources(ResourceType.Energy, currMissionPanel.ConquestMission.energyCost);

                Messenger.Broadcast("HeaderEvent", "Reset");
                Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");

                PlayerData.Achievement.AddConditionValue("PlayConquest", 1);
                // The sport is read from the mission because GameManager.SportType is not set on
                // this path.
                switch (((Sport)currMissionPanel.ConquestMission.sportID))
                {
                    case Sport.Archery:
                        {
                            PlayerData.Achievement.AddConditionValue("ArcheryConquest", 1);
                        }
                        break;
                    case Sport.Badminton:
                        {
                            PlayerData.Achievement.AddConditionValue("BadmintonConquest", 1);
                        }
                        break;
                    case Sport.Football:
                        {
                            PlayerData.Achievement.AddConditionValue("FootballConquest", 1);
                        }
                        break;
                    case Sport.PencakSilat:
                        {
                            PlayerData.Achievement.AddConditionValue("PencakSilatConquest", 1);
                        }
                        break;
                    case Sport.PoleVault:
                        {
                            PlayerData.Achievement.AddConditionValue("PoleVaultConquest", 1);
                        }
                        break;
                    case Sport.Rowing:
                        {
                            PlayerData.Achievement.AddConditionValue("RowingConquest", 1);
                        }
                        break;
                    case Sport.SynchronizeSwimming:
                        {
                            PlayerData.Achievement.AddConditionValue("SynchronizeSwimmingConquest", 1);
                        }
                        break;
                    case Sport.Trampoline:
                        {
                            PlayerData.Achievement.AddConditionValue("TrampolineConquest", 1);
                        }
                        break;
                }

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(string.Empty, null, delegate ()
                {
                    Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
                }, PopupEffect.Elastic, PopupEffect.Elastic);

                Debug.Log(currMissionPanel.ConquestID);
                // Experience and money are looked up in ResourceSourceData by conquest ID, not
                // read from the server reply.
                conquestMenuUIController.ShowConquestExperiencePopupPanel(popupDetail, ResourceSourceData.GetConquestExperienceGain(currMissionPanel.ConquestID), ResourceSourceData.GetConquestMoneyGain(currMissionPanel.ConquestID));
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
                popupDetail.SetPopupDetail(errorMessage, null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast("ShowPopupEvent", popupDetail);
            }
        }

        /// <summary>
        /// The panel is stored before UpdateBestParticipantData is called, because that method
        /// reads it to build the request URL.
        /// </summary>
        private void ConquestMissionButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, MissionPanel missionPanel)
        {
            if (AcceptInput)
            {
                conquestMenuUIController.ShowConquestMissionDetail(missionPanel);
                currMissionPanel = missionPanel;
                UpdateBestParticipantData();
            }
        }

        private void UpdateBestParticipantData()
        {
            // The mission ID is appended as a path segment: mission 7 gives the best-participant
            // URL followed by /7.
            HttpNetwork.Get(ServerUrls.GetUrl("/api/conquest/best-participant") + "/" + currMissionPanel.ConquestMission.conquestMissionID, RequestBestParticipantDataCallback);
        }

        /// <summary>
        /// Expects BestParticipantData with a string Username and an Int32 Score; the detail view
        /// is updated only after both are set.
        /// </summary>
        private void RequestBestParticipantDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                conquestMenuUIController.SetBestParticipant(data["BestParticipantData"]["Username"].AsString, data["BestParticipantData"]["Score"].AsInt32);
                conquestMenuUIController.UpdateConquestMissionDetail();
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
                popupDetail.SetPopupDetail(errorMessage, null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast("ShowPopupEvent", popupDetail);
            }
        }

        /// <summary>
        /// The reward popup's cancel callback unlocks main menu input, which is locked right after
        /// the popup is requested.
        /// </summary>
        private void ConquestRewardButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(string.Empty, null, delegate ()
                {
                    Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                conquestMenuUIController.ShowConquestRewardPopupPanel(popupDetail);

                Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
            }
        }

        /// <summary>
        /// Requests the best participant for the current mission again before refreshing the UI
        /// controller.
        /// </summary>
        public override void RefreshMenu()
        {
            UpdateBestParticipantData();
            conquestMenuUIController.RefreshMenu();
        }

        /// <summary>
        /// On the first call, the menu is shown from ConquestDataCallback once the data arrives; on
        /// later calls it is shown at once.
        /// </summary>
        public override void ShowMenu()
        {
            if (!isConquestDataLoaded)
            {
                Messenger.Broadcast("ShowLoadingEvent", "Loading Conquest Data");

                HttpNetwork.Get(ServerUrls.GetUrl("/api/conquest/data"), ConquestDataCallback);
            }
            else
            {
                base.ShowMenu();
                conquestMenuUIController.SetupConquestNationPanel();
            }
        }

        /// <summary>
        /// Progress and claimed rewards are stored before the nation panels are set up. On failure,
        /// the error popup's cancel callback hides the menu. The loading screen is hidden in both
        /// cases.
        /// </summary>
        private void ConquestDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                isConquestDataLoaded = true;
                PlayerData.Instance.SetConquestProgressData(data["ConquestProgress"].AsBsonArray);
                PlayerData.Instance.SetClaimedConquestRewardData(data["ClaimedConquestReward"].AsBsonArray);

                base.ShowMenu();
                conquestMenuUIController.SetupConquestNationPanel();
            }
            else
            {
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error", null, delegate ()
                {
                    HideMenu();
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast("ShowPopupEvent", popupDetail);
            }
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
