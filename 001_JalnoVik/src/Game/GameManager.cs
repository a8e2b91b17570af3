/*
 * Keeps the settings of the current match in one scene instance and exposes them through static
 * accessors: mode, sport, challenge and conquest IDs, the conquest mission and its mission
 * results. StartLoadGame marks the player busy and passes LoadGame to the loading screen, and
 * LoadGame then loads the sport's scene. At the end of a match, ShowResult shows the score and
 * posts it to an endpoint chosen by game mode. Each response callback either records the outcome
 * and shows the OK button, or broadcasts an error popup whose close handler runs the end-game
 * callback. SetEndGameCallback should therefore be called before a failed response can arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using MongoDB.Bson;
using UnityEngine.UI;
using Assets.Script.JalnoVik;
using CyroNix.Networking;
using CyroNix.Utility;
using JalnoVik.Data;
using JalnoVik.UI.MainMenu;

namespace JalnoVik.Game
{
	public class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so a later GameManager's Awake replaces it. Every static accessor
		/// dereferences it and cannot be used before Awake has run.
		/// </summary>
		private static GameManager instance = null;

        private GameType gameType;
        private Sport sportType;

        /// <summary>
        /// Starts at -1 until set through ChallengeID, and is sent as "ChallengeID" when a
        /// challenge score is submitted.
        /// </summary>
        private int challengeID = -1;

        /// <summary>
        /// Passed to PlayerData.AddCompleteMission after a successful conquest submission, and read
        /// by GameMissionTracker through ConquestID to look up earlier results.
        /// </summary>
        private int conquestID = -1;
        /// <summary>
        /// Its conquestMissionID is sent as "MissionID" and dereferenced in ShowResult and its
        /// callback, so it must be set before a Conquest match ends.
        /// </summary>
        private ConquestMission conquestMission;
        private int missionID = -1;

		public ResultPanel resultPanel;

		/// <summary>
		/// The stored callback is also passed to the result panel, and each error popup's close
		/// handler invokes it.
		/// </summary>
		private Action endGameCallback;

		private bool isInitialized;

        private int gameScore;
        /// <summary>
        /// One flag per conquest mission, all false by default. The setter replaces the whole list,
        /// so the array sent to the server has whatever length the assigned list has.
        /// </summary>
        private List<bool> missionResult = new List<bool>() { false, false, false };


        #region Property
        public static GameManager Instance
        {
			get
            {
				return instance;
			}
		}

		public static GameType GameType {
			get {
				return instance.gameType;
			}

			set {
				instance.gameType = value;
			}
		}

		public static Sport SportType {
			get {
				return instance.sportType;
			}

			set {
				instance.sportType = value;
			}
		}

        public static int ChallengeID {
            get {
                return instance.challengeID;
            }

            set {
                instance.challengeID = value;
            }
        }

        public static int ConquestID
        {
            get {
                return instance.conquestID;
            }
            set {
                instance.conquestID = value;
            }
        }

        public static int PlayerGainedExperience {
            get {
                return instance.conquestID;
            }
        }

        public static ConquestMission ConquestMission
        {
            get {
                return instance.conquestMission;
            }
            set {
                instance.conquestMission = value;
            }
        }

        public static int MissionID {
            get {
                return instance.missionID;
            }
            set {
                instance.missionID = value;
            }
        }

        public static List<bool> MissionResult {
            get {
                return instance.missionResult;
            }
            set {
                instance.missionResult = value;
            }
        }
        #endregion


        void Awake()
        {
            instance = this;

            InitializeGameManager();
        }

        public static void InitializeGameManager()
        {
            if(!instance.isInitialized)
            {
                instance.isInitialized = true;
            }
        }

		/// <summary>
		/// Sets both ends of a match to the same action: the result panel gets this delegate, and
		/// the failure popups in the request callbacks invoke the stored field.
		/// </summary>
		public static void SetEndGameCallback(Action callback)
		{
			instance.endGameCallback = callback;
			instance.resultPanel.SetResultCallback (instance.endGameCallback);
		}

        /// <summary>
        /// Shows the score first, so it is on screen while the request runs. Only the Challenge,
        /// Tournament, Conquest and Training modes contact the server, and the OK button waits for
        /// the reply.
        /// </summary>
        public static void ShowResult(int score)
        {
            instance.gameScore = score;

            instance.resultPanel.ShowResult(score);

            if(instance.gameType == GameType.Challenge)
            {
                BsonDocument requestData = new BsonDocument();
                requestData["ChallengeID"] = instance.challengeID;
                requestData["Score"] = instance.gameScore;

                HttpNetwork.Post(ServerUrls.GetUrl("/api/challenge/submit-score"), requestData, instance.SubmitChallengeScoreRequestCallback);
            }
            else if (instance.gameType == GameType.Tournament)
            {
                BsonDocument requestData = new BsonDocument();
                requestData["SportID"] = (int)SportType;
                requestData["Score"] = instance.gameScore;

                HttpNetwork.Post(ServerUrls.GetUrl("/api/tournament/complete"), requestData, instance.ParticipateTournamentRequestCallback);
            }
            else if (instance.gameType == GameType.Conquest)
            {
                BsonDocument requestData = new BsonDocument();
                requestData["MissionID"] = instance.conquestMission.conquestMissionID;
                requestData["Score"] = instance.gameScore;
                BsonArray bsonArray = new BsonArray();
                // Reads the same list through the static property and copies it flag by flag: for
                // example {true, false, true} is sent as [true, false, true].
                for (int i = 0; i < MissionResult.Count; i++)
                {
                    bsonArray.Add(MissionResult[i]);
                }
                requestData["MissionResult"] = bsonArray;

                HttpNetwork.Post(ServerUrls.GetUrl("/api/conquest/complete-conquest"), requestData, instance.CompleteConquestRequestCallback);
            }
            else if(instance.gameType == GameType.Training)
            {            
                Debug.Log("CompleteTraining!");
                BsonDocument requestData = new BsonDocument();
                requestData["SportID"] = (int)instance.sportType;
                requestData["Score"] = instance.gameScore;

                HttpNetwork.Post(ServerUrls.GetUrl("/api/training/complete"), requestData, instance.CompleteTrainingRequestCallback);
			}
            else
            {
                // Any other game type has no server step, so the OK button appears at once.
                instance.resultPanel.ShowOKButton();
            }
        }

        /// <summary>
        /// The response must carry a boolean "Result". On success this broadcasts "ChallengeEvent"
        /// with "Done" and a document holding only the score.
        /// </summary>
        private void SubmitChallengeScoreRequestCallback(BsonDocument data)
        {
			if(data ["Result"].AsBoolean == true)
            {
                // The score is on the server: the main menu now waits for the opponent's.
                Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", "Done", new BsonDocument("Score", gameScore));
				resultPanel.ShowOKButton();
			}
            else
            {
                // Uses the server's ErrorMessage when the response has one, and "Network Error"
                // when it does not.
                string errorMessage = string.Empty;
                if(data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else
                {
                    errorMessage = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();
                // Closing the popup hides the result panel, stops sound effects and ends the match
                // through the stored callback, so the OK button is never shown on this path.
                popupDetail.SetPopupDetail(errorMessage, null, delegate
                {
                    resultPanel.gameObject.SetActive(false);
                    AudioManager.StopSFX();
                    instance.endGameCallback.Invoke();
                }, PopupEffect.Elastic, PopupEffect.Elastic);

                // All four response callbacks broadcast their failure popups on this same event
                // name, whatever the game mode.
                Messenger.Broadcast("TournamentErrorEvent", popupDetail);
            }
        }

        private void ParticipateTournamentRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                // The whole response document goes to PlayerData, which takes the tournament score
                // from it.
                PlayerData.SetTournamentScore(data);

                resultPanel.ShowOKButton();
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
                    resultPanel.gameObject.SetActive(false);
                    AudioManager.StopSFX();
                    instance.endGameCallback.Invoke();
                }, PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast("TournamentErrorEvent", popupDetail);
            }
        }

        private void CompleteConquestRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                // Records the completion locally with the same missionResult list that was sent,
                // keyed by conquest ID and mission ID.
                PlayerData.AddCompleteMission(conquestID, conquestMission.conquestMissionID, missionResult);

                resultPanel.ShowOKButton();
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
                    resultPanel.gameObject.SetActive(false);
                    AudioManager.StopSFX();
                    instance.endGameCallback.Invoke();
                }, PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast("TournamentErrorEvent", popupDetail);
            }
        }

        /// <summary>
        /// Training has no local record on success; only the OK button follows.
        /// </summary>
        private void CompleteTrainingRequestCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean == true)
            {
                resultPanel.ShowOKButton();
            }
            else
            {
                string errorMessage = data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error";

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(errorMessage, null, delegate
                {
                    resultPanel.gameObject.SetActive(false);
                    AudioManager.StopSFX();
                    instance.endGameCallback.Invoke();
                }, PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast("TournamentErrorEvent", popupDetail);
            }
        }

        /// <summary>
        /// LoadGame is handed to the loading screen rather than called here, so the scene load
        /// starts only when that screen calls it back.
        /// </summary>
        public static void StartLoadGame()
        {
			Messenger.Broadcast<string>("ChangePlayerStatus", "Busy");
			Messenger.Broadcast<Action>("ShowSceneLoadingEvent", instance.LoadGame);
        }

        private void LoadGame()
        {
            // The scene name comes from the sport's custom description: Value2 for Challenge,
            // Conquest and Tournament, and Value3 for Training. No other game type loads a scene.
            if (instance.gameType == GameType.Challenge || instance.gameType == GameType.Conquest || instance.gameType == GameType.Tournament)
            {
                string gameDesc = EnumHelper.GetCustomDescription(instance.sportType).Value2;

                // The scene loads asynchronously. When it has loaded, the main menu is deactivated
                // and the loading screen is hidden.
                SceneController.LoadScene(gameDesc, LoadType.Async, delegate
                {
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenu");
                    Messenger.Broadcast("HideSceneLoadingEvent");
                });
            }
            else if (instance.gameType == GameType.Training)
            {                
                string gameDesc = EnumHelper.GetCustomDescription(instance.sportType).Value3;

                SceneController.LoadScene(gameDesc, LoadType.Async, delegate
                {
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenu");
                    Messenger.Broadcast("HideSceneLoadingEvent");
                });
			}
        }
    }

}
