/*
 * Shows the outcome of a finished challenge from a server document: both players' names and
 * scores, a winner or loser label beside each, and a win or lose banner for the local player. It
 * listens on ChallengeResultPopupButtonEvent from Start until OnDestroy. Any event on that channel
 * runs the optional callback given to ShowChallengeResult and then hides the popup.
 */
using UnityEngine;
using TMPro;

using JalnoVik.Data;
using MongoDB.Bson;

using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Challenge
{
	public class ChallengeResultPopup : MonoBehaviour
	{
		[HeaderAttribute("Challenger")]
		[SerializeField] private TextMeshPro challengerPlayerName;
		[SerializeField] private TextMeshPro challengerPlayerScore;
		[SerializeField] private SpriteRenderer challengerResultSprite;

		[HeaderAttribute("Challenged")]
		[SerializeField] private TextMeshPro challengedPlayerName;
		[SerializeField] private TextMeshPro challengedPlayerScore;
		[SerializeField] private SpriteRenderer challengedResultSprite;

		[HeaderAttribute("")]
		[SerializeField] private SpriteRenderer resultBanner;
		[SerializeField] private SpriteRenderer glowBanner;

		private System.Action challengeResultCallback;

		private void Start()
		{
			Messenger.AddListener<ButtonHandler, ButtonState>("ChallengeResultPopupButtonEvent", ChallengeResultPopupButtonEventHandler);
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("ChallengeResultPopupButtonEvent", ChallengeResultPopupButtonEventHandler);
		}

		public void ShowChallengeResult(BsonDocument data, System.Action callback = null)
		{
			challengeResultCallback = callback;

			bool isChallenger = false;
			bool isChallengerWin = false;
			bool isPlayerWin = true;

			isChallenger = data["IsChallenger"].AsBoolean;

			// A tie counts as a challenger win: scores of 5 and 5 set isChallengerWin to true.
			if (data["ChallengerScore"].AsInt32 >= data["ChallengedScore"].AsInt32)
			{
				isChallengerWin = true;
			}

			// The local player wins when their role matches the winning side. Example:
			// IsChallenger false with scores of 3 to 5 gives isChallengerWin false, so isPlayerWin
			// becomes true.
			if ((isChallenger && isChallengerWin) || (!isChallenger && !isChallengerWin))
			{
				isPlayerWin = true;
			}
			else
			{
				isPlayerWin = false;
			}

			challengerPlayerName.text = data["ChallengerName"].AsString;
			challengerPlayerScore.text = "" + data["ChallengerScore"].AsInt32;

			challengedPlayerName.text = data["ChallengedName"].AsString;
			challengedPlayerScore.text = "" + data["ChallengedScore"].AsInt32;

			if (isChallengerWin)
			{
				challengerResultSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "WinnerText");
				challengedResultSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "LoseText");
			}
			else
			{
				challengerResultSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "LoseText");
				challengedResultSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "WinnerText");
			}

			// The glow behind the banner is shown only on a win.
			if (isPlayerWin)
			{
				glowBanner.gameObject.SetActive(true);
				resultBanner.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "WinBanner");
			}
			else
			{
				glowBanner.gameObject.SetActive(false);
				resultBanner.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/challengeresult", "LoseBanner");
			}

			gameObject.SetActive(true);
		}

		private void ChallengeResultPopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (challengeResultCallback != null)
			{
				challengeResultCallback();
			}

			gameObject.SetActive(false);
		}

		/// <summary>
		/// Turns the glow by -0.5 degrees around z every frame rather than per second, so its spin
		/// speed follows the frame rate.
		/// </summary>
		private void Update()
		{
			glowBanner.transform.eulerAngles += new Vector3(0, 0, -0.5f);
		}
	}
}
