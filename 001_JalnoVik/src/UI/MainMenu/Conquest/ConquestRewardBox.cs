/*
 * Shows one conquest reward in one of three states (claimed, claimable or locked) and keeps the
 * reward detail so the claim button can pass it to a listener.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using CyroNix;
	using CyroNix.UI;
	using CyroNix.Utility;
	using JalnoVik.Data;

	public class ConquestRewardBox : MonoBehaviour
	{
		private ConquestRewardDetail conquestRewardDetail;

		[SerializeField] private CommonItemBox rewardBox;
		[SerializeField] private GameObject[] claimedIcon;
		[SerializeField] private SpriteRenderer rewardBoxIcon;
		[SerializeField] private TextMeshPro requiredStarsText;
		[SerializeField] private ConquestRewardButtonHandler claimButton;
		[SerializeField] private GameObject inactiveClaimButton;

		public ConquestRewardDetail ConquestRewardDetail
		{
			get
			{
				return conquestRewardDetail;
			}
		}

		public void SetConquestReward(ConquestRewardDetail _conquestRewardDetail, bool isClaimed, bool isConditionFulfilled)
		{
			conquestRewardDetail = _conquestRewardDetail;

			rewardBox.SetSortingLayer("PopupLayer");
			foreach(GameObject _claimedIcon in claimedIcon)
			{
				_claimedIcon.SetActive(isClaimed);
			}
			
			// Claimed takes precedence over a fulfilled condition: a claimed reward shows the
			// claimed icon and hides both claim buttons, whatever the medal count.
			if (isClaimed)
			{
				rewardBoxIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "RewardClaimed");
				claimButton.SetInactive();
				claimButton.gameObject.SetActive(false);
				inactiveClaimButton.SetActive(false);
			}
			else if (isConditionFulfilled)
			{
				rewardBoxIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "RewardAvailable");
				claimButton.SetActive();
				claimButton.gameObject.SetActive(true);
				inactiveClaimButton.SetActive(false);
			}
			else
			{
				rewardBoxIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "RewardUnavailable");
				claimButton.SetInactive();
				claimButton.gameObject.SetActive(false);
				inactiveClaimButton.SetActive(true);
			}

			requiredStarsText.text = conquestRewardDetail.rewardRequirement.ToString();

			// The reward contents depend on rewardType. For any other type, the box keeps whatever
			// it showed before, which matters because the popup reuses boxes.
			if (conquestRewardDetail.rewardType == "Item")
			{
				rewardBox.SetItemBoxData(ItemData.GetItemData(conquestRewardDetail.rewardID), conquestRewardDetail.quantity);
			}
			else if (conquestRewardDetail.rewardType == "Resources")
			{
				rewardBox.SetItemBoxData(conquestRewardDetail.rewardID, conquestRewardDetail.quantity);
			}
			else if (conquestRewardDetail.rewardType == "Avatar")
			{
				rewardBox.SetItemBoxData(AvatarData.GetAvatarData(conquestRewardDetail.rewardID));
			}
		}
	}
}
