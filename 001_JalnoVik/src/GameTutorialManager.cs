/*
 * Shows a paged, sprite-based tutorial before a sport minigame and starts the game when the player
 * presses Start. StartTutorial picks the page count and asset prefix from the game type and sport,
 * loads the pages and subscribes to the TutorialButtonEvent messenger channel.
 * TutorialButtonEventHandler then routes Previous and Next to ChangeTutorialPage and, on Start,
 * fades the screen out and invokes the stored callback.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;
using Facebook.Unity;
using CyroNix;
using JalnoVik;

public class GameTutorialManager : MonoBehaviour
{
	#region Variables
	[Header("Tutorial Components")]

	[SerializeField]
	private SpriteRenderer background;
	[SerializeField]
	private SpriteRenderer[] tutorialPages;
	[SerializeField]
	private GameObject prevTutorialButton;
	[SerializeField]
	private GameObject prevTutorialText;
	[SerializeField]
	private GameObject nextTutorialButton;
	[SerializeField]
	private GameObject nextTutorialText;
	[SerializeField]
	private GameObject startTutorialButton;
	[SerializeField]
	private GameObject startTutorialText;

	/// <summary>
	/// Invoked once the Start fade finishes; within this class it is the only way control returns
	/// to the caller.
	/// </summary>
	private System.Action StartGameCallback;
	private bool isTutorialActive;
	/// <summary>
	/// Number of pages in use; ChangeTutorialPage keeps currTutorialPage between 0 and
	/// maxTutorialPage - 1.
	/// </summary>
	private int maxTutorialPage;
	private int currTutorialPage = 0;

	#endregion

	#region Methods

	public void StartTutorial(System.Action startGameCallback)
	{
		StartGameCallback = startGameCallback;

		Messenger.AddListener<ButtonHandler, ButtonState>("TutorialButtonEvent", TutorialButtonEventHandler);

		string path = string.Empty;

		// Training and every other game type use separate page counts and asset names; a sport not
		// listed leaves maxTutorialPage at its previous value.
		if (JalnoVik.Game.GameManager.GameType == JalnoVik.Game.GameType.Training)
		{
			switch (JalnoVik.Game.GameManager.SportType)
			{
			case Sport.Archery:
				maxTutorialPage = 1;
				break;
			case Sport.Badminton:
				maxTutorialPage = 2;
				break;
			case Sport.Football:
				maxTutorialPage = 1;
				break;
			case Sport.PencakSilat:
				maxTutorialPage = 2;
				break;
			case Sport.PoleVault:
				maxTutorialPage = 1;
				break;
			case Sport.Rowing:
				maxTutorialPage = 2;
				break;
			case Sport.SynchronizeSwimming:
				maxTutorialPage = 1;
				break;
			case Sport.Trampoline:
				maxTutorialPage = 2;
				break;
			}

			// The enum name becomes the prefix, so Training with Archery loads the sprite
			// TrainingArchery1 from the ui/tutorial bundle.
			path = "Training" + JalnoVik.Game.GameManager.SportType;
		}
		else
		{
			switch (JalnoVik.Game.GameManager.SportType)
			{
			case Sport.Archery:
				maxTutorialPage = 2;
				break;
			case Sport.Badminton:
				maxTutorialPage = 3;
				break;
			case Sport.Football:
				maxTutorialPage = 3;
				break;
			case Sport.PencakSilat:
				maxTutorialPage = 3;
				break;
			case Sport.PoleVault:
				maxTutorialPage = 2;
				break;
			case Sport.Rowing:
				maxTutorialPage = 2;
				break;
			case Sport.SynchronizeSwimming:
				maxTutorialPage = 2;
				break;
			case Sport.Trampoline:
				maxTutorialPage = 2;
				break;
			}

			path = "Competition" + JalnoVik.Game.GameManager.SportType;
		}

		for (int i = 0; i < tutorialPages.Length; i++)
		{
			tutorialPages[i].gameObject.SetActive(false);
		}

		// tutorialPages must have at least maxTutorialPage entries; slots past that count stay
		// hidden.
		for (int i = 0; i < maxTutorialPage; i++)
		{
			tutorialPages[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/tutorial", path + (i + 1));
			tutorialPages[i].gameObject.SetActive(true);
		}
			
		isTutorialActive = true;
		background.color = Color.white;
		LeanTween.alpha(tutorialPages[0].gameObject, 1.0f, 0.5f);
		startTutorialButton.SetActive(true);

		// With a single page only Start is offered; Previous stays hidden until the player moves
		// off page 0.
		if (maxTutorialPage > 1)
		{
			nextTutorialButton.SetActive(true);
		}
	}

	private void TutorialButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
	{
		Debug.Log(buttonObject.name);

		// Once Start is pressed the flag drops, so further button events, including repeats during
		// the fade, are ignored.
		if (isTutorialActive)
		{
			if (buttonObject.name == "StartButton")
			{
				isTutorialActive = false;
				LeanTween.alpha(prevTutorialText, 0.0f, 0.5f).ExtendLeanTweenAlpha();
				LeanTween.alpha(nextTutorialText, 0.0f, 0.5f).ExtendLeanTweenAlpha();
				LeanTween.alpha(startTutorialText, 0.0f, 0.5f).ExtendLeanTweenAlpha();

				// The buttons are hidden and the game started only after the 0.5 second background
				// fade completes.
				LeanTween.alpha(this.background.gameObject, 0.0f, 0.5f).setOnComplete(
					() =>
					{
						prevTutorialButton.SetActive(false);
						nextTutorialButton.SetActive(false);
						startTutorialButton.SetActive(false);
						StartGameCallback();
					});
			}

			else if (buttonObject.name == "PreviousButton")
			{
				ChangeTutorialPage(-1);
			}

			else if (buttonObject.name == "NextButton")
			{
				ChangeTutorialPage(1);
			}
		}
	}

	private void ChangeTutorialPage(int dir)
	{
		Debug.Log("ChangeTutorialPage");
		// Out-of-range steps are ignored: with 3 pages and page 2 showing, Next gives 3, which is
		// not below 3, so nothing changes.
		if (currTutorialPage + dir > -1 && currTutorialPage + dir < maxTutorialPage)
		{
			LeanTween.alpha(tutorialPages[currTutorialPage].gameObject, 0.0f, 0.5f);
			currTutorialPage += dir;
			LeanTween.alpha(tutorialPages[currTutorialPage].gameObject, 1.0f, 0.5f);

			// Previous is hidden on the first page and Next on the last; middle pages show both.
			if (maxTutorialPage > 1)
			{
				if (currTutorialPage == 0)
				{
					prevTutorialButton.SetActive(false);
					this.nextTutorialButton.SetActive(true);
				}
				else if (currTutorialPage == maxTutorialPage - 1)
				{
					prevTutorialButton.SetActive(true);
					this.nextTutorialButton.SetActive(false);
				}
				else
				{
					prevTutorialButton.SetActive(true);
					this.nextTutorialButton.SetActive(true);
				}
			}
		}
	}
	#endregion
}
