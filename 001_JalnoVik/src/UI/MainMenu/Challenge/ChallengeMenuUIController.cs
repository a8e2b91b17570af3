/*
 * Drives the challenge menu: a three-tab friend panel (friends, incoming requests, add-friend
 * search results), a sport picker, and the popups for friend profiles, waiting on an opponent and
 * confirmations. Each list is a pool of rows that only grows. Rows are instantiated from a prefab
 * when the data outnumbers them, filled from PlayerData or a server reply, and surplus rows are
 * hidden rather than destroyed. Picking a friend row stores its user ID in currSelectedFriendID
 * and swaps the no-challenge panel for the choose-challenge panel. Paths that leave no friend to
 * pick swap them back.
 */
using System.Collections.Generic;

using UnityEngine;
using TMPro;

using JalnoVik.Data;
using MongoDB.Bson;

using CyroNix.Utility;
using CyroNix.UI;
using CyroNix.Networking;

namespace JalnoVik.UI.MainMenu.Challenge
{
	public class ChallengeMenuUIController : BaseMenuUIController
	{
		[SerializeField] private TabGroup friendTabGroup;

		[Header("Friend Tab Component")]
		[SerializeField] private GameObject selectedFriendGroupBox;
		[SerializeField] private List<FriendGroup> friendGroupList = new List<FriendGroup>();
		[SerializeField] private GameObject friendGroupParent;
		[SerializeField] private FriendGroup friendGroupPrefab;
		[SerializeField] private TextMeshPro friendSearchText;
		[SerializeField] private GameObject noFriendPanel;
		[SerializeField] private GameObject hasFriendPanel;

		[Header("Friend Request Tab Component")]
		[SerializeField] private List<FriendGroup> friendRequestGroupList = new List<FriendGroup>();
		[SerializeField] private GameObject friendRequestGroupParent;
		[SerializeField] private FriendGroup friendRequestGroupPrefab;
		[SerializeField] private GameObject friendRequestNotificationIcon;

		[Header("Add Friend Tab Component")]
		[SerializeField] private List<FriendGroup> addFriendGroupList = new List<FriendGroup>();
		[SerializeField] private GameObject addFriendGroupParent;
		[SerializeField] private FriendGroup addFriendGroupPrefab;
		[SerializeField] private TextMeshPro addFriendSearchText;
		[SerializeField] private TextMeshPro errorMessageText;

		[Header("Challenge Panel Component")]
		[SerializeField] private GameObject chooseChallengePanel;
		[SerializeField] private GameObject noChallengePanel;
		[SerializeField] private TextMeshPro challengeText;

		[Header("Challenge Sport Component")]
		[SerializeField] private GameObject selectedSportBox;
		[SerializeField] private List<SportGroup> sportGroupList = new List<SportGroup>();
		[SerializeField] private GameObject sportGroupParent;
		[SerializeField] private SportGroup sportGroupPrefab;

		[Header("Popup")]
		[SerializeField] private FriendProfilePopup friendProfilePopup;
		[SerializeField] private WaitOpponentPopup waitOpponentPopup;

		[HeaderAttribute("")]
		[HideInInspector] public string currSelectedFriendID = string.Empty;

		/// <summary>
		/// Scratch list of the friends whose username matched the last search, cleared and refilled
		/// on every SetSearchFriendList call.
		/// </summary>
		private List<FriendData> filteredFriendData = new List<FriendData>();

		/// <summary>
		/// Sport rows are built first, then the friend list with reset true, so the first friend is
		/// already selected before the tab group is set up.
		/// </summary>
		public void Initialize()
		{
			SetSportList();
			SetFriendList(true);

			friendTabGroup.InitializeTabGroup();

			friendProfilePopup.SetButton(string.Empty, string.Empty);
			waitOpponentPopup.SetButton(string.Empty, string.Empty);
		}

		public override void ShowMenu()
		{
			base.ShowMenu();

			RefreshFriendRequestNotification();
		}

		/// <summary>
		/// Tab 0 clears the search box and rebuilds the friend list with the first friend selected.
		/// Tab 1 lists friend requests and tab 2 hides earlier add-friend results, and both show
		/// the no-challenge panel. Any other index only selects the tab and refreshes the request
		/// badge.
		/// </summary>
		public void SetFriendTab(int index)
		{
			friendTabGroup.SelectTab(index);

			if (index == 0)
			{
				friendSearchText.text = string.Empty;
				SetFriendList(true);
			}
			else if (index == 1)
			{
				SetFriendRequestList();

				chooseChallengePanel.gameObject.SetActive(false);
				noChallengePanel.gameObject.SetActive(true);
			}
			else if (index == 2)
			{
				addFriendSearchText.text = string.Empty;

				for (int i = 0; i < addFriendGroupList.Count; i++)
				{
					addFriendGroupList[i].gameObject.SetActive(false);
				}

				chooseChallengePanel.gameObject.SetActive(false);
				noChallengePanel.gameObject.SetActive(true);
			}

			RefreshFriendRequestNotification();
		}

