/*
 * Shows the end-of-game score and what the player earned, chosen by GameManager.GameType. Conquest
 * passes experience and money gains to PlayerResultPanel, which shows the OK button when it
 * finishes. Training turns the score into a 0–5 rating, picks an experience book size and count,
 * shows it and adds it to the player's items. Other types show only the centred score. An OK
 * click, received through the messenger, runs the stored callback, resets the statuses and the
 * GameManager mode, and hides the panel.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;

using TMPro;

namespace JalnoVik.Game
{
    public class ResultPanel : MonoBehaviour
    {
		[SerializeField]
		TextMeshPro scoreText;
		[SerializeField]
		GameObject okButton;
		
		System.Action resultCallback;
		
		[SerializeField]
		PlayerResultPanel playerResultPanel;
		[SerializeField]
		GameObject itemBox;
		[SerializeField]
		SpriteRenderer itemSprite;
		[SerializeField]
		TextMeshPro itemCount;

		void Start()
		{
		    // Registered in Start and removed in OnDestroy, so the handler lives exactly as long
		    // as this object.
		    Messenger.AddListener<ButtonHandler, ButtonState>("ResultOKButtonEvent", ResultOKButtonEventHandler);
		}

		void OnDestroy()
		{
		    Messenger.RemoveListener<ButtonHandler, ButtonState>("ResultOKButtonEvent", ResultOKButtonEventHandler);
		}

		public void SetResultCallback(System.Action callback)
		{
			resultCallback = callback;
		}

		public void ShowResult(int score)
		{
			scoreText.text = string.Empty + score;
			gameObject.SetActive(true);

			if(GameManager.GameType == GameType.Conquest)
			{
				playerResultPanel.gameObject.SetActive(true);
				itemBox.SetActive(false);
				// ShowOKButton is passed as the completion callback, so OK appears only after the
				// gain display ends.
				playerResultPanel.ShowGainExperience(ResourceSourceData.GetConquestExperienceGain(GameManager.ConquestID), ResourceSourceData.GetConquestMoneyGain(GameManager.ConquestID), ShowOKButton);
			}
			else if(GameManager.GameType == GameType.Training)
			{
				playerResultPanel.gameObject.SetActive(false);
				itemBox.SetActive(true);
				scoreText.transform.localPosition = new Vector3(0f, 0.85f, 0f);

				int rating = CalculateTrainingResult(GameManager.SportType, score);
				ItemDetail gainBook = new ItemDetail();
				int bookCount = 1;
				// Rating to reward: 0→small×1, 1→small×2, 2→small×3, 3→medium×1, 4→medium×2,
				// 5→large×1.
				if(rating < 3) 
				{
					gainBook = ItemData.GetExpBookDetail((int)GameManager.SportType, BookSize.Small);
					if(rating == 1) bookCount = 2;
					else if(rating == 2) bookCount = 3;
				}
				else if(rating < 5) 
				{
					gainBook = ItemData.GetExpBookDetail((int)GameManager.SportType, BookSize.Medium);
					if(rating == 4) bookCount = 2;
				}
				else 
				{
					gainBook = ItemData.GetExpBookDetail((int)GameManager.SportType, BookSize.Large);
				}

				Debug.Log(gainBook.itemID);
				itemSprite.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/item", gainBook.itemID);
				itemCount.text = bookCount.ToString();
				// The books are granted as soon as the result is shown, not when OK is pressed.
				PlayerData.AddItem(gainBook, bookCount);
			}
			else
			{
				playerResultPanel.gameObject.SetActive(false);
				itemBox.SetActive(false);
				scoreText.transform.localPosition = Vector3.zero;
			}
		}

		int CalculateTrainingResult(Sport sportType, int score)
		{
			// For a sport not in the switch, maxScore stays 0. The division then gives infinity or
			// NaN, so a non-negative score fails every comparison and returns 5.
			int maxScore = 0;
			switch(sportType)
			{
				case Sport.Archery :
					maxScore = 900;
				break;

				case Sport.Badminton :
					maxScore = 825;
				break;
				
				case Sport.Football :
					maxScore = 700;
				break;
				
				case Sport.PencakSilat :
					maxScore = 1700;
				break;
				
				case Sport.PoleVault :
					maxScore = 180;
				break;
				
				case Sport.Rowing :
					maxScore = 2800;
				break;
				
				case Sport.SynchronizeSwimming :
					maxScore = 2200;
				break;
				
				case Sport.Trampoline :
					maxScore = 5000;
				break;
			}

			// Example: Archery with 630 points gives 630/900 = 0.7. That is below 0.75, so the
			// rating is 3 and the reward is one medium book.
			float achievePercentage = (float)score/(float)maxScore;
			if(achievePercentage < 0.2f) return 0;
			else if(achievePercentage < 0.4f) return 1;
			else if(achievePercentage < 0.6f) return 2;
			else if(achievePercentage < 0.75f) return 3;
			else if(achievePercentage < 0.85f) return 4;
			else return 5;
		}

		public void ShowOKButton()
		{
			okButton.gameObject.SetActive(true);
		}

		void ResultOKButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			// Any ResultOKButtonEvent closes the panel; the sending button isn't checked.
			okButton.gameObject.SetActive(false);
			if(resultCallback != null) resultCallback();
			Debug.Log("ResultOK Pressed");
			Messenger.Broadcast<string>("ChangePlayerStatus", "NotBusy");
			Messenger.Broadcast<string>("HeaderEvent", "Reset");
			// The callback has already run, so it still saw the current SportType and GameType
			// before they are cleared here.
			GameManager.SportType = Sport.Null;
			GameManager.GameType = GameType.Null;
			gameObject.SetActive(false);
		}
    }    
}
