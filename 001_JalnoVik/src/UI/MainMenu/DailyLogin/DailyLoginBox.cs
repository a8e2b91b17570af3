/*
 * Item box for one daily-login reward; it shows the reward's icon, quantity and day label and
 * animates a claimed mark.
 */
namespace JalnoVik.UI.MainMenu.DailyLogin
{
	using JalnoVik.Data;
	using CyroNix;
	using CyroNix.Utility;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class DailyLoginBox : ItemBox {

		[SerializeField] private TextMeshPro dateText;
		[SerializeField] private GameObject claimedIcon;

		private int date;

		public int Date
		{
			get
			{
				return date;
			}
		}

		public void SetDailyLoginItemBox(DailyRewardDetails dailyRewardDetails, int _date)
		{
			date = _date;

			// Item rewards go through the base item-detail overload and Resources rewards through
			// the string overload below; any other type leaves the icon and quantity untouched.
			if (dailyRewardDetails.rewardType == "Item")
			{
				SetItemBox(dailyRewardDetails.itemDetail, dailyRewardDetails.quantity);
			}
			else if (dailyRewardDetails.rewardType == "Resources")
			{
				SetItemBox(dailyRewardDetails.rewardType, dailyRewardDetails.rewardID, dailyRewardDetails.quantity);
			}

			if (dateText != null)
			{
				// The day label is "D" plus the number; for example, 3 gives "D3".
				dateText.text = "D" + date.ToString();
			}
		}

		protected void SetItemBox(string itemType, string itemID, int quantity = 0)
		{
			if (itemIcon != null)
			{
				if (itemType == "Item")
				{
					itemIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/item", itemID);
				}
				else if (itemType == "Resources")
				{
					itemIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/resources", itemID + "Icon");
				}
				else if (itemType == "Avatar")
				{
					itemIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", itemID);
				}
				else
				{
					// An unrecognised type clears the icon, and avatars show no quantity text.
					itemIcon.sprite = null;
				}
			}

			if (itemType != "Avatar" && quantityText != null)
			{
				quantityText.text = "x" + quantity;
			}
		}

		public void DoClaimAnimation()
		{
			claimedIcon.SetActive(true);
			// The mark starts at a fifth of full size and grows to full size in 0.5 s while
			// spinning 1080 degrees (three full turns) around the z axis over 0.75 s.
			claimedIcon.transform.localScale = Vector3.one * 0.2f;
			LeanTween.scale(claimedIcon, Vector3.one, 0.5f);
			LeanTween.rotateAround(claimedIcon, Vector3.forward, 1080, 0.75f);
		}

		public void SetClaimStatus(bool isClaimed)
		{
			claimedIcon.SetActive(isClaimed);
		}
	}
}