		/// <summary>
		/// The highlight box is moved to the row's world position rather than parented to it, so it
		/// does not follow the row if the row later moves.
		/// </summary>
		public void SetSelectedFriend(FriendGroup friendGroup)
		{
			currSelectedFriendID = friendGroup.UserID;
			selectedFriendGroupBox.transform.position = friendGroup.transform.position;

			chooseChallengePanel.gameObject.SetActive(true);
			noChallengePanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Filters PlayerData.FriendList by username and writes the matches, in order, into the
		/// existing rows. No rows are created here, so it relies on SetFriendList having already
		/// built one row per friend, which is enough because matches never outnumber friends.
		/// </summary>
		public void SetSearchFriendList(string filterText, bool reset = true)
		{
			if (PlayerData.Instance != null)
			{
				filteredFriendData.Clear();

				for (int i = 0; i < PlayerData.FriendList.Count; i++)
				{
					if (StringExtensions.Contains(PlayerData.FriendList[i].Username, filterText, false))
					{
						filteredFriendData.Add(PlayerData.FriendList[i]);
					}
				}

				for (int i = 0; i < friendGroupList.Count; i++)
				{
					if (i < filteredFriendData.Count)
					{
						friendGroupList[i].gameObject.SetActive(true);
						friendGroupList[i].SetupFriendGroup(filteredFriendData[i]);
					}
					else
					{
						friendGroupList[i].gameObject.SetActive(false);
					}
				}

				// Checks the match count too, so with zero matches no hidden row becomes the selection.
				if (friendGroupList.Count > 0 && filteredFriendData.Count > 0)
				{
					// With reset false, an existing selection is kept even if that friend no
					// longer matches the filter.
					if (reset || currSelectedFriendID == string.Empty)
					{
						SetSelectedFriend(friendGroupList[0]);
					}
				}
				else
				{
					chooseChallengePanel.gameObject.SetActive(false);
					noChallengePanel.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Shows either the has-friend or the no-friend panel. Example: 3 friends and 5 pooled rows
		/// leaves rows 0–2 filled and rows 3–4 hidden, while 7 friends and 5 rows first
		/// instantiates 2 more.
		/// </summary>
		public void SetFriendList(bool reset = true)
		{
			if (PlayerData.Instance != null)
			{
				int playerCount = PlayerData.FriendList.Count;

				if (playerCount == 0)
				{
					hasFriendPanel.gameObject.SetActive(false);
					noFriendPanel.gameObject.SetActive(true);

					chooseChallengePanel.gameObject.SetActive(false);
					noChallengePanel.gameObject.SetActive(true);
				}
				else
				{
					hasFriendPanel.gameObject.SetActive(true);
					noFriendPanel.gameObject.SetActive(false);

					while (friendGroupList.Count < playerCount)
					{
						FriendGroup friendGroup = Instantiate(friendGroupPrefab, friendGroupParent.transform);

						friendGroupList.Add(friendGroup);
					}

					for (int i = 0; i < friendGroupList.Count; i++)
					{
						if (i < playerCount)
						{
							friendGroupList[i].gameObject.SetActive(true);
							friendGroupList[i].SetupFriendGroup(PlayerData.FriendList[i]);
						}
						else
						{
							friendGroupList[i].gameObject.SetActive(false);
						}
					}

					// The pool holds at least playerCount rows, and playerCount is at least 1 in
					// this branch, so row 0 exists and holds the first friend.
					if (friendGroupList.Count > 0)
					{
						if (reset || currSelectedFriendID == string.Empty)
						{
							SetSelectedFriend(friendGroupList[0]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same grow-then-fill pooling as the friend list, fed from
		/// PlayerData.FriendRequestList. It changes neither the selection nor the challenge panels.
		/// </summary>
		public void SetFriendRequestList()
		{
			if (PlayerData.Instance != null)
			{
				int playerCount = PlayerData.FriendRequestList.Count;

				while (friendRequestGroupList.Count < playerCount)
				{
					FriendGroup friendGroup = Instantiate(friendRequestGroupPrefab, friendRequestGroupParent.transform);

					friendRequestGroupList.Add(friendGroup);
				}

				for (int i = 0; i < friendRequestGroupList.Count; i++)
				{
					if (i < playerCount)
					{
						friendRequestGroupList[i].gameObject.SetActive(true);
						friendRequestGroupList[i].SetupFriendGroup(PlayerData.FriendRequestList[i]);
					}
					else
					{
						friendRequestGroupList[i].gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Fills the add-friend rows from the reply's PlayerList array, whose elements must be
		/// documents with the fields read by FriendGroup's BsonDocument overload. A reply without
		/// PlayerList hides every row, the same as the parameterless overload.
		/// </summary>
		public void SetAddFriendList(BsonDocument data)
		{
			if (data.Contains("PlayerList"))
			{
				int playerCount = data["PlayerList"].AsBsonArray.Count;

				while (addFriendGroupList.Count < playerCount)
				{
					FriendGroup friendGroup = Instantiate(addFriendGroupPrefab, addFriendGroupParent.transform);

					addFriendGroupList.Add(friendGroup);
				}

				for (int i = 0; i < addFriendGroupList.Count; i++)
				{
					if (i < playerCount)
					{
						addFriendGroupList[i].gameObject.SetActive(true);
						addFriendGroupList[i].SetupFriendGroup(data["PlayerList"][i].AsBsonDocument);
					}
					else
					{
						addFriendGroupList[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				for (int i = 0; i < addFriendGroupList.Count; i++)
				{
					addFriendGroupList[i].gameObject.SetActive(false);
				}
			}
		}

		public void SetAddFriendList()
		{
			for (int i = 0; i < addFriendGroupList.Count; i++)
			{
				addFriendGroupList[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// An empty string hides the error label, and any other text is shown in it.
		/// </summary>
		public void SetAddFriendErrorText(string text)
		{
			if (text == string.Empty)
			{
				errorMessageText.gameObject.SetActive(false);
			}
			else
			{
				errorMessageText.text = text;
				errorMessageText.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Collects every Sport enum value except 0, in the order Enum.GetValues returns them, and
		/// gives each its own row, growing the pool as needed. It can also be run from the
		/// inspector's context menu.
		/// </summary>
		[ContextMenu("SetSportList")]
		private void SetSportList()
		{
			System.Array valueList = System.Enum.GetValues(typeof(Sport));
			List<int> sportList = new List<int>();

			for (int i = 0; i < valueList.Length; i++)
			{
				if ((int)valueList.GetValue(i) != 0)
				{
					sportList.Add((int)valueList.GetValue(i));
				}
			}

			while (sportGroupList.Count < sportList.Count)
			{
				SportGroup sportGroup = Instantiate(sportGroupPrefab, sportGroupParent.transform);

				sportGroupList.Add(sportGroup);
			}

			for (int i = 0; i < sportList.Count; i++)
			{
				sportGroupList[i].SetSportGroup(sportList[i]);
			}
		}

		/// <summary>
		/// Places the highlight box at the sport row's position, shifted by a fixed 1.08 units
		/// along x.
		/// </summary>
		public void SetSelectedSport(GameObject sportObject)
		{
			selectedSportBox.transform.position = sportObject.transform.position + new Vector3(1.08f, 0, 0);
		}

		public void ShowWaitOpponentPanel(PopupDetail popupDetail, int challengeID, string friendID)
		{
			waitOpponentPopup.ShowPopup(popupDetail, challengeID, friendID);
		}

		public void HideWaitOpponentPanel()
		{
			waitOpponentPopup.HidePopup();
		}

		public void ShowFriendProfilePopup(PopupDetail popupDetail, FriendData friendData)
		{
			friendProfilePopup.ShowPopup(popupDetail, friendData);
		}

		public void ChangeBlockFriendProfilePopup(bool isBlocked)
		{
			friendProfilePopup.ChangeBlockButtonState(isBlocked);
		}

		/// <summary>
		/// The request badge is visible exactly when PlayerData.FriendRequestList is non-empty. It
		/// is refreshed on ShowMenu and on every tab switch.
		/// </summary>
		private void RefreshFriendRequestNotification()
		{
			if (PlayerData.FriendRequestList.Count > 0)
			{
				friendRequestNotificationIcon.SetActive(true);
			}
			else
			{
				friendRequestNotificationIcon.SetActive(false);
			}
		}

		public void HideFriendProfilePopup()
		{
			friendProfilePopup.HidePopup();
		}

		/// <summary>
		/// The profile popup is deactivated while a shared confirmation popup is requested through
		/// the Messenger. Confirming reactivates the profile popup and then runs successCallback,
		/// while cancelling only reactivates it. The two buttons are labelled buttonLabel and
		/// Cancel.
		/// </summary>
		public void ShowConfirmation(string message, string buttonLabel, System.Action successCallback)
		{
			friendProfilePopup.DeactivatePopup();

			PopupDetail confirmationPopupDetail = new PopupDetail();

			confirmationPopupDetail.SetPopupDetail(message,
				() =>
				{
					friendProfilePopup.ActivatePopup();
					successCallback();
				},
			   friendProfilePopup.ActivatePopup, PopupEffect.Elastic, PopupEffect.Elastic);

			Messenger.Broadcast<PopupDetail, string, string>("ShowConfirmationPopupEvent", confirmationPopupDetail, buttonLabel, "Cancel");
		}

		/// <summary>
		/// Closing this menu broadcasts ShowMenuEvent so that the Home menu is shown.
		/// </summary>
		public override void HideMenu()
		{
			base.HideMenu();

			Messenger.Broadcast<string>("ShowMenuEvent", "Home");
		}
	}
}
