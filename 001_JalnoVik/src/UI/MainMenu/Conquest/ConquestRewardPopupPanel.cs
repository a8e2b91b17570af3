/*
 * Popup that lists every conquest reward with the player's progress and claims a reward through a
 * server request. ShowPopup creates enough ConquestRewardBox instances and fills them. A tap
 * broadcast as ConquestRewardClaimButtonEvent reaches the claim handler, which stores the reward
 * in claimedReward, posts the request and hides the popup. On success the callback applies the
 * reward locally, then reactivates and refills the popup. Unclaimed rewards are always listed
 * before claimed ones.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	using MongoDB.Bson;

	using CyroNix.Networking;
	using CyroNix.UI;
	using CyroNix.Utility;

	using JalnoVik.Game;
	using JalnoVik.Data;
	using Assets.Script.JalnoVik;

	public class ConquestRewardPopupPanel : BasePopupPanel
	{
		[Header("Conquest Reward Component")]
		[SerializeField] private GameObject conquestRewardBoxParent;
		[SerializeField] private ConquestRewardBox conquestRewardBoxPrefab;

		[SerializeField] private TextMeshPro medallionText;
		[SerializeField] private Transform medallionProgressBar;

		private int totalCompletedMission;

		/// <summary>
		/// Fetched again on each show and refresh; the box list must hold at least as many boxes as
		/// this list has rewards.
		/// </summary>
		private List<ConquestRewardDetail> conquestRewardList;
		private List<ConquestRewardBox> conquestRewardBoxList = new List<ConquestRewardBox>();
		/// <summary>
		/// Reward of the pending claim, read by ClaimRewardDataCallback when the server replies.
		/// </summary>
		private ConquestRewardDetail claimedReward;

		protected override void Awake()
		{
			base.Awake();
			// Subscribed for the popup's whole lifetime and removed in OnDestroy.
			Messenger.AddListener<ButtonHandler, ButtonState, ConquestRewardBox>("ConquestRewardClaimButtonEvent", ConquestRewardClaimButtonEventHandler);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener<ButtonHandler, ButtonState, ConquestRewardBox>("ConquestRewardClaimButtonEvent", ConquestRewardClaimButtonEventHandler);
		}

		/// <summary>
		/// Refills the existing boxes from fresh data without creating new ones, so it depends on
		/// ShowPopup having created enough boxes.
		/// </summary>
		public void RefreshPopup()
		{
			totalCompletedMission = PlayerData.TotalCompletedMission;
			conquestRewardList = ConquestRewardData.GetAllRewardData();

			SetRewardBox();
		}

		private void SetRewardBox()
		{
			List<ConquestRewardDetail> claimedRewardList = new List<ConquestRewardDetail>();
			int numClaimed = 0;
			int numNotClaimed = 0;

			// Unclaimed rewards fill boxes from index 0 in list order, and claimed ones follow.
			// For example, with rewards A (claimed), B, C (claimed), D: B goes to box 0, D to box
			// 3 - 2 = 1, then A to box 2 and C to box 3.
			for (int i = 0; i < conquestRewardList.Count; i++)
			{
				bool isClaimed = PlayerData.IsConquestRewardClaimed(conquestRewardList[i].conquestRewardID);
				bool isConditionFulfilled = conquestRewardList[i].rewardRequirement <= totalCompletedMission ? true : false;

				if (isClaimed) {
					claimedRewardList.Add(conquestRewardList[i]);
					numClaimed++;
				}
				else {
					conquestRewardBoxList[i - numClaimed].SetConquestReward(conquestRewardList[i], isClaimed, isConditionFulfilled);
					numNotClaimed++;
				}
			}

			for (int i = 0; i < claimedRewardList.Count; i++)
			{
				bool isClaimed = PlayerData.IsConquestRewardClaimed(claimedRewardList[i].conquestRewardID);
				bool isConditionFulfilled = claimedRewardList[i].rewardRequirement <= totalCompletedMission ? true : false;

				conquestRewardBoxList[i + numNotClaimed].SetConquestReward(claimedRewardList[i], isClaimed, isConditionFulfilled);
			}
		}

		public override void ShowPopup(PopupDetail _popupDetail)
		{
			// Ignored while the popup is already showing, so repeat calls do not rebuild or
			// re-animate it.
			if (!isPopupActive)
			{
				totalCompletedMission = PlayerData.TotalCompletedMission;
				conquestRewardList = ConquestRewardData.GetAllRewardData();

				medallionText.text = totalCompletedMission + " / 1080";
				medallionProgressBar.localPosition = new Vector3(-6.667037f, 0, 0);

				// Boxes are only added, never removed, so the pool matches the largest reward list
				// seen.
				while (conquestRewardBoxList.Count < conquestRewardList.Count)
				{
					ConquestRewardBox _conquestRewardBox = Instantiate(conquestRewardBoxPrefab, conquestRewardBoxParent.transform);
					conquestRewardBoxList.Add(_conquestRewardBox);
				}

				SetRewardBox();

				popupDetail = _popupDetail;
				gameObject.SetActive(true);
				DoShowEffect(ActivatePopup);
			}
		}

		public void ConquestRewardClaimButtonEventHandler(ButtonHandler buttonHandler, ButtonState buttonState, ConquestRewardBox conquestRewardBox)
		{
			// Taps are ignored while the popup is inactive, which includes the time a claim waits
			// for its reply.
			if (isPopupActive)
			{
				claimedReward = conquestRewardBox.ConquestRewardDetail;

				BsonDocument bodyContent = new BsonDocument();
				bodyContent["ConquestRewardID"] = claimedReward.conquestRewardID;

				HttpNetwork.Post(ServerUrls.GetUrl("/api/conquest/claim-reward"), bodyContent, ClaimRewardDataCallback);

				DeactivatePopup();
				Messenger.Broadcast<string>("ShowLoadingEvent", "Claiming Reward");
			}
		}

		private void ClaimRewardDataCallback(BsonDocument data)
		{
			// On success the reward is applied locally by type before it is marked claimed. A
			// Resources reward with an ID other than Money or Diamond adds nothing but still
			// resets the header.
			if (data["Result"].AsBoolean)
			{
				if (claimedReward.rewardType == "Resources")
				{
					if (claimedReward.rewardID == "Money")
					{
						PlayerData.AddResources(ResourceType.Money, claimedReward.quantity);
					}
					else if (claimedReward.rewardID == "Diamond")
					{
						PlayerData.AddResources(ResourceType.Diamond, claimedReward.quantity);
					}

					Messenger.Broadcast<string>("HeaderEvent", "Reset");
				}
				else if (claimedReward.rewardType == "Item")
				{
					PlayerData.AddItem(ItemData.GetItemData(claimedReward.rewardID), claimedReward.quantity);
				}
				else if (claimedReward.rewardType == "Avatar")
				{
					PlayerData.AddAvatar(claimedReward.rewardID);
				}

				PlayerData.DoClaimConquestReward(claimedReward.conquestRewardID);
				ActivatePopup();
				// Refreshing re-sorts the boxes, which moves the reward just claimed behind the
				// unclaimed ones.
				RefreshPopup();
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
				// On failure the popup stays inactive until the callback given to the error popup
				// reactivates it.
				popupDetail.SetPopupDetail(errorMessage, null, () => {
					ActivatePopup();
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
			}

			// Both outcomes end by broadcasting main-menu input deactivation and hiding the
			// loading indicator.
			Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
			Messenger.Broadcast("HideLoadingEvent");
		}
	}
}
