/*
 * Runs a badminton drill. Two thrower figures lob shuttles at the player character, who aims left,
 * centre or right and swings to send them back. The drill follows patternList in order: each
 * pattern spawns at most spawnNumber balls, one per intervalTime, for patternTime seconds, then
 * the next begins. After the last pattern a whistle plays and results open three seconds later.
 * Aim comes from on-screen arrow buttons or keyboard arrows, and swings from the smash button or
 * Space. Balls are stepped from this Update, not their own, and report success or failure through
 * ScoreCallback, which keeps a combo multiplier.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.Badminton 
{
	/// <summary>
	/// One stage of the drill: ball cap, minimum gap between spawns, stage length in seconds, and
	/// the speed handed to each ball.
	/// </summary>
	[System.Serializable]
	public class BadmintonPattern
	{
		public int spawnNumber;
		public float intervalTime;
		public float patternTime;
		public float ballSpeed;
	}

	public class BadmintonTraining : BaseGameController 
	{
		[Header("Character Animation")]
		public CharacterController character;
		public Animation leftThrowerAnimation;
		public Animation rightThrowerAnimation;
		public GameObject objectHolder;
		[Header("Component")]
		public Ball ball;
		public TextMeshPro scoreText;
		private float score;

		public float currTrainingTime;
		public float currSpawnTime;
		private bool isAimLeft;
		private bool isAimRight;
		private List<Ball> ballList = new List<Ball>();
		/// <summary>
		/// -1 means no active combo; the first success brings it to 0.
		/// </summary>
		private float comboCount = -1;
		/// <summary>
		/// Serialized, so the starting stage can be set in the inspector; InitializeGame indexes
		/// patternList with it, so it must be a valid index.
		/// </summary>
		[SerializeField] private int patternIndex;
		private int patternSpawnIndex;
		private Vector3 leftPosition = new Vector3(0, 1.1f, 5.4f);
		private Vector3 rightPosition = new Vector3(8.6f, 1.1f, 5.5f);
		/// <summary>
		/// Combo 0 gives 1.0 and combo 5 gives 1.5, capped at 2.0.
		/// </summary>
		private float scoreMultiplier { get { return Mathf.Clamp(1.0f + comboCount * 0.1f, 1.0f, 2.0f); } }

		public List<BadmintonPattern> patternList;
		private BadmintonPattern currPattern;

		private bool isTrainingDone;
		private bool isTrainingStart;

		[Header("")]
		public List<ParticleSystem> hitEffectList = new List<ParticleSystem>();
		public ParticleSystem hitEffect;
		public GameObject hitEffectParent;

		public override void InitializeGame()
		{
			// The equipped unit for the current sport decides the gender, which picks the
			// character model to spawn.
			Gender gender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), (int)GameManager.SportType).Gender;
			character = Instantiate(CharacterFactory.GetCharacter(gender).GetComponent<CharacterController>());
			character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType));
			character.transform.parent = objectHolder.transform;
			character.transform.position = new Vector3(4.5f, 0, -1);
			currPattern = patternList[patternIndex];

			AudioManager.PlayBGM("Archer");
			AudioManager.PlaySFX("BadmintonWhistle03");
			GameManager.SetEndGameCallback(EndGame);
			gameCombo.SetComboSettings(120);
			character.PlayAnimation("BadmintonIdle");
			leftThrowerAnimation.Play("CouchIdle");
			rightThrowerAnimation.Play("CouchIdle");

			// The three hit animations play at double speed.
			character.SetAnimationSpeed("BadmintonHitMiddle", 2f);
			character.SetAnimationSpeed("BadmintonHitLeft", 2f);
			character.SetAnimationSpeed("BadmintonHitRight", 2f);
			// Both listeners are removed in OnDestroy.
			Messenger.AddListener<ButtonHandler, ButtonState>("BadmintonButtonEvent", BadmintonButtonHandlerEvent);
			Messenger.AddListener<ButtonHandler, ButtonState>("BadmintonSmashButtonEvent", BadmintonSmashButtonHandlerEvent);
			base.InitializeGame();
		}

		public override void StartGame()
		{
			isTrainingStart = true;
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>("BadmintonButtonEvent", BadmintonButtonHandlerEvent);
			Messenger.RemoveListener<ButtonHandler, ButtonState>("BadmintonSmashButtonEvent", BadmintonSmashButtonHandlerEvent);
		}

		private string SwingSound
		{
			get
			{
				int soundTrack = UnityEngine.Random.Range(0, 2);
				switch (soundTrack)
				{
					case 0: return "BadmintonSwing01";
					case 1: return "BadmintonSwing02";
					default: return "BadmintonSwing01";
				}
			}
		}

		private string StartRoundSound
		{
			get
			{
				int soundTrack = UnityEngine.Random.Range(0, 2);
				switch (soundTrack)
				{
					case 0: return "BadmintonWhistle01";
					case 1: return "BadmintonWhistle02";
					default: return "BadmintonWhistle01";
				}
			}
		}

		/// <summary>
		/// Pressing an arrow button sets that aim and clears the other, so only one is active.
		/// Releasing or leaving a button clears only its own flag.
		/// </summary>
		private void BadmintonButtonHandlerEvent(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (buttonState == ButtonState.Down)
			{
				if (buttonObject.name == "LeftArrow")
				{
					isAimLeft = true;
					isAimRight = false;
				}
				else if (buttonObject.name == "RightArrow")
				{
					isAimRight = true;
					isAimLeft = false;
				}
			}
			else if (buttonState == ButtonState.Up || buttonState == ButtonState.Exit)
			{
				if (buttonObject.name == "LeftArrow")
				{
					isAimLeft = false;
				}
				else if (buttonObject.name == "RightArrow")
				{
					isAimRight = false;
				}
			}
		}

		/// <summary>
		/// Swings for each event the smash button sends, whatever its state.
		/// </summary>
		private void BadmintonSmashButtonHandlerEvent(ButtonHandler buttonObject, ButtonState buttonState)
		{
			HitBall();
		}

		private void Update()
		{
			// Input, pose, timers and balls are processed only after StartGame and until the last
			// pattern ends.
			if (!isTrainingDone && isTrainingStart)
			{
				// Unlike the on-screen buttons, a key press does not clear the opposite aim. When
				// both are held, UpdateCharacter and HitBall give left priority.
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					isAimLeft = true;
				}
				else if (Input.GetKeyUp(KeyCode.LeftArrow))
				{
					isAimLeft = false;
				}

				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					isAimRight = true;
				}
				else if (Input.GetKeyUp(KeyCode.RightArrow))
				{
					isAimRight = false;
				}

				UpdateCharacter();
				if (Input.GetKeyDown(KeyCode.Space))
				{
					HitBall();
				}
				TrainingTimeUpdate();
				// Iterating backwards keeps RemoveAt from skipping the next ball.
				for (int i = ballList.Count - 1; i >= 0; i--)
				{
					ballList[i].UpdateFunction();
					if (ballList[i].isDestroy)
					{
						Destroy(ballList[i].gameObject);
						ballList.RemoveAt(i);
					}
				}
			}
		}

		private void UpdateCharacter()
		{
			if (isAimLeft)
			{
				character.transform.eulerAngles = new Vector3(0, -15, 0);
			}
			else if (isAimRight)
			{
				character.transform.eulerAngles = new Vector3(0, 15, 0);
			}
			else
			{
				character.transform.eulerAngles = new Vector3(0, 0, 0);
			}
		}

		/// <summary>
		/// The swing animation and sound always play. Only balls with canHit and onHitRange are
		/// returned, with direction 1 for left, 2 for right and 0 for centre, matching the end
		/// points in Ball.HitBall.
		/// </summary>
		private void HitBall()
		{
			AudioManager.PlaySFX(SwingSound, 0f, 0.7f);
			character.StopAnimation();
			if (isAimLeft)
			{
				character.PlayAnimation("BadmintonHitLeft");
				character.QueueAnimation("BadmintonIdle");
			}
			else if (isAimRight)
			{
				character.PlayAnimation("BadmintonHitRight");
				character.QueueAnimation("BadmintonIdle");
			}
			else
			{
				character.PlayAnimation("BadmintonHitMiddle");
				character.QueueAnimation("BadmintonIdle");
			}

			for (int i = ballList.Count - 1; i >= 0; i--)
			{
				if (ballList[i].canHit && ballList[i].onHitRange)
				{
					if (isAimLeft)
					{
						ballList[i].HitBall(1);
					}
					else if (isAimRight)
					{
						ballList[i].HitBall(2);
					}
					else
					{
						ballList[i].HitBall(0);
					}

					ParticleSystem newEffect = GetHitEffect();
					if(newEffect != null)
					{
						newEffect.transform.position = ballList[i].transform.position;
						newEffect.Play();
					}
				}
			}
		}

		/// <summary>
		/// Reuses the first idle particle system, or else creates one under hitEffectParent and
		/// keeps it, so the pool grows only when hits overlap.
		/// </summary>
		private ParticleSystem GetHitEffect()
		{
			for(int i=0; i<hitEffectList.Count; i++)
			{
				if(!hitEffectList[i].isPlaying)
				{
					return hitEffectList[i];
				}
			}

			ParticleSystem newEffect = Instantiate(hitEffect, hitEffectParent.transform);
			hitEffectList.Add(newEffect);
			return newEffect;
		}

		/// <summary>
		/// Each ball comes from the left or right thrower with even odds; that thrower plays its
		/// throw and then crossfades back to idle.
		/// </summary>
		private void spawnBall()
		{
			Ball newBall = Instantiate(ball);
			newBall.transform.parent = objectHolder.transform;
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				newBall.ActivateBall(leftPosition, currPattern.ballSpeed, ScoreCallback);
				leftThrowerAnimation.Stop();
				leftThrowerAnimation.Play("CouchThrowLeft");
				leftThrowerAnimation.CrossFadeQueued("CouchIdle");
			}
			else
			{
				newBall.ActivateBall(rightPosition, currPattern.ballSpeed, ScoreCallback);
				rightThrowerAnimation.Stop();
				rightThrowerAnimation.Play("CouchThrowRight");
				rightThrowerAnimation.CrossFadeQueued("CouchIdle");
			}

			ballList.Add(newBall);
		}

		/// <summary>
		/// Example: spawnNumber 5, intervalTime 1, patternTime 8 gives balls at about 1, 2, 3, 4
		/// and 5 s, then none until the stage ends at 8 s. currSpawnTime is not reset on a stage
		/// change, so the next stage's first ball can come immediately.
		/// </summary>
		private void TrainingTimeUpdate()
		{
			currTrainingTime += Time.deltaTime;
			currSpawnTime += Time.deltaTime;
			if (currTrainingTime > currPattern.patternTime)
			{
				currTrainingTime = 0;
				patternIndex++;
				
				if (patternIndex < patternList.Count)
				{
					AudioManager.PlaySFX(StartRoundSound);
					patternSpawnIndex = 0;
					currPattern = patternList[patternIndex];
				}
				else
				{
					AudioManager.PlaySFX("BadmintonWhistle03");
					AudioManager.StopBGM();
					isTrainingDone = true;
					// Invoke finds ShowResultPanel by name, so renaming that method stops the
					// results from appearing.
					Invoke("ShowResultPanel", 3f);
				}
			}
			else
			{
				if (patternSpawnIndex < currPattern.spawnNumber && currSpawnTime > currPattern.intervalTime)
				{
					currSpawnTime = 0;
					patternSpawnIndex++;
					spawnBall();
				}
			}
		}

		private void ShowResultPanel()
		{
			GameManager.ShowResult((int)score);
		}

		private void EndGame()
		{
			Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
			SceneController.UnloadScene(gameObject.scene);
		}

		/// <summary>
		/// A success adds 10 × multiplier, for example 12 at combo 2; a failure resets the combo
		/// and hides its display.
		/// </summary>
		private void ScoreCallback(bool isSuccess)
		{
			if(isSuccess)
			{
				comboCount++;
				score += 10.0f * scoreMultiplier;

				if(comboCount > 0)
				{
					gameCombo.ShowCombo((int)comboCount);
				}
				scoreText.text = string.Empty + (int)score;
			}
			else
			{
				comboCount = -1;
				gameCombo.HideCombo();
			}
		}
	}
}
