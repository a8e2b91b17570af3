/*
 * Plays the reveal sequence for a gacha pull taken from GachaManager.Instance.GachaResult, with
 * ChangeGachaState moving through Initializing, WhistleReveal, WhistleBlowing, CharacterEntry,
 * CharacterRevealing and Finished. Setup spawns one character per result and picks a red or gold
 * whistle. A 2.5 s fade of the black screen then starts the whistle coroutine, and a
 * BlowWhistleButton press starts the blow coroutine, which moves on to character entry. Tween
 * callbacks on the characters advance the sequence to revealing, and each reveal's fade callback
 * checks isRevealed to reach Finished. Button messages arrive through Messenger and are filtered
 * by isActive, the current state and one-shot flags.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using JalnoVik.Character;
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;

namespace JalnoVik.Gacha
{
	public class GachaSceneController : MonoBehaviour 
	{
		[SerializeField] private GameObject gachaComponentHolder;
		[SerializeField] private SpriteRenderer blackscreen;
		[SerializeField] private GachaRankBox singleGacha;
		/// <summary>
		/// One result box per index, read by index in RevealCharacter and the reveal button
		/// handler, so it needs an entry for every index used, eleven in a multi pull.
		/// </summary>
		[SerializeField] private List<GachaRankBox> elevenGacha;
		[SerializeField] private GameObject singleCharacterRevealButton;
		[SerializeField] private GameObject elevenCharacterRevealButton;
		[SerializeField] private GameObject blowWhistleButton;
		[SerializeField] private GameObject revealAllButton;
		[SerializeField] private GameObject exitButton;
		[SerializeField] private GameObject topCharacterHolder;
		[SerializeField] private GameObject botCharacterHolder;
		/// <summary>
		/// Holds redWhistle or goldWhistle once SetGachaComponent has run. currentWhistleMat is
		/// that whistle's renderer material, set to black there and brightened by OnWhistleChange.
		/// </summary>
		private Animation currentWhistle;
		private Material currentWhistleMat;
		[SerializeField] private Animation redWhistle;
		[SerializeField] private Animation goldWhistle;
		[SerializeField] private GameObject standardRevealEffect;
		[SerializeField] private GameObject goldRevealEffect;
		[SerializeField] private GameObject standardTapEffect;
		[SerializeField] private GameObject goldTapEffect;
		[SerializeField] private GameObject auraPrefab;
		[SerializeField] private GameObject spotlightPrefab;
		/// <summary>
		/// Pool of spawned characters kept across StartSequence calls. SetGachaComponent only adds
		/// controllers until the pool matches the result count, so index i pairs with
		/// gachaResult[i].
		/// </summary>
		private List<CharacterController> characterControllers = new List<CharacterController>();
		/// <summary>
		/// One flag per result. It is set when a reveal starts rather than when its fade ends, so a
		/// second tap on the same index does not start it again.
		/// </summary>
		private List<bool> isRevealed = new List<bool>();
		private CharacterController tempController;
		private List<UnitData> gachaResult;
		private GachaState currentGachaState;
		/// <summary>
		/// Returns true when no entry is false, which includes an empty list.
		/// </summary>
		private bool IsAllRevealed
		{
			get
			{
				for(int i = 0; i < isRevealed.Count; i++)
				{
					if(!isRevealed[i])
					{
						return false;
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Set when any result has rank S; it selects the gold whistle, the gold effects and
		/// sounds, and the crowd cheer.
		/// </summary>
		private bool isGoldWhistle;
		/// <summary>
		/// One-shot guards, reset on each StartSequence, so repeated blow or reveal-all presses
		/// start their sequence only once.
		/// </summary>
		private bool isWhistleBlowed;
		private bool isAutoReveal;
		/// <summary>
		/// False during the opening fade, so both button handlers ignore messages until the whistle
		/// starts appearing.
		/// </summary>
		private bool isActive;

		public void Start()
		{
			// The handlers are registered after the sequence starts, but isActive stays false
			// until the fade ends, so no press is acted on before then.
			StartSequence();
			Messenger.AddListener<ButtonHandler, ButtonState>("CharacterRevealButtonEvent", CharacterRevealButtonEventHandler);
			Messenger.AddListener<ButtonHandler, ButtonState>("GachaButtonEvent", GachaButtonEventHandler);
		}

		public void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("CharacterRevealButtonEvent", CharacterRevealButtonEventHandler);
			Messenger.RemoveListener<ButtonHandler, ButtonState>("GachaButtonEvent", GachaButtonEventHandler);
		}

		public void StartSequence()
		{
			ChangeGachaState(GachaState.Initializing);
		}

		private void ChangeGachaState(GachaState gachaState)
		{
			currentGachaState = gachaState;
			switch(currentGachaState)
			{
				case GachaState.Initializing:
					// These fields are reset for each run; SetGachaComponent refills isRevealed.
					isRevealed.Clear();
					isGoldWhistle = false;
					isWhistleBlowed = false;
					isAutoReveal = false;
					isActive = false;
					SetGachaComponent();
					// Fades the black screen from opaque to clear over 2.5 s, then moves on to the
					// whistle.
					LeanTween.alpha(blackscreen.gameObject, 0f, 2.5f).setOnComplete(() =>
					{
						ChangeGachaState(GachaState.WhistleReveal);
					});
					break;
				case GachaState.WhistleReveal:
					isActive = true;
					CoroutineHelper.StartQualetraCoroutine(DoRevealWhistle());
					break;
				// Entering this state does nothing itself; it only opens the BlowWhistleButton
				// branch of GachaButtonEventHandler.
				case GachaState.WhistleBlowing:
					break;
				case GachaState.CharacterEntry:
					if(gachaResult.Count == 1)
					{
						botCharacterHolder.transform.localPosition = new Vector3(-10f, 1.05f, 0.5f);
					}
					for(int i = 0; i < gachaResult.Count; i++)
					{
						DoEntryCharacter(characterControllers[i], i);
					}
					break;
				// Entered from the entry tween of index 0 in a single pull or index 4 in a multi
				// pull.
				case GachaState.CharacterRevealing:
					if(gachaResult.Count == 1)
					{
						singleCharacterRevealButton.SetActive(true);
					}
					else
					{
						elevenCharacterRevealButton.SetActive(true);
					}
					revealAllButton.SetActive(true);
					break;

				// Entered from RevealCallback; it opens the ExitButton branch and sport-detail
				// toggling.
				case GachaState.Finished:
					break;
			}
		}

		private void SetGachaComponent()
		{
			singleCharacterRevealButton.SetActive(false);
			elevenCharacterRevealButton.SetActive(false);
			blowWhistleButton.SetActive(false);
			revealAllButton.SetActive(false);
			exitButton.SetActive(false);

			blackscreen.color = new Color(0f, 0f, 0f, 1f);
			gachaResult = GachaManager.Instance.GachaResult;
			// A single pull puts the bottom holder at x -10. Otherwise the bottom row starts at
			// -13 and the top row at 6.5, and the entry tweens move both rows in from there.
			if(gachaResult.Count == 1)
			{
				botCharacterHolder.transform.localPosition = new Vector3(-10f, 1.05f, 0.5f);
			}
			else
			{
				topCharacterHolder.transform.localPosition = new Vector3(6.5f, 2.1f, 1.5f);
				botCharacterHolder.transform.localPosition = new Vector3(-13f, 1.05f, 0.5f);
			}

			// The counter i is never read. The loop runs until the pool has one controller per
			// result, so a later run with the same count spawns none. The first five go under the
			// bottom holder and the rest under the top holder.
			for(int i = 0; characterControllers.Count < gachaResult.Count; i++)
			{
				Gender gender = gachaResult[characterControllers.Count].Gender;
				if(characterControllers.Count < 5)
				{
					tempController = Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<CharacterController>(), botCharacterHolder.transform);
				}
				else
				{
					tempController = Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<CharacterController>(), topCharacterHolder.transform);
				}
				tempController.transform.localPosition = Vector3.zero;
				tempController.transform.localScale = Vector3.one;
				tempController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
				tempController.name = characterControllers.Count.ToString();
				characterControllers.Add(tempController);
			}

			for(int i=0; i<gachaResult.Count; i++)
			{
				CharacterController temp = characterControllers[i];
				temp.name = temp.name + " " + i;

				// In the bottom row x = i * 1.5, giving 0 to 6 for indices 0 to 4. In the top row
				// x = ((i+1) % 6) * 1.8, so index 5 sits at 0 and index 10 at 5 * 1.8 = 9.
				if(i<5)
				{
					characterControllers[i].transform.localPosition = new Vector3(i * 1.5f, 0f, 0f);
				}
				else
				{
					characterControllers[i].transform.localPosition = new Vector3(((i+1) % 6) * 1.8f, 0f, 0f);
				}
				characterControllers[i].InitializeCharacter(gachaResult[i].UnitID, gachaResult[i].SportID);
				// Characters start as silhouettes; RevealCharacter fades them to colour.
				characterControllers[i].SetToBlack();
				characterControllers[i].SetGachaAnimation();

				if(gachaResult[i].Rank == UnitRank.S)
				{
					isGoldWhistle = true;
				}
				isRevealed.Add(false);
			}

			// Both whistles are hidden first, and only the chosen one is shown again below.
			redWhistle.transform.parent.gameObject.SetActive(false);
			goldWhistle.transform.parent.gameObject.SetActive(false);

			if(isGoldWhistle)
			{
				currentWhistle = goldWhistle;
			}
			else
			{
				currentWhistle = redWhistle;
			}

			currentWhistleMat = currentWhistle.GetComponentInChildren<Renderer>().material;
			currentWhistleMat.SetColor("_Color", new Color(0f, 0f, 0f, 1f));

			currentWhistle.transform.parent.gameObject.SetActive(true);
		}

		private IEnumerator DoRevealWhistle()
		{
			GameObject revealEffect;
			if(isGoldWhistle)
			{
				revealEffect = Instantiate(goldRevealEffect, gachaComponentHolder.transform);
			}
			else
			{
				revealEffect = Instantiate(standardRevealEffect, gachaComponentHolder.transform);
			}
			revealEffect.transform.localPosition = new Vector3(0.1f, 1f, -2.75f);

			currentWhistle.Play("PopUp");
			if(isGoldWhistle)
			{
				AudioManager.PlaySFX("ShowWhistleGold");
			}
			else
			{
				AudioManager.PlaySFX("ShowWhistleNormal");
			}
			// Tweens from 0 to 1 over the PopUp clip length into OnWhistleChange, and the wait
			// uses the same length, so the whistle reaches white as PopUpLoop starts.
			LeanTween.value(gameObject, OnWhistleChange, 0f, 1f, currentWhistle.GetClip("PopUp").length);
			yield return new WaitForSeconds(currentWhistle.GetClip("PopUp").length);

			if(isGoldWhistle)
			{
				AudioManager.PlaySFX("CrowdCheering");
			}

			currentWhistle.Play("PopUpLoop");
			// The blow button appears only after the pop-up ends, and the state change that lets
			// its press through comes right after.
			blowWhistleButton.SetActive(true);

			ChangeGachaState(GachaState.WhistleBlowing);
		}

		private void OnWhistleChange(float val)
		{
			currentWhistleMat.SetColor("_Color", new Color(val, val, val, 1f));
		}

		private IEnumerator DoBlowWhistle()
		{
			GameObject tapEffect;
			if(isGoldWhistle)
			{
				tapEffect = Instantiate(goldTapEffect, gachaComponentHolder.transform);
			}
			else
			{
				tapEffect = Instantiate(standardTapEffect, gachaComponentHolder.transform);
			}
			tapEffect.transform.localPosition = new Vector3(0.1f, 1.5f, -2.75f);

			currentWhistle.Play("Tap");
			// Waits until 0.5 s before the Tap clip ends, plays the whistle sound, then waits the
			// last 0.5 s, so character entry begins as the clip ends.
			yield return new WaitForSeconds(currentWhistle.GetClip("Tap").length - 0.5f);

			AudioManager.PlaySFX("WhistleNormal");
			yield return new WaitForSeconds(0.5f);

			// Confetti sounds 0.5 s after entry starts, then the whistle drops to local y -1.5
			// over 1 s.
			ChangeGachaState(GachaState.CharacterEntry);
			yield return new WaitForSeconds(0.5f);

			if(isGoldWhistle)
			{
				AudioManager.PlaySFX("ConfettiGold");
			}
			else
			{
				AudioManager.PlaySFX("ConfettiNormal");
			}

			LeanTween.moveLocalY(currentWhistle.transform.parent.gameObject, -1.5f, 1f);
		}

		/// <summary>
		/// Bottom-row characters run right by 10.05 after a delay of (4 - i) * 0.3, so index 4
		/// starts at once and index 0 after 1.2 s. Top-row characters run left by 10.95 after
		/// ((i+1) % 6) * 0.3, so index 5 starts at once and index 10 after 1.5 s. Each run lasts
		/// 1.5 s, after which the character turns to 180, idles, and gets an aura if it is rank S.
		/// </summary>
		private void DoEntryCharacter(CharacterController characterController, int characterIndex)
		{
			if(characterIndex < 5)
			{
				LeanTween.moveLocalX(characterController.gameObject, characterController.transform.localPosition.x + 10.05f, 1.5f).setDelay((4 - characterIndex) * 0.3f).setOnComplete(() =>
				{
					LeanTween.rotateLocal(characterController.gameObject, new Vector3(0f, 180f, 0f), 0.25f);
					characterController.PlayAnimation("CommonIdleStandard");
					if(gachaResult[characterIndex].Rank == UnitRank.S)
					{
						GameObject aura = Instantiate(auraPrefab, characterController.transform);
						aura.transform.localPosition = new Vector3(0f, 0.75f, 0f);
					}
					if(gachaResult.Count == 1)
					{
						if(characterIndex == 0)
						{
							ChangeGachaState(GachaState.CharacterRevealing);
						}
					}
					else
					{
						// Index 4 has no delay, so in a multi pull revealing begins when it lands
						// at 1.5 s, while index 0 lands at 2.7 s and index 10 at 3.0 s.
						if(characterIndex == 4)
						{
							ChangeGachaState(GachaState.CharacterRevealing);
						}
					}
				});
				// These lines run right after the tween is queued, so the sideways facing and the
				// run animation cover both the delay and the move.
				characterController.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
				characterController.PlayAnimation("SoccerRun");
			}
			else
			{
				LeanTween.moveLocalX(characterController.gameObject, characterController.transform.localPosition.x - 10.95f, 1.5f).setDelay((characterIndex + 1) % 6 * 0.3f).setOnComplete(() =>
				{
					LeanTween.rotateLocal(characterController.gameObject, new Vector3(0f, 180f, 0f), 0.25f);
					characterController.PlayAnimation("CommonIdleStandard");
					if(gachaResult[characterIndex].Rank == UnitRank.S)
					{
						GameObject aura = Instantiate(auraPrefab, characterController.transform);
						aura.transform.localPosition = new Vector3(0f, 0.75f, 0f);
					}
				});
				characterController.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
				characterController.PlayAnimation("SoccerRun");
			}
		}

		/// <summary>
		/// A single pull reveals index 0 only. A multi pull walks indices 5 to 10 and then 0 to 4,
		/// skipping any already revealed, so it expects eleven results.
		/// </summary>
		private void DoRevealAllCharacter()
		{
			if(gachaResult.Count == 1)
			{
				RevealCharacter(0);
			}
			else
			{
				for(int i=5; i<11; i++)
				{
					if(!isRevealed[i])
					{
						RevealCharacter(i);
					}
				}
				for(int i=0; i<5; i++)
				{
					if(!isRevealed[i])
					{
						RevealCharacter(i);
					}
				}
			}
		}

		private void RevealCallback()
		{
			// Runs from every reveal's fade callback and checks flags that were set when each
			// reveal started, not when its fade ended.
			if(IsAllRevealed)
			{
				revealAllButton.SetActive(false);
				exitButton.SetActive(true);
				ChangeGachaState(GachaState.Finished);
			}
		}

		private void RevealCharacter(int revealedCharacterIndex)
		{
			// The flag is set before the fade, so this index counts as revealed at once for
			// IsAllRevealed and the tap handler.
			isRevealed[revealedCharacterIndex] = true;
			characterControllers[revealedCharacterIndex].FadeToColor(() =>
			{
				// A single pull fills singleGacha; a multi pull fills the box at the same index as
				// the character.
				if(gachaResult.Count == 1)
				{
					singleGacha.SetGachaResult(gachaResult[0]);
				}
				else
				{
					elevenGacha[revealedCharacterIndex].SetGachaResult(gachaResult[revealedCharacterIndex]);
				}
				RevealCallback();
			});
		}

		private void GachaButtonEventHandler(ButtonHandler buttonHandler, ButtonState buttonState)
		{
			if(isActive)
			{
				// Each button name acts only in its matching state, and the blow and reveal-all
				// buttons act once through their flags.
				if(currentGachaState == GachaState.WhistleBlowing)
				{
					if(buttonHandler.name == "BlowWhistleButton" && !isWhistleBlowed)
					{
						isWhistleBlowed = true;
						CoroutineHelper.StartQualetraCoroutine(DoBlowWhistle());
					}
				}
				else if(currentGachaState == GachaState.CharacterRevealing)
				{
					if(buttonHandler.name == "RevealAllButton" && !isAutoReveal)
					{
						isAutoReveal = true;
						DoRevealAllCharacter();
					}
				}
				else if(currentGachaState == GachaState.Finished)
				{
					if(buttonHandler.name == "ExitButton")
					{
						// Marks the player as not busy, restores the main menu and its input, then
						// unloads the scene holding this controller.
						Messenger.Broadcast<string>("ChangePlayerStatus", "NotBusy");
						Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
						Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
						SceneController.UnloadScene(gameObject.scene);
					}
				}
			}
		}

		private void CharacterRevealButtonEventHandler(ButtonHandler buttonHandler, ButtonState buttonState)
		{
			if(isActive)
			{
				if(currentGachaState == GachaState.CharacterRevealing && !isAutoReveal)
				{
					// Reveal buttons are named with their result index, which int.Parse turns into
					// the list index; a non-numeric name throws. Once reveal-all starts, taps are
					// ignored until Finished.
					int buttonIndex = int.Parse(buttonHandler.name);
					Debug.Log(buttonState);
					// An unrevealed character is revealed on release. A revealed one shows its
					// sport detail on Down and hides it on any other state.
					if(!isRevealed[buttonIndex])
					{
						if(buttonState == ButtonState.Up)
						{
							RevealCharacter(buttonIndex);
						}
					}
					else
					{
						if(buttonState == ButtonState.Down)
						{
							elevenGacha[buttonIndex].ShowSportDetail();
						}
						else
						{
							elevenGacha[buttonIndex].HideSportDetail();
						}
					}
				}
				else if(currentGachaState == GachaState.Finished)
				{
					int buttonIndex = int.Parse(buttonHandler.name);
					Debug.Log("Finished");
					if(buttonState == ButtonState.Down)
					{
						Debug.Log("Finished down");
						// After Finished, a single pull toggles singleGacha whatever index was
						// parsed.
						if(gachaResult.Count == 1)
						{
							singleGacha.ShowSportDetail();
						}
						else
						{
							elevenGacha[buttonIndex].ShowSportDetail();
						}
					}
					else
					{
						Debug.Log("Finished else");
						if(gachaResult.Count == 1)
						{
							singleGacha.HideSportDetail();
						}
						else
						{
							elevenGacha[buttonIndex].HideSportDetail();
						}
					}
				}
			}
		}
	}
}
