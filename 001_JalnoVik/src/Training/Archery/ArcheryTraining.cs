/*
 * Runs a timed archery round. A pointer press fires an arrow toward a point worked out from the
 * screen position. Meanwhile a coroutine that reschedules itself keeps spawning targets that rise
 * from below or drop from above. Arrows and targets are parented under this object, so they can be
 * hidden together when the timer reaches zero. ArrowScript reports misses through
 * ScoreCallback(-1), and scoring values arrive through the same method, which keeps a combo that
 * scales points. InitializeGame registers input and the end callback, StartGame resets the score
 * and starts spawning, and EndGame returns to the main menu and unloads the scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Game;

namespace JalnoVik.Training.Archery
{
	public class ArcheryTraining : BaseGameController 
	{
		[Header("")]
		[SerializeField] private GameObject arrow;
		[SerializeField] private GameObject target;
		[Header("")]
		[SerializeField] private TextMeshPro scoreText;
		[SerializeField] private TextMeshPro timerText;
		[Header("")]
		[SerializeField] private float gameTimer = 60.0f;

		private GameObject tempTarget;
		private Vector3 arrowFacingTarget;
		private TargetType targetType;
		private int moveDirection;
		private float score;
		private float cooldown;
		/// <summary>
		/// -1 means no active combo. The first scoring hit brings it to 0, so the combo display
		/// only appears from the second hit in a row.
		/// </summary>
		private int comboCount = -1;
		private bool gameStart;

		/// <summary>
		/// Combo 0 gives 1.0, and each further consecutive hit adds 0.1, capped at 2.0 from combo
		/// 10 on; for example, combo 3 gives 1.3.
		/// </summary>
		public float scoreMultiplier { get { return Mathf.Clamp(1.0f + comboCount * 0.1f, 1.0f, 2.0f); } }
		/// <summary>
		/// Re-randomised to 1 or -1 after each spawn delay in SpawnTarget.
		/// </summary>
		public int MoveDirection { get { return moveDirection; } }

		private void Update() 
		{
			// The cooldown and the round timer only advance while a round is running.
			if (gameStart)
			{
				if (cooldown > 0)
					cooldown -= Time.deltaTime;
				StartTimer();
			}
		}

		public override void InitializeGame()
		{
			// The same delegate is removed in OnDestroy, so the handler does not outlive this
			// object.
			Messenger.AddListener<ButtonHandler, ButtonState>("ShootControllerEvent", ShootControllerHandler);
			GameManager.SetEndGameCallback(EndGame);
			gameCombo.SetComboSettings(120);
			AudioManager.PlayBGM("Archer");
			base.InitializeGame();
		}

		public override void StartGame()
		{
			InitializeArcheryGame();
		}

		private void OnDestroy() 
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("ShootControllerEvent", ShootControllerHandler);
		}

		private void ShootControllerHandler(ButtonHandler eventObject, ButtonState buttonState)
		{
			if(gameStart && buttonState == ButtonState.Down && cooldown <= 0)
			{
				AudioManager.PlaySFX("ArcheryBowReleased");
				// Maps the pointer to a point on the plane z = 20: each screen fraction is centred
				// on zero, then x is scaled by 62 and y by 35. A press at screen centre aims at
				// (0, 0, 20), and one at the right edge aims at x = 31.
				arrowFacingTarget = new Vector3((eventObject.currPos.x / Screen.width - 0.5f) * 62.0f, ((eventObject.currPos.y/ Screen.height) - 0.5f) * 35.0f, 20.0f);
				// Presses within 0.3 seconds of the last shot are ignored.
				cooldown = 0.3f;
				ShootArrow(Instantiate(arrow, new Vector3(0, -1f, -10), Quaternion.identity));
			}
		}

		private void InitializeArcheryGame()
		{
			score = 0.0f;
			scoreText.text = ((int)score).ToString();
			gameStart = true;
			// The first target is size 2.5 with no horizontal movement, and each spawn schedules
			// the next.
			StartCoroutine(SpawnTarget(2.5f, 0.0f));
		}

		public void ShowResultPanel()
		{
			// Clearing gameStart stops the timer and cooldown in Update and blocks further shots.
			gameStart = false;
			AudioManager.StopBGM();
			GameManager.ShowResult((int)score);
		}

		private void EndGame()
		{
			Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
			SceneController.UnloadScene(gameObject.scene);
		}

		/// <summary>
		/// -1 is the miss value; any other amount, including 0, counts as a hit and extends the
		/// combo.
		/// </summary>
		public void ScoreCallback(float scoreAmount)
		{
			if(scoreAmount != -1)
			{
				AudioManager.PlaySFX("CommonScore");
				comboCount++;
				// For example, 10 points at combo 2 adds 10 × 1.2 = 12.
				score += scoreAmount * scoreMultiplier;

				if (comboCount > 0)
					gameCombo.ShowCombo(comboCount);
				scoreText.text = string.Empty + (int)score;
			}
			else
			{
				AudioManager.PlaySFX("CommonFail");
				comboCount = -1;
				gameCombo.HideCombo();
			}
		}

		private void StartTimer()
		{
			// On reaching zero the timer is clamped, so the label shows zero, then everything is
			// hidden and the results are shown.
			this.gameTimer -= Time.deltaTime;
			if (gameTimer <= 0)
			{
				gameTimer = 0;
				ClearTarget();
				ShowResultPanel();
			}
			timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
		}

		/// <summary>
		/// Deactivates each direct child (arrows, targets, effects) and then this object, which
		/// also halts Update and the spawn coroutine.
		/// </summary>
		private void ClearTarget()
		{
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

		private void ShootArrow(GameObject arrowPrefab)
		{
			arrowPrefab.name = "Arrow";
			arrowPrefab.transform.LookAt(arrowFacingTarget);
			// Parenting lets ArrowScript reach this controller through transform.parent.
			arrowPrefab.transform.parent = transform;
		}

		private IEnumerator SpawnTarget(float size, float movementX)
		{
			tempTarget = Instantiate(target);
			tempTarget.name = "ArcheryTarget";
			tempTarget.GetComponent<Collider>().enabled = true;

			// Random.Range with ints excludes the upper bound, so this yields 0 (bottom target) or
			// 1 (top target).
			int enemyType = UnityEngine.Random.Range(0, 2);
			switch (enemyType)
			{
				case 0:
					tempTarget.GetComponent<ArcheryTarget>().currType = TargetType.Bottom;
					tempTarget.transform.GetChild(0).transform.localEulerAngles = new Vector3(90, -180, 0);
					tempTarget.transform.position = new Vector3(UnityEngine.Random.Range(-5.5f, 5.5f), -10, UnityEngine.Random.Range(2f, 3f));
					tempTarget.transform.localEulerAngles = new Vector3(90, 0, 180);
					tempTarget.transform.GetChild(0).transform.localPosition = new Vector3(0.5f, 6f, 0f);
					break;
				case 1: 
					tempTarget.GetComponent<ArcheryTarget>().currType = TargetType.Top;
					tempTarget.transform.GetChild(0).transform.localEulerAngles = new Vector3(90, 0, 0);
					tempTarget.transform.position = new Vector3(UnityEngine.Random.Range(-5.5f, 5.5f), 10, UnityEngine.Random.Range(2f, 3f));
					tempTarget.transform.localEulerAngles = new Vector3(-90, 0, 0);
					break;
				default:
					break;
			}
			tempTarget.GetComponent<ArcheryTarget>().AlterSize(size);
			tempTarget.GetComponent<ArcheryTarget>().AlterMovement(movementX);
			tempTarget.transform.parent = transform;
			// The delay shrinks as time runs out: 0.7 + timer/60 × 0.8, so 1.5 s with 60 s left,
			// 1.1 s at 30 s, and 0.7 s at 0.
			yield return new WaitForSeconds(0.7f + (gameTimer / 60 * 0.8f));
			int targetDirection = UnityEngine.Random.Range(0, 2);
			if (targetDirection == 0)
				moveDirection = 1;
			else
				moveDirection = -1;
			// The spawn chain ends once the timer reaches zero.
			if (gameTimer > 0)
			{
				// About 30% of spawns are still (movement 0); the rest move with 1 + (60 − timer)
				// × 0.06675, for example 1 with 60 s left and about 3 with 30 s left. Sizes narrow
				// from about 2.1–2.6 early to 1.8–1.95 near the end.
				if (UnityEngine.Random.Range(0f, 100f) > 70)
					StartCoroutine(SpawnTarget(UnityEngine.Random.Range(1.8f + (gameTimer / 60 * 0.3f), 1.9f + (gameTimer / 60 * 0.7f)), 0));
				else
					StartCoroutine(SpawnTarget(UnityEngine.Random.Range(1.85f + (gameTimer / 60 * 0.3f), 1.95f + (gameTimer / 60 * 0.7f)), 1 + ((60 - gameTimer) * 6.675f) / 100));
			}
		}
	}
}
