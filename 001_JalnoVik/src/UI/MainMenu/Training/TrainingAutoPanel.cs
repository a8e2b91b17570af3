/*
 * Fills one auto-training entry: it loads the book's icon from the "ui/item" bundle by bookID.
 * Below the required level it hides the train button and shows the unlock text; otherwise it shows
 * the button with the energy cost.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using CyroNix.Utility;
using CyroNix.UI;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Training
{
	public class TrainingAutoPanel : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer bookIcon;
		[SerializeField] private GameObject trainingButton;
		[SerializeField] private TextMeshPro unlockCondition;
		[SerializeField] private TextMeshPro buttonCondition;

		public void SetTrainingAutoPanel (string bookID, int levelRequirement , int energyCost)
		{
			bookIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite> ("ui/item", bookID);

			// Reaching the level exactly counts as unlocked: with a requirement of 10, level 10
			// shows the button.
			if (PlayerData.Level < levelRequirement)
			{
				trainingButton.SetActive (false);
				unlockCondition.gameObject.SetActive (true);
				unlockCondition.text = "Unlock at level " + levelRequirement;
			}
			else
			{
				trainingButton.SetActive (true);
				unlockCondition.gameObject.SetActive (false);
				buttonCondition.text = energyCost.ToString ();
			}
		}
	}
}
