/*
 * Drives a three-round pole vault event as a string-keyed state machine. InitializeGame loads the
 * equipped unit's attributes, spawns the character with the pole attached and registers EndGame,
 * and StartGame launches the PoleVaultSequence coroutine. Update reads keys and touches, feeds
 * steps into Step, moves the character forward by runningSpeed each frame, and switches state by
 * distance and input. The coroutine waits on those states to run animations, camera moves and
 * scoring. Score builds up across rounds from run speed, plant position and release timing, and
 * WaitNextRound resets and restarts the sequence until round three, then shows the result.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;

namespace JalnoVik.Competition.PoleVault
{
	public class PoleVaultTournament : BaseGameController
	{
		[Header("Attributes")]
		public float attributeSprintSpeed;
		public float attributeJumpPower;
		public float attributeFootBalance;

		[Header("")]
		[SerializeField] GameObject characterHolder;
		[SerializeField] GameObject pole;
		[SerializeField] Animation poleAnimation;

		[SerializeField] GameObject runParticle;
		[SerializeField] TextMeshPro scoreText;
		[SerializeField] GameObject speedIndicator;
		[SerializeField] TextMeshPro speedNumberText;

		[Header("")]
		[SerializeField] SpriteRenderer[] leftFootIndicator;
		[SerializeField] SpriteRenderer[] rightFootIndicator;
		[SerializeField] GameObject releaseBarParent;
		[SerializeField] GameObject releaseBarMeter;

		public Character.CharacterController character;

		float runIncSpeed;
		float runDecSpeed;

		[Header("Balancing")]
		[SerializeField] float minimumRunSpeed = 1;
		[SerializeField] float initRunIncSpeed = 0.2f;
		[SerializeField] float initRunDecSpeed = 0.2f;

		[Header("")]
		public float stumbleCount;
		int round = 0;
		/// <summary>
		/// The usual path is Standby, Running, Speed Locked (Disabled), Speed Locked (Enabled),
		/// Prepare Vault, Vaulting, Release, then Midair or Midair (Fail), ending in Finished.
		/// Failed comes from passing z 32 without planting. These strings must match exactly across
		/// Update, Step and the coroutine.
		/// </summary>
		string state = "Standby";
		/// <summary>
		/// -2 matches neither foot, so both foot indicators take the else layout until a step sets
		/// it.
		/// </summary>
		int side = -2;
		/// <summary>
		/// runningSpeed moves the character and drives the speed readout. runningSpeedScore is
		/// tracked separately and feeds the score only when the run locks at z 18.
		/// </summary>
		float runningSpeed;
		float runningSpeedScore;

		/// <summary>
		/// 1 after a successful landing, -1 after a failed run or jump, and 0 between rounds.
		/// </summary>
		public int poleVaultResult = 1; 
		float score;
		/// <summary>
		/// t is the time since launch in the airborne arc, and y is the height it yields.
		/// </summary>
		float t, y;
		/// <summary>
		/// Seconds spent in Release. A later let-go scores more, but reaching 0.7 s fails the jump.
		/// </summary>
		float releaseTiming;
		float launchSpeed;

		bool buttonMashEnabled;
		bool isVaulting;
		bool isRunning;
		bool isFailed;

		public override void InitializeGame ()
		{
			UnitData data = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.PoleVault), (int)Sport.PoleVault);
			// With isTestingAttributes set, the values entered in the inspector are kept.
			if (!isTestingAttributes)
			{
				attributeSprintSpeed = data.CalculatedUnitStatus(0);
				attributeJumpPower = data.CalculatedUnitStatus(1);
				attributeFootBalance = data.CalculatedUnitStatus(2);

				// Avatar status acts as a percentage bonus: sprint speed 50 with a status of 10
				// becomes 50 + 50 * 10 / 100 = 55.
				attributeSprintSpeed += (attributeSprintSpeed * PlayerData.GetAvatarStatus("SprintSpeed") / 100f);
				attributeJumpPower += (attributeJumpPower * PlayerData.GetAvatarStatus("JumpPower") / 100f);
				attributeFootBalance += (attributeFootBalance * PlayerData.GetAvatarStatus("FootBalance") / 100f);
			}

			character = Instantiate(Character.CharacterFactory.GetCharacter(data.Gender).GetComponent<Character.CharacterController>());
			character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType), -1);
			if (PlayerData.CurrentTournament.tournamentID == "TUR401")
			{
				character.OverrideAvatar("Hair", 4000);
			}

			if (listOfTrackingType.Contains(MissionType.AthleteLevel))
			{
				gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, data.Level);
			}

			AudioManager.PlayBGM("Archer");
			character.transform.parent = characterHolder.transform;
			character.transform.position = new Vector3(0, 0, 0);
			character.transform.rotation = Quaternion.Euler(0, 0, 0);
			character.PlayAnimation("PoleVaultIdle");

			// Lift the pole two units, then parent it to the character so it follows the run.
			pole.transform.Translate(Vector3.up * 2);
			pole.transform.parent = character.transform;

			GameManager.SetEndGameCallback(EndGame);
			base.InitializeGame();
		}

		public override void StartGame()
		{
			// Started by name so that WaitNextRound can stop it by name before restarting it.
			StartCoroutine("PoleVaultSequence");
		}

		public void ShowResultPanel()
		{
			AudioManager.StopBGM();
			GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
			GameManager.ShowResult((int)score);
		}

		void Update()
		{
			// Before the plant, left and right keys are steps. Once vaulting, a press plants the
			// pole and a release lets go.
			if (!isVaulting)
			{
				if (Input.GetKeyDown("left"))
				{
					Step(0);
				}
				else if (Input.GetKeyDown("right"))
				{
					Step(1);
				}
			}
			else
			{
				if (Input.GetKeyDown("left") || Input.GetKeyDown("right"))
				{
					if (state == "Speed Locked (Enabled)")
					{
						state = "Prepare Vault";
					}
				}
				if (Input.GetKeyUp("left") || Input.GetKeyUp("right"))
				{
					if (state == "Release")
					{
						// The remaining distance to z 35 divided by 1.54 gives the forward speed
						// in the air; letting go at z 31 gives 4 / 1.54, about 2.6 units per
						// second.
						launchSpeed = (35 - characterHolder.transform.position.z) / 1.54f;
						state = "Midair";
					}

				}
			}
			if (Input.touchCount > 0)
			{
				if (!isVaulting)
				{
					// Every new touch counts: the left half of the screen is the left foot and the
					// right half is the right foot.
					for (int i = 0; i < Input.touchCount; i++)
					{
						Touch touch = Input.GetTouch(i);
						if (touch.phase == TouchPhase.Began)
						{
							if (touch.position.x < Screen.width / 2f)
							{
								Step(0);
							}
							else
							{
								Step(1);
							}
						}
					}
				}
				else
				{
					// While vaulting, only the first touch is read.
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						if (state == "Speed Locked (Enabled)")
						{
							state = "Prepare Vault";
						}

					}
					else if (Input.GetTouch(0).phase == TouchPhase.Ended)
					{
						if (state == "Release")
						{
							launchSpeed = (35 - characterHolder.transform.position.z) / 1.54f;
							state = "Midair";
						}
					}
				}
			}

			// Because these are chained else-ifs, at most one distance transition happens per
			// frame, and each state test keeps its transition from firing twice.
			if (characterHolder.transform.position.z >= 18 && state == "Running")
			{
				Debug.Log("Garis Merah Lari");
				if (listOfTrackingType.Contains(MissionType.RunSpeed))
				{
					gameMissionTracker.UpdateMissionValue(MissionType.RunSpeed, runningSpeed);
					Debug.Log("Update Mission, RunSpeed : " + runningSpeed);
				}
				state = "Speed Locked (Disabled)";
			}
			else if (characterHolder.transform.position.z >= 28.5 && state == "Speed Locked (Disabled)")
			{
				state = "Speed Locked (Enabled)";
			}
			else if (characterHolder.transform.position.z >= 32 && state == "Speed Locked (Enabled)")
			{
				Debug.Log("Fail Run");

				poleVaultResult = -1;

				state = "Failed";
				runParticle.SetActive(false);
				character.PlayAnimation("PoleVaultRunFail", 0);
				poleAnimation["StickPoleVaultRun"].speed = 0;
				poleAnimation.transform.parent = null;
				StartCoroutine(WaitNextRound(2));
			}
			if (state == "Midair")
			{
				t += Time.deltaTime;
				// A parabola that is 0 at t = 0 and t = 1 and peaks at t = 0.5 at half of 1 +
				// score / 250; a score of 500 gives a peak of 1.5. After t = 1 it falls toward the
				// landing height of -5.65.
				y = (-2 * t * (t - 1) * (1 + (score / 250)));
				characterHolder.transform.position = new Vector3(characterHolder.transform.position.x, y, characterHolder.transform.position.z + (launchSpeed * Time.deltaTime));
				Camera.main.transform.Translate(Vector3.up * 6.5f * Time.deltaTime, Space.World);
				Camera.main.transform.Rotate(Vector3.left * 10 * Time.deltaTime, Space.World);
				if (y < -5.65f)
				{
					state = "Finished";
					Debug.Log("Success Jump, Round : " + round);

					poleVaultResult = 1;

					// round is already 1 during the first attempt because the coroutine increments
					// it at the start.
					if (round == 1 && listOfTrackingType.Contains(MissionType.FirstJumpScore))
					{
						Debug.Log("firstJumpScore Tracking, score : " + score);
						gameMissionTracker.UpdateMissionValue(MissionType.FirstJumpScore, score);
					}
				}
			}
			else if (state == "Midair (Fail)")
			{
				t += Time.deltaTime;
				// The same arc lifted by 2.2, moving forward a fixed 10 units per second; landing
				// happens when it drops below 0.2.
				y = (-2 * t * (t - 1) * (1 + (score / 250))) + 2.2f;
				characterHolder.transform.position = new Vector3(characterHolder.transform.position.x, y, characterHolder.transform.position.z + (10 * Time.deltaTime));
				if (y < 0.2f)
				{
					Debug.Log("Fail Jump");

					poleVaultResult = -1;

					state = "Finished";
					character.PlayAnimation("PoleVaultFailLanding");
					// Put the meter back at its start position for the next round.
					releaseBarMeter.transform.position = new Vector3(94.5f, -3.7f, 4.9f);
					releaseBarParent.SetActive(false);
					StartCoroutine(WaitNextRound(1.5f));
				}
			}
			else if (state == "Failed")
			{
				// Decays by a fraction of 4 * deltaTime per frame, which at 60 frames per second
				// is about 6.7 percent each frame.
				this.runningSpeed -= this.runningSpeed * 4 * Time.deltaTime;
				if (this.runningSpeed < 0)
				{
					this.state = "Finished";
					Debug.Log("STATE == FAILED, isFailed");
				}
				// isFailed makes the landing sound play once per round; WaitNextRound clears it.
				if (!this.isFailed)
				{
					this.isFailed = true;
					AudioManager.StopSFX();
					AudioManager.PlaySFX("PoleVaultLandMattress");
					Debug.Log("STATE == FAILED, !isFailed");
				}
			}
			else if (state == "Release")
			{
				// Holding through 0.7 s drops the pole and the jump fails.
				releaseTiming += Time.deltaTime;
				if (releaseTiming >= 0.7f)
				{
					poleAnimation.transform.parent = null;
					poleAnimation["StickPoleVaultJump"].speed = 1;
					// Shifts the model child forward; WaitNextRound resets the child's position.
					characterHolder.transform.GetChild(0).Translate(Vector3.forward * 3.3f);
					character.PlayAnimation("PoleVaultJumpFailLoop");

					state = "Midair (Fail)";
					isVaulting = false;
					Debug.Log("RELEASE");
				}
			}

			if (releaseBarParent.activeSelf)
			{
				// The meter travels 16 units per second from x 94.5 and stops at 105.5. That is 11
				// units in about 0.69 s, close to the 0.7 s release window.
				if (releaseBarMeter.transform.position.x < 105.5f)
				{
					releaseBarMeter.transform.Translate(Vector3.right * 16 * Time.deltaTime);
				}
			}

			// Moves runningSpeed / 4 units per second; the vault speed of 16 gives 4 units per
			// second.
			characterHolder.transform.Translate(Vector3.forward * runningSpeed * Time.deltaTime / 4);
		}

		void Step(int newSide)
		{
			// The first step starts the run without changing speed. buttonMashEnabled is set by
			// the coroutine once it sees Running.
			if (state == "Standby")
			{
				side = newSide;
				state = "Running";
				if (!isRunning)
				{
					isRunning = true;
					AudioManager.PlaySFX("FootballRunning");
				}
				UpdateStepIndicator();
			}
			else if (buttonMashEnabled)
			{
				// Alternating feet speeds the run up; repeating the same foot is a stumble.
				if (side != newSide)
				{
					side = newSide;

					// balance rises from 1 toward 2 with sprint speed. At 100 it is 1 + 10 / 20 =
					// 1.5, so each good step adds 0.2 * 1.5 * 1.5 = 0.45 to the speed score with
					// the default initRunIncSpeed, while the shown speed rises by 0.8 regardless
					// of the attribute.
					float balance = 1 + ((0.1f * attributeSprintSpeed) / (10 + (0.1f * attributeSprintSpeed)));
					runningSpeed += initRunIncSpeed * 4;
					float tempRunningScore = initRunIncSpeed * balance * 1.5f;
					runningSpeedScore += tempRunningScore;
					UpdateStepIndicator();
				}
				else
				{
					// Foot balance shrinks the penalty: 100 gives (1 - 0.5) * 0.2 = 0.1, so speed
					// drops by 0.4 and the speed score by about 0.067, each clamped at
					// minimumRunSpeed.
					float runDecSpeed2 = (1 - ((0.1f * attributeFootBalance) / (10 + (0.1f * attributeFootBalance)))) * initRunDecSpeed;
					stumbleCount++;

					if (listOfTrackingType.Contains(MissionType.StumbleCount))
					{
						gameMissionTracker.UpdateMissionValue(MissionType.StumbleCount, stumbleCount);
					}

					runningSpeed -= runDecSpeed2 * 4;
					this.runningSpeedScore -= runDecSpeed2 * 2f / 3f;
					if (runningSpeed <= this.minimumRunSpeed)
					{
						runningSpeed = this.minimumRunSpeed;
					}
					if (this.runningSpeedScore <= this.minimumRunSpeed)
					{
						this.runningSpeedScore = this.minimumRunSpeed;
					}
					DoStumbleIndicator();
				}
				speedNumberText.text = Mathf.Round(runningSpeed).ToString();

			}
		}

		void UpdateStepIndicator()
		{
			if (side == 1)
			{
				leftFootIndicator[0].gameObject.SetActive(true);
				leftFootIndicator[1].gameObject.SetActive(false);
				rightFootIndicator[0].gameObject.SetActive(false);
				rightFootIndicator[1].gameObject.SetActive(true);
			}
			else
			{
				leftFootIndicator[0].gameObject.SetActive(false);
				leftFootIndicator[1].gameObject.SetActive(true);
				rightFootIndicator[0].gameObject.SetActive(true);
				rightFootIndicator[1].gameObject.SetActive(false);
			}
		}

		void DoStumbleIndicator()
		{
			// On a stumble, side equals the foot just pressed, so that foot's second indicator
			// flashes red and fades back to white.
			if (side == 0)
			{
				// Cancelling first and forcing white keeps rapid stumbles from stacking tweens.
				LeanTween.cancel(leftFootIndicator[1].gameObject);
				leftFootIndicator[1].color = new Color(1, 1, 1, 1);
				LeanTween.color(leftFootIndicator[1].gameObject, Color.red, 0.1f).setOnComplete( () => 
				{
					LeanTween.color(leftFootIndicator[1].gameObject, Color.white, 0.3f).setDelay(0.2f);
				});
			}
			else
			{
				LeanTween.cancel(rightFootIndicator[1].gameObject);
				rightFootIndicator[1].color = new Color(1, 1, 1, 1);
				LeanTween.color(rightFootIndicator[1].gameObject, Color.red, 0.1f).setOnComplete( () => 
				{
					LeanTween.color(rightFootIndicator[1].gameObject, Color.white, 0.3f).setDelay(0.2f);
				});
			}
			LeanTween.cancel(speedIndicator);
			LeanTween.cancel(speedNumberText.gameObject);
			this.speedNumberText.color = new Color(1,1,1,1);
			// The speed number fades from white to red over 0.3 s, then back, through
			// OnChangeSpeedNumberColor.
			LeanTween.value(speedNumberText.gameObject, OnChangeSpeedNumberColor, Color.white, Color.red, 0.3f).setOnComplete( () =>
			{
				LeanTween.value(speedNumberText.gameObject, OnChangeSpeedNumberColor, Color.red, Color.white, 0.3f);
			});
		}

		void OnChangeSpeedNumberColor (Color value)
		{
			speedNumberText.color = value;
		}

		IEnumerator PoleVaultSequence()
		{
			// Counted at the start of each attempt, so WaitNextRound sees 3 during the third
			// attempt.
			round ++;
			leftFootIndicator[0].gameObject.SetActive(true);
			rightFootIndicator[0].gameObject.SetActive(true);

			yield return new WaitUntil(() => state == "Running");
			Camera.main.transform.parent = characterHolder.transform;
			character.PlayAnimation("PoleVaultRun");
			poleAnimation.Play("StickPoleVaultRun");
			poleAnimation["StickPoleVaultRun"].speed = 0.95f;
			runParticle.SetActive(true);

			// Speed values are reset here each round, after the first step.
			runningSpeed = minimumRunSpeed;
			runningSpeedScore = minimumRunSpeed;
			runIncSpeed = initRunIncSpeed;
			runDecSpeed = initRunDecSpeed;
			buttonMashEnabled = true;

			yield return new WaitUntil(() => state == "Speed Locked (Disabled)");
			leftFootIndicator[0].gameObject.SetActive(false);
			rightFootIndicator[0].gameObject.SetActive(false);
			leftFootIndicator[1].gameObject.SetActive(false);
			rightFootIndicator[1].gameObject.SetActive(false);
			// The run score is runningSpeedScore times 20, rounded; for example, 3.45 becomes 69.
			float temporary = this.runningSpeedScore * 20f;
			temporary = Mathf.Round(temporary);
			score += temporary;
			this.scoreText.text = score.ToString();
			buttonMashEnabled = false;
			Camera.main.transform.position = new Vector3(-4.5f, 6, Camera.main.transform.position.z + 4);
			Camera.main.transform.rotation = Quaternion.Euler(40, 30, 0);

			yield return new WaitUntil(() => state == "Speed Locked (Enabled)");
			isVaulting = true;
			speedIndicator.SetActive(false);

			yield return new WaitUntil(() => state == "Prepare Vault");
			runParticle.SetActive(false);

			// A plant is only possible from z 28.5 to 32; the later in that window, the larger the bonus.
			if (Mathf.Abs(30.25f - characterHolder.transform.position.z) <= 1.75f)
			{
				// z 30.25 gives 1.75 / 3.5 * 300 = 150, and z 32 gives 300.
				score += Mathf.Round((characterHolder.transform.position.z - 28.5f) / 3.5f * 300);
				scoreText.text = score.ToString();
			}
			state = "Vaulting";
			// Carries the character forward at 4 units per second while the jump animation plays.
			runningSpeed = 16;
			character.PlayAnimation("PoleVaultJump");
			character.QueueAnimation("PoleVaultJumpLoop");
			AudioManager.StopSFX();
			AudioManager.PlaySFX("PoleVaultJump");
			poleAnimation.Play("StickPoleVaultJump");
			poleAnimation["StickPoleVaultJump"].speed = 1;
			// After 0.6 s the release window opens: the bar appears, the animations slow to 0.3,
			// and forward motion stops. Release is entered only if the state is not Failed.
			yield return new WaitForSeconds(0.6f);
			releaseBarParent.SetActive(true);
			character.SetAnimationSpeed("PoleVaultJump", 0.3f);
			poleAnimation["StickPoleVaultJump"].speed = 0.3f;
			if (state != "Failed")
			{
				runningSpeed = 0;
				state = "Release";
			}

			yield return new WaitUntil(() => state == "Midair");
			AudioManager.StopSFX();
			AudioManager.PlaySFX("PoleVaultMidAirSwing");
			releaseBarMeter.transform.position = new Vector3(94.5f, -3.7f, 4.9f);
			releaseBarParent.SetActive(false);
			// Jump power 100 gives (1 + 0.5) * 500 = 750, so letting go at 0.35 s adds round(0.5 *
			// 750) = 375.
			float tempRelease = (1 + ((0.1f * attributeJumpPower) / (10 + (0.1f * attributeJumpPower)))) * 500;
			score += Mathf.Round((releaseTiming / 0.7f) * tempRelease);

			if (listOfTrackingType.Contains(MissionType.Score))
			{
				gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
			}

			scoreText.text = score.ToString();
			isVaulting = false;
			// Detach the pole so it stays behind while the character flies.
			poleAnimation.transform.parent = null;
			character.SetAnimationSpeed("PoleVaultJump", 1);
			poleAnimation["StickPoleVaultJump"].speed = 1;

			yield return new WaitUntil(() => state == "Finished");
			AudioManager.StopSFX();
			AudioManager.PlaySFX("PoleVaultLandingGround");
			character.PlayAnimation("PoleVaultLanding");

			// Beyond z 36.45 the landing height is -6.11 instead of -5.65.
			if (characterHolder.transform.position.z > 36.45f)
			{
				characterHolder.transform.position = new Vector3(characterHolder.transform.position.x, -6.11f, characterHolder.transform.position.z);
			}
			else
			{
				characterHolder.transform.position = new Vector3(characterHolder.transform.position.x, -5.65f, characterHolder.transform.position.z);
			}
			StartCoroutine(WaitNextRound(1));
		}

		IEnumerator WaitNextRound(float delay)
		{
			Debug.Log("WaitNextRound");

			// The result is reported before the delay, then reset to 0 and reported again after
			// it.
			if (listOfTrackingType.Contains(MissionType.PoleVaultResult))
			{
				gameMissionTracker.UpdateMissionValue(MissionType.PoleVaultResult, poleVaultResult);
			}
			
			yield return new WaitForSeconds(delay);

			poleVaultResult = 0;
			stumbleCount = 0;

			if (listOfTrackingType.Contains(MissionType.PoleVaultResult))
			{
				gameMissionTracker.UpdateMissionValue(MissionType.PoleVaultResult, poleVaultResult);
			}

			if (listOfTrackingType.Contains(MissionType.StumbleCount))
			{
				gameMissionTracker.UpdateMissionValue(MissionType.StumbleCount, stumbleCount);
			}

			Debug.LogError(round);
			// round is incremented at each sequence start, so three attempts run before the result
			// panel.
			if (round >= 3)
			{
				ShowResultPanel();
			}
			else
			{
				isRunning = false;
				isFailed = false;
				characterHolder.transform.position = Vector3.zero;
				// The child may have been shifted forward by a failed release.
				characterHolder.transform.GetChild(0).position = Vector3.zero;
				state = "Standby";
				isVaulting = false;
				side = -2;
				t = 0;
				releaseTiming = 0;
				Camera.main.transform.position = new Vector3(1.5f, 1.7f, -5);
				Camera.main.transform.rotation = Quaternion.Euler(0, -25, 0);

				character.PlayAnimation("PoleVaultIdle");
				character.SetAnimationSpeed("PoleVaultJump", 1);
				poleAnimation.Play("StickPoleVaultIdle");
				pole.transform.position = Vector3.zero;
				pole.transform.parent = character.transform;

				speedNumberText.text = "0";
				speedIndicator.SetActive(true);

				// Stopping first ends a sequence still waiting on a state from a failed attempt,
				// so only one sequence runs.
				StopCoroutine("PoleVaultSequence");
				StartCoroutine("PoleVaultSequence");
			}
		}

		void EndGame ()
		{
			// This is the callback given to GameManager: it broadcasts to the main menu and
			// unloads this scene.
			Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
			SceneController.UnloadScene(this.gameObject.scene);
		}

	}
}
