/*
 * Drives the main menu's tournament screens: a list of tournaments, a detail view with rewards,
 * sport groups and join/play/result buttons, a result panel with a rank popup, and two
 * leaderboards. Two strings steer it. currTournamentMenu names the screen in view and decides what
 * HideMenu does, and currTournamentState (Join, Play or Result) decides which buttons show.
 * SetupTournamentDetail must run before ShowTournamentResult, which reads the detail it loads.
 * UpdatePanelTimer refreshes panel timers and moves the detail view to Result once its tournament
 * reports finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyroNix.Utility;
using CyroNix.UI;
using MongoDB.Bson;
using TMPro;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Tournament
{
	using CyroNix.UI.Canvas;
	using JalnoVik.Game;
	public class TournamentSceneUIController : BaseMenuUIController
	{
		[Header("Tournament Select")]
		[SerializeField] private GameObject tournamentSelectPanelObject;
		[SerializeField] private List<TournamentPanel> tournamentPanelList = new List<TournamentPanel>();

		[Header("Tournament Detail")]
		[SerializeField] private GameObject tournamentDetailPanelObject;
		[SerializeField] private TournamentPanel tournamentDetailPanel;
		[SerializeField] private GameObject tournamentDetailInactivePanel;
		[SerializeField] private GameObject selectedSportBox;
        [SerializeField] private GameObject joinTournamentButton;
        [SerializeField] private GameObject playTournamentButton;
        [SerializeField] private GameObject resultTournamentButton;
		[SerializeField] private GameObject rewardHolder;
		[SerializeField] private List<RewardObject> rewardObjectList;
		[SerializeField] private GameObject eventRewardHolder;
		[SerializeField] private List<EventRewardObject> eventRewardObjectList;
		[SerializeField] private List<SportGroup> sportGroupList;
		[SerializeField] private List<ScrollViewButton> sportButtonList;

		[Header("Tournament Result")]
		[SerializeField] private TournamentResult tournamentResultPanel;
        [SerializeField] private TournamentResultPopupPanel tournamentResultPopupPanel;
        [SerializeField] private TournamentEventResult tournamentEventResultPanel;
        [SerializeField] private TournamentEventResultPopupPanel tournamentEventResultPopupPanel;

		[Header("Tournament Leaderboard")]
		[SerializeField] private TournamentLeaderboard tournamentLeaderboardPanel;
		[SerializeField] private TournamentEventLeaderboard tournamentEventLeaderboardPanel;

		/// <summary>
		/// Holds Initializing, TournamentSelect, TournamentDetail, TournamentResult or
		/// TournamentLeaderboard; HideMenu branches on it and does nothing for any other value.
		/// </summary>
		public string currTournamentMenu = string.Empty;

		/// <summary>
		/// Set by SetSelectedSport from the chosen sport group, together with isSportCleared.
		/// </summary>
		public int currSelectedSportID;
		public bool isSportCleared;

		private string currTournament = string.Empty;
		/// <summary>
		/// One of Join, Play or Result; SetTournamentButton changes nothing for any other value.
		/// </summary>
		private string currTournamentState = "Join";
		/// <summary>
		/// Loaded by SetupTournamentDetail; ShowTournamentResult reads its ID, so it throws if this
		/// is still null.
		/// </summary>
		private TournamentDetail currTournamentDetail;
        #region Properties
        public TournamentPanel TournamentDetailPanel { get { return tournamentDetailPanel; } }
        #endregion

        #region Public Methods
        public void Initialize ()
        {
            tournamentResultPopupPanel.SetButton(string.Empty,"OK");
            tournamentEventResultPopupPanel.SetButton(string.Empty, "OK");
		}

		/// <summary>
		/// An empty ID opens the list. Any other ID opens that tournament's detail in Play state,
		/// which SetupTournamentDetail turns to Result when the panel reports the tournament
		/// finished.
		/// </summary>
		public void ShowTournamentPanel(string tournamentID)
		{
			currTournament = tournamentID;

			if (currTournament == string.Empty)
			{
				ShowTournamentSelectPanel ();
			}
			else
			{
				currTournamentState = "Play";
				ShowTournamentDetailsPanel (currTournament);
			}
		}

		public void ShowTournamentSelectPanel ()
		{
			tournamentSelectPanelObject.gameObject.SetActive (true);
			tournamentDetailPanelObject.gameObject.SetActive (false);

			// Returning to the list resets the state, so a later detail view starts from Join
			// until JoinTournament or ShowTournamentPanel changes it.
			currTournamentState = "Join";

			currTournamentMenu = "TournamentSelect";
			SetupTournamentPanel ();
		}

		public void ShowTournamentDetailsPanel (string tournamentID)
		{
			currTournament = tournamentID;

			tournamentSelectPanelObject.gameObject.SetActive (false);
			tournamentDetailPanelObject.gameObject.SetActive (true);

			currTournamentMenu = "TournamentDetail";

			SetupTournamentDetail();
		}

		/// <summary>
		/// The dictionary's enumeration order decides which panel shows which tournament.
		/// tournamentPanelList needs at least as many panels as there are tournaments, or indexing
		/// past its end throws.
		/// </summary>
		private void SetupTournamentPanel ()
		{
			Dictionary<string, TournamentDetail> tournamentList = TournamentData.GetTournamentList ();

			int i = 0;
            
			foreach (TournamentDetail tournamentData in tournamentList.Values)
			{
                
				tournamentPanelList[i].gameObject.SetActive (false);
                
                tournamentPanelList [i].SetTournamentData (tournamentData);

				i++;
			}
		}

		public void SetupTournamentDetail ()
		{
			currTournamentDetail = TournamentData.GetTournamentDetail (currTournament);

			tournamentDetailPanel.SetTournamentData (currTournamentDetail);

			// The TUR401 tournament fills the event reward row; every other tournament fills the
			// normal one.
			if (currTournament == "TUR401")
			{
				rewardHolder.SetActive(false);
				eventRewardHolder.SetActive(true);

				for (int i = 0; i < eventRewardObjectList.Count; i ++)
				{
					// The last slot always takes reward index 7 while the others take their own
					// index, so tournamentRewardList must hold at least eight entries; with four
					// slots, for example, indexes 0, 1, 2 and 7 are shown.
					if (i == eventRewardObjectList.Count - 1)
					{
						eventRewardObjectList[i].SetupRewardData(currTournamentDetail.tournamentRewardList[7]);
					}
					else 
					{
						eventRewardObjectList[i].SetupRewardData(currTournamentDetail.tournamentRewardList[i]);
					}
				}
			}
			else
			{
				rewardHolder.SetActive(true);
				eventRewardHolder.SetActive(false);

				for (int i = 0; i < rewardObjectList.Count; i++)
				{
					// Same index rule as the event row: the last slot shows reward 7.
					if (i == rewardObjectList.Count - 1)
					{
						rewardObjectList[i].SetupRewardData(currTournamentDetail.tournamentRewardList[7]);
					}
					else
					{
						rewardObjectList[i].SetupRewardData(currTournamentDetail.tournamentRewardList[i]);
					}
				}
			}

			// Every group is hidden and its clear sprite removed first, so groups left from a
			// tournament with more sports don't stay visible.
			for (int i = 0; i < sportGroupList.Count; i++)
			{
				sportGroupList[i].gameObject.SetActive(false);
				sportGroupList[i].HideClearSprite();
			}

			// One group per sport in the detail, so sportGroupList must be at least as long as
			// sportList.
			for (int i = 0; i < currTournamentDetail.sportList.Count; i++)
			{
				sportGroupList[i].SetSportGroup(currTournamentDetail.sportList[i]);
				sportGroupList[i].gameObject.SetActive(true);
			}

			// Runs after the defaults so the player's saved scores override the groups and mark
			// the cleared ones.
			SetTournamentSportState ();

			if (tournamentDetailPanel.isFinished)
			{
				currTournamentState = "Result";
			}

			// isSportCleared follows the first group here; SetSelectedSport below replaces it when
			// an uncleared group is selected.
			if (sportGroupList[0].IsCleared)
			{
				isSportCleared = true;
			}

			// Buttons are set before a sport is selected because the Play branch turns
			// selectedSportBox on and the loop below may turn it off again.
			SetTournamentButton ();

			// Selects the first uncleared group. If that group lies beyond the tournament's sports
			// the box is hidden, and if every group is cleared neither happens.
			for (int i = 0; i < sportGroupList.Count; i++)
			{
				if (!sportGroupList[i].IsCleared)
				{
					if (i < currTournamentDetail.sportList.Count)
					{
						SetSelectedSport(sportGroupList[i]);
					}
					else
					{
						selectedSportBox.SetActive(false);
					}
					break;
				}
			}
		}
		#endregion 

		#region Private Methods
		/// <summary>
		/// Join shows only the join button and the inactive overlay; Result shows only the result
		/// button; Play shows the sport box and the play button while sports remain.
		/// </summary>
		private void SetTournamentButton ()
		{
			if(currTournamentState == "Join")
			{
				joinTournamentButton.gameObject.SetActive (true);
				playTournamentButton.gameObject.SetActive(false);
				resultTournamentButton.gameObject.SetActive (false);
				selectedSportBox.SetActive (false);
				tournamentDetailInactivePanel.SetActive(true);
			}
			else if(currTournamentState == "Play")
			{
				joinTournamentButton.gameObject.SetActive (false);

				// The play button stays up while any shown sport group is not cleared.
				bool sportFinished = true;
				for(int i = 0; i < sportGroupList.Count; i++)
				{
					if(sportGroupList[i].gameObject.activeSelf && !sportGroupList[i].IsCleared)
					{
						sportFinished = false;
						break;
					}
				}

				if (!sportFinished)
				{
					playTournamentButton.gameObject.SetActive (true);
				}
                else
                {
                    playTournamentButton.gameObject.SetActive(false);
                }
				resultTournamentButton.gameObject.SetActive(false);

				selectedSportBox.SetActive (true);
				tournamentDetailInactivePanel.SetActive(false);
			}
			else if(currTournamentState == "Result")
			{
				joinTournamentButton.gameObject.SetActive(false);
				playTournamentButton.gameObject.SetActive(false);
                resultTournamentButton.gameObject.SetActive(true);

				selectedSportBox.SetActive(false);
				tournamentDetailInactivePanel.SetActive(false);
			}
		}

		/// <summary>
		/// Reads PlayerData.CurrentTournament, not currTournament. A score of -1 leaves the group
		/// uncleared and any other value shows its clear sprite; the dictionary's order maps scores
		/// to groups 0, 1, 2 and so on.
		/// </summary>
		public void SetTournamentSportState()
		{
			if(JalnoVik.Data.PlayerData.CurrentTournament.tournamentID != string.Empty)
			{
				int index = 0;
				foreach(KeyValuePair<int, int> score in JalnoVik.Data.PlayerData.CurrentTournament.sportScore)
				{
					sportGroupList[index].SetSportGroup (score.Key);
					sportGroupList[index].gameObject.SetActive (true);
					if(score.Value != -1)
					{
						sportGroupList [index].ShowClearSprite ();
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Only an inactive room changes anything: the detail panel is finished and the buttons
		/// switch to Result.
		/// </summary>
		public void SetTournamentRoomDetail(bool tournamentActive)
		{
			if(!tournamentActive)
			{
				tournamentDetailPanel.FinishTournament ();
				currTournamentState = "Result";
				SetTournamentButton ();
			}
		}
			
		public void SetSelectedSport(SportGroup sportObject)
		{
			isSportCleared = sportObject.IsCleared;
			currSelectedSportID = sportObject.SportID;
			// The box sits 1.08 world units to the right of the chosen group.
			selectedSportBox.transform.position = sportObject.transform.position + new Vector3 (1.08f, 0f, 0f);
		}

		/// <summary>
		/// On the list, only unlocked panels tick. Any other menu value updates the detail panel,
		/// and only while it is active.
		/// </summary>
		public void UpdatePanelTimer()
		{
			if (currTournamentMenu == "TournamentSelect")
			{
				for(int i = 0; i < tournamentPanelList.Count; i++)
				{
					if(tournamentPanelList[i].IsUnlocked)
					{
						tournamentPanelList [i].UpdateTime ();
					}
				}
			}
			else 
			{
				if (tournamentDetailPanel.isActive)
				{
					tournamentDetailPanel.UpdateTime ();

					// If the tournament ends while the player is still in Join, a popup is shown
					// and HideMenu runs; from the detail in Join state HideMenu returns to the
					// list. A player in Play gets the result button instead.
					if (tournamentDetailPanel.isFinished && currTournamentState != "Result")
					{
						if (currTournamentState == "Join")
						{
							PopupDetail popupDetail = new PopupDetail ();
							popupDetail.SetPopupDetail ("Tournament has ended", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
							Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
							HideMenu ();
						}
						else
						{
							currTournamentState = "Result";
							SetTournamentButton ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the ID from PlayerData.CurrentTournament, so that record must be set before this
		/// is called.
		/// </summary>
		public void JoinTournament ()
		{
			currTournament = JalnoVik.Data.PlayerData.CurrentTournament.tournamentID;
			currTournamentState = "Play";
			SetTournamentButton ();
		}

		public void ShowTournamentResult (BsonDocument resultData)
		{
			currTournamentMenu = "TournamentResult";
			tournamentDetailPanelObject.gameObject.SetActive (false);
			tournamentResultPanel.gameObject.SetActive (true);

            tournamentResultPanel.SetTournamentResult(resultData);

			JalnoVik.Data.PlayerData.FinishTournament ();

			// Rank stays 8 when the user's ID is not in Ranking; otherwise it is the 1-based
			// position, so index 2 gives rank 3.
			int tournamentRank = 8;
			for(int i = 0; i < resultData["Ranking"].AsBsonArray.Count; i++)
			{
				if(resultData["Ranking"][i]["ParticipantID"].AsString == JalnoVik.Data.PlayerData.UserID)
				{					
					tournamentRank = i + 1;
					break;
				}
			}

            // Input stays off until the rank popup's callback broadcasts ActivateMainMenuInput.
            Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");

			// Ranking[0] is read directly, so Ranking must hold at least one entry.
			if(JalnoVik.Data.PlayerData.UserID == resultData["Ranking"][0]["ParticipantID"].AsString)
			{
				JalnoVik.Data.PlayerData.Achievement.AddConditionValue ("Rank1Tournament", 1);
			}

			if (currTournamentDetail.tournamentID == "TUR401")
			{
                CoroutineHelper.StartQualetraCoroutine (ShowEventSequence (tournamentRank));
			}
			else 
			{
                CoroutineHelper.StartQualetraCoroutine (ShowRankSequence (tournamentRank));
            }
		}

		public void ShowTournamentLeaderboard(BsonArray currentLeaderboardData, BsonArray previousLeaderboardData)
		{
			currTournamentMenu = "TournamentLeaderboard";
			tournamentSelectPanelObject.gameObject.SetActive (false);
			tournamentLeaderboardPanel.gameObject.SetActive (true);

			tournamentLeaderboardPanel.SetTournamentLeaderboard (currentLeaderboardData, previousLeaderboardData);
		}

        public void ShowEventLeaderboard(BsonArray currentLeaderboardData)
        {
            currTournamentMenu = "TournamentLeaderboard";
            tournamentSelectPanelObject.gameObject.SetActive(false);
            tournamentEventLeaderboardPanel.gameObject.SetActive(true);

            tournamentEventLeaderboardPanel.SetTournamentLeaderboard(currentLeaderboardData);
        }

        /// <summary>
        /// Waits one second before showing the rank popup; the popup's callback gives main-menu
        /// input back.
        /// </summary>
        private IEnumerator ShowRankSequence(int tournamentRank)
        {
            yield return new WaitForSeconds(1f);

            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(
                string.Empty, 
                null, 
                () => {
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                }, 
                PopupEffect.Elastic,
                PopupEffect.Elastic
            );
            tournamentResultPopupPanel.ShowPopup(popupDetail, tournamentRank);
        }

        /// <summary>
        /// Same flow as ShowRankSequence, but it uses the event result popup that TUR401 results
        /// get.
        /// </summary>
        private IEnumerator ShowEventSequence (int tournamentRank)
        {
            yield return new WaitForSeconds(1f);

            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(
                string.Empty,
                null,
                () => {
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                },
                PopupEffect.Elastic,
                PopupEffect.Elastic
            );
            tournamentEventResultPopupPanel.ShowPopup(popupDetail, tournamentRank);
        }

		public void ActivateInput()
		{
			for(int i = 0; i < sportButtonList.Count; i ++)
			{
				sportButtonList [i].SetActive ();
			}
		}

		public void DeactivateInput ()
		{
			for(int i = 0; i < sportButtonList.Count; i ++)
			{
				sportButtonList [i].SetInactive ();
			}
		}
        #endregion

        #region Interface Methods
        /// <summary>
        /// After the base call the menu is marked Initializing, so hiding it before any panel opens
        /// goes straight home.
        /// </summary>
        public override void ShowMenu()
        {
            base.ShowMenu();

            currTournamentMenu = "Initializing";
        }

        public override void HideMenu()
		{
            Debug.Log("CurrTournamentMenu : " + currTournamentMenu);
			// From the list, go home. From a detail in Join state, go back to the list, otherwise
			// go home. From a result or leaderboard, close that panel and return to the list.
			if (currTournamentMenu == "TournamentSelect" || currTournamentMenu == "Initializing")
			{
				base.HideMenu();
                Messenger.Broadcast<string>("ShowMenuEvent", "Home");
            }
			else if (currTournamentMenu == "TournamentDetail")
			{
				if (currTournamentState == "Join")
				{
					ShowTournamentSelectPanel ();
				}
				else
				{
					base.HideMenu ();
					Messenger.Broadcast<string>("ShowMenuEvent", "Home");
				}
			}
			else if (currTournamentMenu == "TournamentResult")
			{
				ShowTournamentSelectPanel ();
				tournamentResultPanel.gameObject.SetActive (false);
				tournamentSelectPanelObject.gameObject.SetActive (true);
			}
			else if (currTournamentMenu == "TournamentLeaderboard")
			{
				tournamentLeaderboardPanel.gameObject.SetActive (false);
                tournamentEventLeaderboardPanel.gameObject.SetActive(false);
				ShowTournamentSelectPanel ();
			}
		}
        #endregion
    }
}
